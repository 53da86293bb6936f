/*
 * Handles an elevator floor or call button. PlayAnimation locks further presses, sets the button
 * animation and passes levelRequest to ElevatorUpAndDown. WaitElevatorArrived waits until the
 * follower stops, rings, opens both door animators, and closes them 5 s later.
 * PauseDoorInteraction clears pauseInteraction waitTimer seconds after the doors open.
 */
using System.Collections;
using UnityEngine;

public class ElevatorButtonsController : MonoBehaviour
{
    [SerializeField]
    private Animator doorAnimator;

    [SerializeField]
    private Animator liftAnimator;

    [SerializeField]
    private Animator buttonsAnimator;

    [SerializeField]
    private bool pauseInteraction;

    [SerializeField]
    private float waitTimer = 2.15f;

    public int levelRequest;
    public int locationLevel;
    public int CallAnimationInt = -1;

    public ElevatorUpAndDown elevatorUpAndDown;

    public AudioSource elevatorBing;
    public AudioSource elevatorTravel;

    private IEnumerator PauseDoorInteraction()
    {
        yield return new WaitForSeconds(waitTimer);
        pauseInteraction = false;
    }

    private IEnumerator WaitElevatorArrived()
    {
        yield return new WaitForSeconds(0.4f);

        // Checked after 0.4 s: if the elevator is not moving by then, the travel sound is skipped
        // and the arrival steps follow at once.
        if (elevatorUpAndDown.elevFollower.velocity != Vector3.zero)
        {
            elevatorTravel.Play();
        }
        // Yields each frame until the follower's velocity is exactly zero.
        while (elevatorUpAndDown.elevFollower.velocity != Vector3.zero)
        {
            yield return null;
        }

        elevatorBing.Play();
        yield return new WaitForSeconds (1f);
        
        buttonsAnimator.SetInteger("Call", 0);
        doorAnimator.SetBool("Doors", true);
        liftAnimator.SetBool("Doors", true);
        
        // With waitTimer 2.15, presses are accepted again 0.4 s + travel time + 1 s + 2.15 s after
        // the press.
        StartCoroutine(PauseDoorInteraction());

        yield return new WaitForSeconds(5);
        doorAnimator.SetBool("Doors", false);
        liftAnimator.SetBool("Doors", false);
    }
     /// <summary>
     /// The function sets the elevator animations doors, floor and elevtor level request.
     /// </summary>
    public void PlayAnimation()
    {
        if (!pauseInteraction)
        {
            pauseInteraction = true; // pauses double clicking menu

            // The default of -1 leaves the Call parameter unchanged.
            if(CallAnimationInt > -1)
            {
                buttonsAnimator.SetInteger("Call", CallAnimationInt);
            }
            // sets elevator level
            elevatorUpAndDown.elevLevelRequest = levelRequest;

            // coroutine to wait till elevator is arrive
            StartCoroutine(WaitElevatorArrived());
        }
    }
}
