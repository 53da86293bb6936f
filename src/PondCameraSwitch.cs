/*
 * Sets the underwater virtual camera's priority to 2 while a collider tagged Player is inside this
 * trigger and to -2 otherwise, so the Cinemachine brain switches to it only then.
 */
using UnityEngine;
using Cinemachine;

public class PondCameraSwitch : MonoBehaviour
{
    public GameObject myPlayer;
    public CinemachineVirtualCamera underwaterCam;

    public bool playerOn;

    // Start is called before the first frame update
    void Start()
    {
        playerOn = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Applied every frame, so any change made elsewhere to this priority is overwritten.
        if(playerOn)
        {
            underwaterCam.Priority = 2;
        }
        else
        {
            underwaterCam.Priority = -2;
        }
    }

    private void OnTriggerEnter(Collider Sensor)
    {
        if(Sensor.gameObject.tag == ("Player"))
        {
            playerOn = true;
        }
    }

    private void OnTriggerExit(Collider Sensor)
    {
        if (Sensor.gameObject.tag == ("Player"))
        {
            playerOn = false;
        }
    }
}
