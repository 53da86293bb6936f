/*
 * Opens the parent's door Animator when a Player-tagged collider enters this trigger and closes it
 * when that collider leaves.
 */
using UnityEngine;

public class Doors : MonoBehaviour
{


    public AudioSource doorOpening;
    public AudioSource doorClosing;

    private Animator doorsOpen;




    // Start is called before the first frame update
    void Start()
    {

        doorsOpen = transform.parent.GetComponent<Animator>();
        doorsOpen.SetBool("Doors", false);

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnTriggerEnter(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "Player")
        {
            doorsOpen.SetBool("Doors", true);
        }
        // The open and close sounds play for any collider; only the animator change is limited to
        // the Player tag.
        doorOpening.Play();
    }

    void OnTriggerExit(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "Player")
        {
            doorsOpen.SetBool("Doors", false);
        }
        doorClosing.Play();
    }
}
