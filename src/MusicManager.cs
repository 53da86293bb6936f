/*
 * Singleton front for the scene's MusicController list, addressed by list index. It records which
 * indexes have been started, so Pause and UnPause touch only those, while PauseAll and UnpauseAll
 * act on every controller.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MusicManager : SavingSystem.Singleton<MusicManager>
{
    //Members
    public List<MusicController> musicControllers;  
    public List<int> playingControllerIndexes;

    // Start is called before the first frame update
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Play(int controllerIndex)
    {
        //Set and start the music
        musicControllers[controllerIndex].StartMusic();
        
        //Store the index playing
        if (!playingControllerIndexes.Any(index => index == controllerIndex))
        {
            playingControllerIndexes.Add(controllerIndex);
        }
    }

    public void Stop(int controllerIndex)
    {
        musicControllers[controllerIndex].StopMusic();
        
        playingControllerIndexes.Remove(controllerIndex);
    }

    public void Pause()
    {
        foreach (var index in playingControllerIndexes)
        {
            musicControllers[index].source.Pause();
        }
    }

    public void UnPause()
    {
        foreach (var index in playingControllerIndexes)
        {
            musicControllers[index].source.Play();
        }
    }
    
    /// <summary>
    /// These all-controller variants do not change playingControllerIndexes.
    /// </summary>
    public void PauseAll()
    {
        musicControllers.ForEach(controller => controller.source.Pause());
    }

    public void UnpauseAll()
    {
        musicControllers.ForEach(controller => controller.source.Play());
    }
}
