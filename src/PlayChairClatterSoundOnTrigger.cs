/*
 * Plays a clatter sound when any collider enters the trigger and stops it on exit. The sound is
 * kept muted for the first two seconds after Start, so contacts during scene setup are silent.
 */
using UnityEngine;
using System.Collections;

public class PlayChairClatterSoundOnTrigger : MonoBehaviour
{
    public AudioSource sound;
    public bool playerIsInBoundaries = false;

    void Start()
    {
        sound.mute = true;
        StartCoroutine(playOnAwake());
    }

    IEnumerator playOnEnter()
    {
        yield return new WaitForSeconds(0.01f);
        sound.Play();
    }

    IEnumerator playOnAwake()
    {
        yield return new WaitForSeconds(2f);
        sound.mute = false;
    }


    void OnTriggerEnter(Collider Sensor)
    {
        // No tag is checked: only the first entering collider starts the sound, and the first exit
        // stops it.
        if (!playerIsInBoundaries)
        {
            playerIsInBoundaries = true;

            StartCoroutine(playOnEnter());
        }
    }

    void OnTriggerExit(Collider Sensor)
    {
        if (playerIsInBoundaries)
        {
            playerIsInBoundaries = false;
            sound.Stop();
        }
    }
}
