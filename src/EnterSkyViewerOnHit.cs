/*
 * Opens and closes a sky viewer canvas with realtime waits, so the sequences keep running while
 * the game is paused. SkyViewerActive plays a click, shows the canvas and starts its animation,
 * then after timer seconds disables the collider and pauses. SkyViewerInactive resumes the game
 * and reverses the animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class EnterSkyViewerOnHit : MonoBehaviour
{
    public AudioSource clickSound;
    public Canvas skyViewerCanvas;
    public Animator canvasAnimator;
    public bool Clicking;
    public float timer;
    public PauseManager pauseObject;
    public Collider coll;

    // Start is called before the first frame update
    void Start()
    {
        Clicking = false;
        skyViewerCanvas.enabled = false;
    }

    private IEnumerator EventSequence()
    {
        clickSound.Play();
        skyViewerCanvas.enabled = true;
        yield return new WaitForSecondsRealtime(0.01f);

        canvasAnimator.SetBool("CanvasSequence", true);
        yield return new WaitForSecondsRealtime(timer);
        coll.enabled = false;
        pauseObject.PauseGame();
    }

    public void SkyViewerActive()
    {

        // A call while Clicking is true only clears the flag and starts nothing, so the call after
        // it starts another opening sequence, even if the first is still running.
        if (!Clicking)
        {
            Clicking = true;
            StartCoroutine(EventSequence());
        }
        else
        {
            Clicking = false;
        }
    }

    private IEnumerator EndSkySequence()
    {
        pauseObject.ResumeGame();
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();

        yield return new WaitForSecondsRealtime(0.01f);
        canvasAnimator.SetBool("CanvasSequence", false);
        
        yield return  new WaitForSecondsRealtime(timer);
        // The canvas hides and the collider returns only after timer seconds of the closing
        // animation; the next click then opens the viewer again.
        skyViewerCanvas.enabled = false;
        coll.enabled = true;
        Clicking = false;
    }

    public void SkyViewerInactive()
    {
        StartCoroutine(EndSkySequence());
    }
}
