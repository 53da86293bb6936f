/*
 * Plays a flush when PlaySound is called: the click sound starts, then the animator's Flush flag
 * is held true for timer seconds.
 */
using System.Collections;
using UnityEngine;

public class PlayToiletSoundOnHit : MonoBehaviour
{
    public AudioSource clickSound;
    public Animator flushAnimator;
    public bool Clicking;
    public float timer;

    // Start is called before the first frame update
    void Start()
    {
        Clicking = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    IEnumerator EventSequence()
    {
        clickSound.Play();
        yield return new WaitForSeconds(.01f);
        flushAnimator.SetBool("Flush", true);
        yield return new WaitForSeconds(timer);
        flushAnimator.SetBool("Flush", false);
        yield return new WaitForSeconds(.25f);
    }

    public void PlaySound()
    {


        // Clicking toggles on each call, so alternate calls start the flush; a call made while the
        // flag is set only clears it.
        if (!Clicking)
        {
            Clicking = true;
            StartCoroutine(EventSequence());
            Debug.Log("CLick!");
        }
        else
        {

            Clicking = false;



        }
    }

}
