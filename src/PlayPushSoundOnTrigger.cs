/*
 * Plays randomly chosen push sounds back to back while the player is inside this trigger, provided
 * the rigidbody was moving when the player entered. Update starts a new clip whenever the previous
 * one has ended and the flag is set. Leaving the trigger clears the flag and stops the sound two
 * seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayPushSoundOnTrigger : MonoBehaviour
{
    [SerializeField]
    private Rigidbody objectRigidBody;

    [SerializeField]
    private List<AudioClip> _listOfSounds = new List<AudioClip>();
    AudioSource sound;
    public bool playerIsInBoundaries = false;


    public float volume = 0.5f;
    void Start()
    {
        sound = GetComponent<AudioSource>();
        sound.Stop();
        sound.volume = volume;
    }

    void Update()
    {
        // While the flag is set, a new clip starts each time the last one has finished.
        if (playerIsInBoundaries && !sound.isPlaying)
        {
             PlayChairAudio();
        }
        else
        {
            return;
        }

    }

    IEnumerator SoundStopper()
    {
        yield return new WaitForSeconds(2f);
        sound.Stop();
    }

    void PlayChairAudio()
    {
     
        if (!playerIsInBoundaries)
        {
            return;
        }
        else if (playerIsInBoundaries)
        {

            // Integer Random.Range excludes the maximum and slot 0 is never picked, so swapping
            // the chosen clip into slot 0 stops it from repeating next. With four clips, picking
            // index 2 plays that clip and moves the old slot-0 clip to index 2.
            var i = Random.Range(1, _listOfSounds.Count);
            sound.clip = _listOfSounds[i];
            sound.Play();

            _listOfSounds[i] = _listOfSounds[0];
            _listOfSounds[0] = sound.clip;

        }

    }




    void OnTriggerEnter(Collider Sensor)
    {
        if (Sensor.CompareTag("Player") && objectRigidBody.velocity != Vector3.zero)
        {
            playerIsInBoundaries = true;
        }
    }

    void OnTriggerExit(Collider Sensor)
    {
        if (Sensor.CompareTag("Player"))
        {
            playerIsInBoundaries = false;

        }

            StartCoroutine(SoundStopper());
    }
}
