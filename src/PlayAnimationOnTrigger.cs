/*
 * Starts the media on nftObject when a collider tagged Player enters this trigger and stops it
 * when that collider leaves. Both the player's presence and the play request are recorded in
 * public flags.
 */
using NFTStreaming;
using UnityEngine;


public class PlayAnimationOnTrigger : MonoBehaviour
{
    public bool playerIsInBoundaries = false;

    public NFTData nftObject;
    public bool toldToPlay;
    void OnTriggerEnter(Collider Sensor)
    {
        if (!Sensor.CompareTag("Player"))
        {
            return;
        }
        else
        {
            playerIsInBoundaries = true;

            // Nothing happens if nftObject has no DataArrayBasedMedia on its own transform;
            // children are not searched.
            var check = this.nftObject.transform.GetComponent<DataArrayBasedMedia>();
            if (check != null)
            {
                check.Play("");
                toldToPlay = true;
            }
        }
    }

    void OnTriggerExit(Collider Sensor)
    {
        if (!Sensor.CompareTag("Player"))
        {
            return;
        }
        else
        {
            playerIsInBoundaries = false;

            var check = this.nftObject.transform.GetComponent<DataArrayBasedMedia>();
            if (check != null)
            {
                check.Stop();
                toldToPlay = false;
            }
        }
    }
}
