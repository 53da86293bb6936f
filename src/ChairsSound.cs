/*
 * Plays a random clip from a list while chairIsMoving is true. The check runs every frame in which
 * the object is away from the world origin. SwapFootSteps can replace the list with the clips of a
 * FootStepCollection.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChairsSound : MonoBehaviour
{
    [SerializeField]
    private List<AudioClip> _chairSounds = new List<AudioClip>();

    private FootStepSwapper swapper;

    private AudioSource dragSound;

    private AudioSource hitSound;

    public bool chairIsMoving = false;

    void Start()
    {
        dragSound = GetComponent<AudioSource>();
        swapper = GetComponent<FootStepSwapper>();
    }
    void Update()
    {
        // While chairIsMoving is true, a new one-shot clip starts every frame this holds.
        if (gameObject.transform.position != Vector3.zero)
        {
            PlayFootStepAudio();
        }



    }

    private void PlayFootStepAudio()
    {
        swapper.CheckLayers();

        if (chairIsMoving == false)
        {
            return;
        }

        //Ramdomize source and send it to the front of the list
        int randomIndex = Random.Range(1, _chairSounds.Count);
        dragSound.clip = _chairSounds[randomIndex];
        dragSound.PlayOneShot(dragSound.clip);

        _chairSounds[randomIndex] = _chairSounds[0];
    
        _chairSounds[0] = dragSound.clip;


    }

    public void SwapFootSteps(FootStepCollection collection)
    {
        _chairSounds.Clear();

        for (int i = 0; i < collection.footStepSounds.Count; i++)
        {
            _chairSounds.Add(collection.footStepSounds[i]);
        }
    }
}
