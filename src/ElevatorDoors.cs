using UnityEngine;

/// <summary>
/// Holds the two door sounds; each method restarts its clip from the beginning.
/// </summary>
public class ElevatorDoors : MonoBehaviour
{
    public AudioSource doorOpening;
    public AudioSource doorClosing;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    void elevatorDoorOpening()
    {
        doorOpening.Play();
    }

    void elevatorDoorClosing()
    {
        doorClosing.Play();
    }

}
