using UnityEngine;

/// <summary>
/// Starts and stops the AudioSource on this object.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public void StartSound()
    {
        GetComponent<AudioSource>().Play();
    }

    public void StopSound()
    {
        GetComponent<AudioSource>().Stop();
    }
}
