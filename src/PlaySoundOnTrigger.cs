/*
 * Starts the AudioManager's sound when a collider tagged Player enters this trigger and stops it
 * when that collider leaves; other colliders are ignored.
 */
using UnityEngine;

public class PlaySoundOnTrigger : MonoBehaviour
{
    public AudioManager audioManager;
    public bool playerIsInBoundaries = false;

    void OnTriggerEnter(Collider Sensor)
    {
        if (!Sensor.CompareTag("Player"))
        {
            return;
        }
        else
        {
            playerIsInBoundaries = true;
            audioManager.StartSound();

        }
    }

    void OnTriggerExit(Collider Sensor)
    {
        if (!Sensor.CompareTag("Player"))
        {
            return;
        }
        else
        {
            playerIsInBoundaries = false;
            audioManager.StopSound();

        }
    }

}
