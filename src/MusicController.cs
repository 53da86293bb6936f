/*
 * Fades one AudioSource's volume up or down with coroutines. It keeps a handle to each fade, so a
 * new fade-in can cancel a running fade-out. The source starts playing in Start and is never
 * stopped here. StartMusic ramps the volume toward maxVolume, and StopMusic, only while the source
 * is playing, ramps it toward minVolume.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicController : MonoBehaviour
{
    //Max and min volume values used for clamping the fade target volume
    public float maxVolume;
    public float minVolume;
    
    //Fade duration in seconds
    public float fadeInDuration = 0.5f; 
    public float fadeOutDuration = 0.5f;
    
    public AudioSource source;
    
    private System.Collections.IEnumerator fadeIn;
    private System.Collections.IEnumerator fadeOut;
    
    //Index value for the MusicController
    public int index;

    void Awake()
    {
              
    }

    private void Start()
    {
        source.Play();
    }

    //Start this until it reaches max. Override the fadeOut if so.
    public void StartMusic()
    {
        if (fadeOut != null)
        {
            StopCoroutine(fadeOut);
        }
        
        // Fades toward maxVolume; the handle is kept so that StopMusic can cancel this fade.
        fadeIn = FadeIn(source, fadeInDuration, maxVolume);
        StartCoroutine(fadeIn);
    }

    public void StopMusic()
    {
        fadeOut  = FadeOut(source, fadeOutDuration, minVolume);

        if ( source.isPlaying)
        {
            StopCoroutine(fadeIn);
            StartCoroutine(fadeOut);
        }
    }
    
    private IEnumerator FadeIn(AudioSource aSource, float duration, float targetVolume)
    {
        float timer = 0f;
        
        float currentVolume = aSource.volume;

        float targetValue = Mathf.Clamp(targetVolume, minVolume, maxVolume);

        // Lerps from the volume at the start of the fade to the clamped target over duration,
        // using scaled frame time. For example, going from 0 to 1 over 0.5 s, the volume is 0.5
        // after 0.25 s. On the last frame timer may pass duration, but Lerp clamps its factor to
        // 1, so the volume lands exactly on the target.
        while (timer < duration)
        {
            timer += Time.deltaTime;
            float newVol = Mathf.Lerp(currentVolume, targetValue, timer / duration);
            aSource.volume = newVol;
            yield return null;
        }
    }
    
    private IEnumerator FadeOut(AudioSource source, float duration, float targetVolume)
    {
        float timer = 0f;
        float currentVolume = source.volume;
        
        float targetValue = Mathf.Clamp(targetVolume, minVolume, maxVolume);
        
        // Ends once timer passes duration, with the volume at the target.
        while (timer < duration)
        {
            timer += Time.deltaTime;
            
            float newVol = Mathf.Lerp(currentVolume, targetValue, timer / duration);
            source.volume = newVol;
            yield return null;
        }
    
        // The coroutine stays alive for another 2 s of scaled time after the volume settles.
        yield return new WaitForSeconds(2f);
    }
}
