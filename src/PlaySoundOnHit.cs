/*
 * Plays a click and shows a hidden renderer for timer seconds when PlaySound is called, as
 * ObjectRaycast does on a click.
 */
using System.Collections;
using UnityEngine;

public class PlaySoundOnHit : MonoBehaviour
{
    public Renderer objectRenderer;
    public AudioSource clickSound;

    public bool Clicking;
    public float timer;

    // Start is called before the first frame update
    void Start()
    {
        Clicking = false;
        objectRenderer.enabled = false;
    }

    IEnumerator EventSequence()
    {
        clickSound.Play();

        objectRenderer.enabled = true;
        yield return new WaitForSeconds(timer);
        objectRenderer.enabled = false;

    }

    public void PlaySound()
    {


        // Clicking toggles on each call, so only every other call plays: the first call plays, the
        // second only resets the flag, and the third plays again.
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
