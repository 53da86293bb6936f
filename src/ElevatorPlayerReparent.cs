/*
 * A trigger on the elevator sets isOnElevator when a collider tagged Player enters and clears it
 * when one leaves. Each frame, Update then parents myPlayer to the elevator with a step offset of
 * zero, or unparents it and restores a 0.2 offset.
 */
using UnityEngine;

public class ElevatorPlayerReparent : MonoBehaviour
{
    public CharacterController characterStep;
    public bool isOnElevator;
    public GameObject myPlayer;
    public GameObject elevator;
    // Start is called before the first frame update
    void Start()
    {
        isOnElevator = false;
    }

    // Update is called once per frame
    void Update()
    {
        if (isOnElevator)
        {
            characterStep.stepOffset = 0.0f;
            myPlayer.transform.SetParent(elevator.transform);
        }
        else
        {
            characterStep.stepOffset = 0.2f;
            myPlayer.transform.SetParent(null);
        }
    }

    void OnTriggerEnter(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "Player")
        {
            isOnElevator = true;
        }
    }

    void OnTriggerExit(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "Player")
        {
            isOnElevator = false;
        }
    }
}
