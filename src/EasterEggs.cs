/*
 * An easter egg that opens the gate only if its button is pressed while the elevator is moving
 * vertically. PlayAnimation presses the buttons, lights the gate and starts gateOpenTimer. That
 * coroutine runs a timed cutscene on a Cinemachine virtual camera and later closes the gate again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Cinemachine;

public class EasterEggs : MonoBehaviour
{
    
    public Animator pondAnimator;
    public Animator buttonsAnimator;
    public ElevatorTargetFollower ElevatorFollower;
    public CinemachineVirtualCamera easterEggCamera;

    public AudioSource cameraWoosh;
    public AudioSource gateclosingSound;
    public AudioSource gateOpeningSound;

    public Light gateLight;

    public float timer = 0;
    public bool isElevatorMoving;

    // Start is called before the first frame update
    void Start()
    {
        isElevatorMoving = false;
        buttonsAnimator.SetBool("EasterEgg", false);
        pondAnimator.SetBool("BitcoinGate", false);
        gateLight.intensity = 0;
        // Priority -10 keeps this virtual camera below the others until gateOpenTimer raises it.
        easterEggCamera.Priority = -10;
    }

       // Update is called once per frame
    void Update()
    {
        // Any nonzero vertical velocity, however small, counts as moving.
        if (ElevatorFollower.velocity.y != 0)
        {
            isElevatorMoving = true;
        }
        else
        {
            isElevatorMoving = false;
        }
    }

    /// <summary>
    /// Timeline from the press: woosh at 2 s, camera switch at 2.25 s, gate opens at 3.25 s, second
    /// woosh at 11.25 s, then the camera returns and the light goes out at 11.5 s. With the default
    /// timer of 0, the gate closes right after.
    /// </summary>
    IEnumerator gateOpenTimer()
    {
        yield return new WaitForSeconds(2f);
        cameraWoosh.Play();
        yield return new WaitForSeconds(0.25f);

        easterEggCamera.Priority = 10;

        yield return new WaitForSeconds(1.0f);
        pondAnimator.SetBool("BitcoinGate", true);
        gateOpeningSound.Play();

        yield return new WaitForSeconds(8f);
        cameraWoosh.Play();
        yield return new WaitForSeconds(0.25f);
        easterEggCamera.Priority = -10;

        gateLight.intensity = 0;

        yield return new WaitForSeconds(timer);
        
        buttonsAnimator.SetBool("EasterEgg", false);
        pondAnimator.SetBool("BitcoinGate", false);
        gateclosingSound.Play();
        
    }

    public void PlayAnimation()
    {
        if (isElevatorMoving)
        {
            buttonsAnimator.SetBool("EasterEgg", true);
            gateLight.intensity = 20;
            StartCoroutine(gateOpenTimer());       
        }
        else
        {
            buttonsAnimator.SetBool("EasterEgg", false);
            pondAnimator.SetBool("BitcoinGate", false);
        }

    }

}
