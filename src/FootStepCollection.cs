/*
 * Asset holding footstep, jump and landing clips; FootStepSwapper selects one by matching its
 * asset name.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "New FootStepCollection", menuName = "Create New FootStep Collection")]
public class FootStepCollection : ScriptableObject
{
    public List<AudioClip> footStepSounds = new List<AudioClip>();
    public AudioClip jumpSound;
    public AudioClip landSound;
}
