/*
 * Enables and plays the underwater sound when any collider enters the trigger, and stops and
 * disables it on exit. The source starts disabled, and the flag is set only for the Player tag.
 */
using UnityEngine;

public class PlaySoundOnTriggerUnderwater : MonoBehaviour
{
    public AudioSource sound;
    public bool playerIsInBoundaries = false;


    private void Start()
    {
        sound.enabled = false;
    }

    private void Update()
    {
       
    }

    void OnTriggerEnter(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "Player")
        {
            playerIsInBoundaries = true;

        }
        sound.enabled = true;
        sound.Play();

    }


    void OnTriggerExit(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "Player")
        {
            playerIsInBoundaries = false;

        }
        sound.Stop();
        sound.enabled = false;
    }

    

}
