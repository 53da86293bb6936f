/*
 * Fades an exposed AudioMixer parameter to targetVolume over duration seconds of unscaled time,
 * interpolating linear gain and writing decibels back each frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Audio;
using UnityEngine;
 
// Use this script to smoothly fade the global volume up or down
public static class FadeMixerGroup {
 
    public static IEnumerator StartFade(AudioMixer audioMixer, string exposedParam, float duration, float targetVolume)
    {
        float currentTime = 0;
        float currentVol;
        audioMixer.GetFloat(exposedParam, out currentVol);
        // Decibels become linear gain as 10^(dB/20), so -20 dB gives 0.1. Clamping the target to
        // at least 0.001 (-60 dB) keeps Log10 away from zero.
        currentVol = Mathf.Pow(10, currentVol/20);
        float targetValue = Mathf.Clamp(targetVolume, 0.001f, 1);
 
        while (currentTime < duration)
        {
            currentTime += Time.unscaledDeltaTime;
            float newVol = Mathf.Lerp(currentVol, targetValue, currentTime / duration);
            audioMixer.SetFloat(exposedParam, Mathf.Log10(newVol) * 20);
            yield return null;
        }
        yield break;
    }
}
