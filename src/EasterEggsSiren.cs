/*
 * An alarm button that only works while the elevator is moving vertically. PlayAnimation sets the
 * Alarm animation and starts a coroutine. That coroutine plays the alarm for timer seconds, then
 * stops the sound and clears the animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EasterEggsSiren : MonoBehaviour
{
    
    public Animator buttonsAnimator;
    public ElevatorTargetFollower ElevatorFollower;
    public AudioSource alarmSound;

    /// <summary>
    /// With the default of 0, the alarm is cut off almost at once.
    /// </summary>
    public float timer = 0;
    public bool isElevatorMoving;

    // Start is called before the first frame update
    void Start()
    {
        isElevatorMoving = false;
        buttonsAnimator.SetBool("Alarm", false);
    }

       // Update is called once per frame
    void Update()
    {
        if (ElevatorFollower.velocity.y != 0)
        {
            isElevatorMoving = true;
        }
        else
        {
            isElevatorMoving = false;
        }
    }

    IEnumerator gateOpenTimer()
    {
        alarmSound.Play();

        yield return new WaitForSeconds(timer);
        buttonsAnimator.SetBool("Alarm", false);
        alarmSound.Stop();
    }

    public void PlayAnimation()
    {
        if (isElevatorMoving)
        {
            buttonsAnimator.SetBool("Alarm", true);
            StartCoroutine(gateOpenTimer());       
        }
        else
        {
            buttonsAnimator.SetBool("Alarm", false);
        }

    }

}
