/*
 * When an object tagged Player enters, it plays the sound and calls MovieWatcher on every entry.
 * Leaving calls TimerSoundStop.
 */
using UnityEngine;

public class TheaterGoal : MonoBehaviour
{
    public AudioSource collectSound;
    public AchievementsController movieWatcherAction;

    private void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.tag == "Player")
        {
            collectSound.Play();
            Debug.Log("I'm In The Theater");

            movieWatcherAction.MovieWatcher();
        }
    }

    private void OnTriggerExit(Collider coll)
    {
        if (coll.gameObject.tag == "Player")
        {
            movieWatcherAction.TimerSoundStop();
        }
    }
}
