/*
 * Turns the sky viewer on when a collider tagged SkyViewer enters this trigger and off when it
 * leaves. After 0.1 seconds it sets the animator's SkyViewerOn flag, plays or stops the sound, and
 * enables or disables the eyepiece collider. Start stops the sound shortly after loading, so it
 * does not play at scene start.
 */
using UnityEngine;
using System.Collections;

public class SkyViewerTrigger : MonoBehaviour
{
    public Animator animatorSkyViewer;
    public AudioSource sound;

    public bool telescopeIsInBoundaries = false;
    public Collider eyepiece;


    void Start()
    {

        StartCoroutine(playOnAwake());


    }

    IEnumerator playOnEnter()
    {
        yield return new WaitForSeconds(0.1f);
        animatorSkyViewer.SetBool("SkyViewerOn", true);
        sound.Play();
        // The eyepiece collider is enabled only while the telescope is inside the trigger.
        eyepiece.enabled = true;

    }

    IEnumerator playOnAwake()
    {
        yield return new WaitForSeconds(0.01f);
        sound.Stop();
    }

    IEnumerator playOnExit()
    {
        yield return new WaitForSeconds(0.1f);
        animatorSkyViewer.SetBool("SkyViewerOn", false);
        sound.Stop();
        eyepiece.enabled = false;
    }


    void OnTriggerEnter(Collider skyViewer)
    {
        if (skyViewer.gameObject.tag == "SkyViewer")
        {
            telescopeIsInBoundaries = true;
            StartCoroutine(playOnEnter());
        }
        else if (skyViewer.gameObject.tag != "SkyViewer")
        {
            return;
        }

    }

    void OnTriggerExit(Collider skyViewer)
    {

        if (skyViewer.gameObject.tag == "SkyViewer")
        {
            telescopeIsInBoundaries = false;
            // If the exit comes within 0.1 seconds of the entry, both coroutines are pending; the
            // entry's coroutine finishes first, so the viewer ends up off.
            StartCoroutine(playOnExit());

        }
        else if (skyViewer.gameObject.tag != "SkyViewer")
        {
            return;
        }

    }
}
