/*
 * When an object tagged Player enters the trigger, it marks the item found, advances the HOPSCOTCH
 * achievement, plays the sound and the Hopscotch effect trigger, then destroys this object's
 * BoxCollider.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SavingSystem;

public class TableCollectible : MonoBehaviour
{
    public AudioSource collectSound;

    public bool itemFound;

    public Animator fxAnimator;

    IEnumerator HopscotchFX()
    {
        fxAnimator.SetTrigger("Hopscotch");
        // Scaled time, so the collider is removed on a later frame, not in the same callback.
        yield return new WaitForSeconds(.001f);
        Destroy(gameObject.GetComponent<BoxCollider>());
    }

    private void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.tag == "Player")
        {
            itemFound = true;
            AchievementManager.IncrementStep(AchievementManager.Index.HOPSCOTCH);
            collectSound.Play();
            StartCoroutine(HopscotchFX());
        }
    }
}
