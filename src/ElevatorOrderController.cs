/*
 * Runs one elevator call as a chain of coroutines. PlayAnimation sets pauseInteraction to block
 * further clicks, records the elevator's present floor and starts WaitForDoorClosed. That
 * coroutine closes that floor's doors, hands levelRequest to ElevatorUpAndDown and starts
 * WaitForElevatorToArrive. WaitForElevatorToArrive waits until the follower stops, chimes, opens
 * and later closes the requested floor's doors, and only then clears the lock. levelRequest and
 * currentLevel index doorAnimator, so they must lie within its count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ElevatorOrderController : MonoBehaviour
{
    public List<Animator> doorAnimator;
    [SerializeField] private Animator liftAnimator;
    [SerializeField] private Animator buttonsAnimator;
    [SerializeField] public bool pauseInteraction;
    public int levelRequest; 
    public int OrderAnimationInt = -1;
    public int currentLevel;
    public bool _elevatorArrived;

    public ElevatorUpAndDown elevatorUpAndDown;
    public AudioSource elevatorBing;
    public AudioSource elevatorTravel;

    private IEnumerator WaitForElevatorToArrive()
    {
        yield return new WaitForSeconds(0.4f);
        // After 0.4 s a nonzero velocity means the car is travelling and the travel sound plays;
        // at rest it is skipped.
        if (elevatorUpAndDown.elevFollower.velocity != new Vector3(0,0,0))
        {
            elevatorTravel.Play();
        }
        // The exact comparison with zero holds because ElevatorTargetFollower sets velocity to
        // exactly zero once it reaches the target height.
        while (elevatorUpAndDown.elevFollower.velocity != new Vector3(0,0,0))
        {
            yield return null;
        }
        elevatorBing.Play();
        yield return new WaitForSeconds(1.0f);
        //Open doors
        doorAnimator[levelRequest].SetBool("Doors", true);
        liftAnimator.SetBool("Doors", true);
        buttonsAnimator.SetInteger("Order", 0);

        yield return new WaitForSeconds(2.15f); //length of OpenDoor animation

        yield return new WaitForSeconds(4.0f);
        //Close doors
        doorAnimator[levelRequest].SetBool("Doors", false);
        liftAnimator.SetBool("Doors", false);

        yield return new WaitForSeconds(2.15f); //length of CLoseDoor animation

        pauseInteraction = false;
    }

    private IEnumerator WaitForDoorClosed()
    {
        yield return new WaitForSeconds(0.5f);
        doorAnimator[currentLevel].SetBool("Doors", false);
        liftAnimator.SetBool("Doors", false);
        yield return new WaitForSeconds(3.0f); //length of CLoseDoor animation
        elevatorUpAndDown.elevLevelRequest = levelRequest;
        StartCoroutine(WaitForElevatorToArrive());
    }

    public void PlayAnimation()
    {
        if (!pauseInteraction)
        {
            pauseInteraction = true;
            currentLevel = elevatorUpAndDown.currentLocationLevel;

            // The default of -1 leaves the buttons animator untouched.
            if (OrderAnimationInt > -1)
            {
                buttonsAnimator.SetInteger("Order", OrderAnimationInt);
            }
            StartCoroutine(WaitForDoorClosed());
        }
    }
}
