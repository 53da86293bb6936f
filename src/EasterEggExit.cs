/*
 * A lever that opens the gate only while it is closed, meaning the gate's y is at most 2, as
 * Update checks every frame. PlayAnimation raises the lever and the gate animations. gateOpenTimer
 * then lowers the lever after 2 s and closes the gate after timer more seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EasterEggExit : MonoBehaviour
{

    public Animator pondAnimator;
    public Animator leverAnimator;
    public Transform gate;

    public AudioSource gateSound;
    public AudioSource gateOpeningSound;
    public AudioSource leverSound;

    public bool gateIsClosed;
    public float timer = 10f;

    // Start is called before the first frame update
    void Start()
    {

        pondAnimator.SetBool("BitcoinGate", false);
        leverAnimator.SetBool("Lever", false);

    }

    // Update is called once per frame
    void Update()
    {

        // A y above 2 counts as open.
        if (gate.position.y > 2)
        {
            gateIsClosed = false;
        }
        else
        gateIsClosed = true;

    }

     IEnumerator waitTime()
    {
        yield return new WaitForSeconds(1f);
    }

    IEnumerator gateOpenTimer()
    {
        yield return new WaitForSeconds(2f);
        leverAnimator.SetBool("Lever", false);

        // With timer = 10, the gate closes 12 s after the lever is pulled.
        yield return new WaitForSeconds(timer);
        pondAnimator.SetBool("BitcoinGate", false);
        gateSound.Play();
     
    }

    public void PlayAnimation()
    {

        if(gateIsClosed)
        {
        leverAnimator.SetBool("Lever", true);
        leverSound.Play();
        // waitTime only waits inside its own coroutine, so the lines below run in the same frame,
        // not one second later.
        StartCoroutine(waitTime());

        pondAnimator.SetBool("BitcoinGate", true);
        gateOpeningSound.Play();
        StartCoroutine(gateOpenTimer());
        }
        else
        {
        leverAnimator.SetBool("Lever", false);
        pondAnimator.SetBool("BitcoinGate", false);
        }

    }

}
