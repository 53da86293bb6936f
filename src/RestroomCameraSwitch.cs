/*
 * Sets the restroom virtual camera's priority to 3 while a collider tagged Player is inside this
 * trigger and to -3 otherwise, letting the Cinemachine brain choose it only then.
 */
using UnityEngine;
using Cinemachine;

public class RestroomCameraSwitch : MonoBehaviour
{
    public GameObject myPlayer;
    public CinemachineVirtualCamera restroomCam;

    public bool playerOn;

    // Start is called before the first frame update
    void Start()
    {
        playerOn = false;
    }

    // Update is called once per frame
    void Update()
    {
        // A priority of 3 outranks the pond camera's 2, so the restroom camera wins if both
        // triggers hold the player.
        if (playerOn)
        {
            restroomCam.Priority = 3;
        }
        else
        {
            restroomCam.Priority = -3;
        }
    }

    private void OnTriggerEnter(Collider Sensor)
    {
        if (Sensor.gameObject.tag == ("Player"))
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
