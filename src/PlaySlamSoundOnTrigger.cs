/*
 * Plays the slam sound 0.1 seconds after any collider enters this trigger, and sets a flag while
 * an object tagged StallDoors is inside. Start stops the source shortly after loading, so it does
 * not sound at scene start.
 */
using UnityEngine;
using System.Collections;

public class PlaySlamSoundOnTrigger : MonoBehaviour
{
    public AudioSource sound;
    public bool playerIsInBoundaries = false;

    void Start()
    {

        StartCoroutine(playOnAwake());


    }

    IEnumerator playOnEnter()
    {
        yield return new WaitForSeconds(0.1f);
        sound.Play();
    }

    IEnumerator playOnAwake()
    {
        yield return new WaitForSeconds(0.01f);
        sound.Stop();
    }

    IEnumerator playOnExit()
    {
        yield return new WaitForSeconds(0.1f);
    }


    void OnTriggerEnter(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "StallDoors")
        {
            playerIsInBoundaries = true;
        }

        // Runs for every entering collider, not only stall doors.
        StartCoroutine(playOnEnter());

    }

    void OnTriggerExit(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "StallDoors")
        {
            playerIsInBoundaries = false;


        }

        StartCoroutine(playOnExit());


    }

}
