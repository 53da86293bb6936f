/*
 * Adds one CHAMBERUNLOCKER step when the player enters this trigger, then removes its BoxCollider
 * so the same goal cannot count twice.
 */
using UnityEngine;
using SavingSystem;

public class DungeonGoal : MonoBehaviour
{
    public AudioSource collectSound;
    void OnTriggerEnter(Collider coll)
    {
        if(coll.gameObject.tag == "Player")
        {
            AchievementManager.IncrementStep(AchievementManager.Index.CHAMBERUNLOCKER);
            collectSound.Play();
            Destroy(gameObject.GetComponent<BoxCollider>());
            Debug.Log("Item Collected");
        }
    }
}
