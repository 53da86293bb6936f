/*
 * Gives the first-person virtual camera the higher priority while a Player-tagged collider is
 * inside this trigger, and the third-person camera otherwise.
 */
using UnityEngine;
using Cinemachine;

public class ElevatorCameraSwitch : MonoBehaviour
{
    public GameObject myPlayer;
    public CinemachineVirtualCamera thirdPersonCam;
    public CinemachineVirtualCamera firstPersonCam;

    public bool playerOn;

    // Start is called before the first frame update
    void Start()
    {
        playerOn = false;
    }

    // Update is called once per frame
    void Update()
    {
        // Priorities are rewritten every frame from playerOn; Cinemachine uses the camera with the
        // higher value.
        if (playerOn)
        {
            thirdPersonCam.Priority = 0;
            firstPersonCam.Priority = 1;
        }
        else
        {
            thirdPersonCam.Priority = 1;
            firstPersonCam.Priority = 0;
        }
    }

    void OnTriggerEnter(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "Player")
        { 
            playerOn = true;
        }
    }
    void OnTriggerExit(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "Player")
        {
            playerOn = false;
        }
    }
}
