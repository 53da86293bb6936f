/*
 * Plays a click clip through an AudioSource that stays disabled until the first ClickSound call,
 * which enables it and plays the clip after a short realtime delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ButtonFX : MonoBehaviour
{

    public AudioSource _buttonFX;
    public AudioClip clickFX;

     private void Awake() {
        _buttonFX.enabled = false;
    }

      IEnumerator PlaySound()
    {
        _buttonFX.enabled = true;
        yield return new WaitForSecondsRealtime(0.01f);
        _buttonFX.PlayOneShot(clickFX);
        yield return new WaitForSecondsRealtime(0.05f);
    }

    public void ClickSound()
    {
        StartCoroutine(PlaySound());
    }
}
