/*
 * Asks the shared MusicManager to play the track at musicController.index when a collider tagged
 * Player enters this trigger, and to stop that track when it leaves.
 */
using UnityEngine;

public class PlayMusicOnTrigger : MonoBehaviour
{
    public MusicController musicController;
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
            MusicManager.Instance.Play(musicController.index);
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
            MusicManager.Instance.Stop(musicController.index);
        }
    }
}
