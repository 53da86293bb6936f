/*
 * Reacts to an object tagged TantrumAchievement. Entering clears itemFound. Leaving sets it,
 * advances the TANTRUM achievement, plays the sound and chair effect, and destroys this object's
 * BoxCollider.
 */
using UnityEngine;
using SavingSystem;

public class TantrumCollectible : MonoBehaviour
{
    public AudioSource collectSound;

    public bool itemFound;

    public Animator chairFX;

    private void OnTriggerEnter(Collider coll)
    {
        if (coll.gameObject.tag == "TantrumAchievement")
        {
            itemFound = false;
        }
    }

    private void OnTriggerExit(Collider coll)
    {
        if (coll.gameObject.tag == "TantrumAchievement")
        {
            itemFound = true;
            AchievementManager.IncrementStep(AchievementManager.Index.TANTRUM);
            collectSound.Play();
            chairFX.SetTrigger("ChairFX");
            Destroy(gameObject.GetComponent<BoxCollider>());
            Debug.Log("Item Collected");
        }
    }
}
