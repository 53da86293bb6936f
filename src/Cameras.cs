using UnityEngine;

/// <summary>
/// Sets the "Camera" animator flag while an object tagged Player is inside this trigger and clears
/// it on exit.
/// </summary>
public class Cameras : MonoBehaviour
{

    public Transform player;
    public Transform mirror;

    public Animator cameraAnimator;

    // Start is called before the first frame update
    void Start()
    {

        cameraAnimator.SetBool("Camera", false);

    }

    // Update is called once per frame
    void Update()
    {

    }
    void OnTriggerEnter(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "Player")
        {
            cameraAnimator.SetBool("Camera", true);
        }
    }
    void OnTriggerExit(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "Player")
        {
            cameraAnimator.SetBool("Camera", false);
        }
    }
}
