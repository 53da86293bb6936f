/*
 * Switches the scene between above-water and underwater looks. The trigger callbacks set
 * playerUnderwater when an object tagged Player enters or leaves this volume, and Update reapplies
 * one full state every frame: volume priorities, fog colour and density, god rays and lens flare.
 * Entering plays a splash and stops the marsh sound after 0.15 s. Leaving plays the exit sound,
 * restarts the marsh sound after 0.15 s and holds the skin animator's WetAndDry bool true for 10
 * s.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class Underwater : MonoBehaviour
{
    public Camera mainCamera;

    public Volume globalVolumeNormal;
    public Volume globalVolumeUnderwater;

    public ParticleSystemRenderer godRaysObject;

    public AudioSource enteringWater;
    public AudioSource exitingWater;
    public AudioSource marshSound;

    public Animator skinAnimator;

    public bool playerUnderwater;

    public Color32 normalFog;
    public Color32 underwaterFog;

    public LensFlareComponentSRP lensFlare;

    public bool marshBool;

    /// <summary>
    /// Handle of the latest drying coroutine, kept so that entering the water can stop it.
    /// </summary>
    Coroutine wetAndDry;

    void Start()
    {
        playerUnderwater = false;
        godRaysObject.enabled = false;
        lensFlare.GetComponent<LensFlareComponentSRP>().enabled = true;
        marshBool = true;
    }

    IEnumerator PlayMarshSound()
    {
        // Both marsh coroutines wait 0.15 s of scaled time. If entry happens at t and exit at t +
        // 0.1, the stop runs at t + 0.15 and the play at t + 0.25, so the sound ends up playing,
        // which matches the final state.
        yield return new WaitForSeconds(.15f);
        marshSound.enabled = true;
        marshSound.Play();
    }

    IEnumerator StopMarshSound()
    {
        yield return new WaitForSeconds(.15f);
        marshSound.Stop();
        marshSound.enabled = false;
    }

    void Update()
    {
        UnderwaterEnvironment();
    }

    void UnderwaterEnvironment()
    {
        if (playerUnderwater)
        {
            // The volume with the higher priority wins where both apply, so swapping 0 and 1 picks
            // the active post-process profile.
            globalVolumeNormal.priority = 0;
            globalVolumeUnderwater.priority = 1;
            RenderSettings.fogColor = underwaterFog;
            // This underwater fog is 50 times denser than the 0.002 used above water.
            RenderSettings.fogDensity = .1f;
            godRaysObject.enabled = true;
            lensFlare.GetComponent<LensFlareComponentSRP>().enabled = false;
            marshBool = false;
        }
        else
        {
            globalVolumeNormal.priority = 1;
            globalVolumeUnderwater.priority = 0;
            RenderSettings.fogColor = normalFog;
            RenderSettings.fogDensity = .002f;
            godRaysObject.enabled = false;
            lensFlare.GetComponent<LensFlareComponentSRP>().enabled = true;
            marshBool = true;
        }
    }

    IEnumerator WetAndDry()
    {
        skinAnimator.SetBool("WetAndDry", true);
        yield return new WaitForSeconds(10f);
        skinAnimator.SetBool("WetAndDry", false);
    }

    private void OnTriggerEnter(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "Player")
        {
            enteringWater.Play();
            playerUnderwater = true;
            // A drying skin from an earlier exit waits for the next exit's timer.
            if (wetAndDry != null) StopCoroutine(wetAndDry);
            StartCoroutine(StopMarshSound());
        }
    }

    void OnTriggerExit(Collider Sensor)
    {
        if (Sensor.gameObject.tag == "Player")
        {
            exitingWater.Play();
            playerUnderwater = false;
            StartCoroutine(PlayMarshSound());
            // Each exit starts a fresh 10 s timer and stores its handle, replacing the earlier
            // one.
            wetAndDry = StartCoroutine(WetAndDry());
        }
    }
}
