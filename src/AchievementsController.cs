/*
 * Shows an on-screen popup for achievements reported by AchievementManager, and runs a 20-second
 * timer that feeds the MOVIEWATCHER step. While the component is enabled,
 * AchievementTriggeredMuseum is subscribed to AchievementManager.AchievementTriggered and starts
 * one coroutine for each matched achievement. Each popup coroutine writes the shared
 * achievementTitle and achievementPanel and shows that achievement's image and menu entry. After 7
 * seconds it hides the panel and image and clears the title. ALLACHIEVEMENTS instead plays a sound
 * and a particle effect. MovieWatcher starts the timer and its music, Update adds time and reports
 * one step at 20 seconds, and TimerSoundStop cancels a run early.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using SavingSystem;

public class AchievementsController : MonoBehaviour
{
    public GameObject achievementPanel;
    public AudioSource achievementSound;
    /// <summary>
    /// Set true when a popup coroutine starts and false when its 7-second display ends.
    /// </summary>
    public bool achievementAccomplished = false;
    public GameObject achievementTitle;
    public GameObject hopscotchImage;
    public GameObject hopscotchInMenu;
    public TMP_Text hopscotchCounterText;
    public GameObject ChamberUnlockerImage;
    public GameObject ChamberUnlockerInMenu;
    public Animator movieWatcherAnimator;
    public GameObject movieWatcherImage;
    /// <summary>
    /// Seconds added up while timerStarted is true; StopTimer and TimerSoundStop both reset it to
    /// 0.
    /// </summary>
    public float movieWatcherCount = 0f;
    public GameObject movieWatcherInMenu; 
    /// <summary>
    /// Keeps MovieWatcher from starting a second run. StopTimer, TimerSoundStop and the end of
    /// MovieWatcherAchievement clear it.
    /// </summary>
    public bool timerStarted = false;
    public AudioSource timerMusic;
    public Animator screenHighlight;
    public GameObject theaterSensor;
    public GameObject tantrumImage;
    public GameObject tantrumInMenu;
    public TMP_Text tantrumCounterText;
    public GameObject skyViewerImage;
    public GameObject skyViewerInMenu;
    public GameObject nftMasterImage;
    public GameObject nftMasterInMenu;
    public TMP_Text nftCounterText;
    public Animator celebParticles;
    public AudioSource allAchievementsSound;

    void Start()
    {
        // Hidden until a popup coroutine turns it on.
        achievementPanel.SetActive(false);
        screenHighlight.SetBool("SelectableItem", false); //Needed because Screen Highlight and Sky Viewer Animators are seperate
        // Starts off so the particles only play during AllAchieved.
        celebParticles.SetBool("allAchievements", false);
    }

    void OnEnable()
    {
        // The event is static, so unsubscribing in OnDisable stops it from calling a disabled or
        // destroyed component.
        AchievementManager.AchievementTriggered += AchievementTriggeredMuseum;
    }

    void OnDisable()
    {
        AchievementManager.AchievementTriggered -= AchievementTriggeredMuseum;
    }
    
    void AchievementTriggeredMuseum(AchievementManager.Index trigger)
    {
        // Only used to name the trigger in the log line below.
        string kill = System.Enum.GetName(typeof(AchievementManager.Index), trigger);
        Debug.Log("Achievement: " + kill + " Triggered");

        // Handles ALLACHIEVEMENTS and six other indices; any other Index value is only logged.
        if (trigger == AchievementManager.Index.ALLACHIEVEMENTS)
        {
            AllAchievements();
        }
        else if (trigger == AchievementManager.Index.HOPSCOTCH)
        {
            StartCoroutine(HopscotchAchievement());
        }
        else if (trigger == AchievementManager.Index.CHAMBERUNLOCKER)
        {
            StartCoroutine(ChamberUnlockerAchievement());
        }
        else if (trigger == AchievementManager.Index.MOVIEWATCHER)
        {
            StartCoroutine(MovieWatcherAchievement());
        }
        else if (trigger == AchievementManager.Index.TANTRUM)
        {
            StartCoroutine(TantrumAchievement());
        }
        else if (trigger == AchievementManager.Index.SKYVIEWER)
        {
            StartCoroutine(SkyViewerAchievement());
        }
        else if (trigger == AchievementManager.Index.NFTMASTER)
        {
            StartCoroutine(NftMasterAchievement());
        }
    }
    /// <summary>
    /// Time is added only while the timer runs. At 20 seconds, one MOVIEWATCHER step is reported
    /// and counting stops with the count back at zero.
    /// </summary>
    void Update() 
    {
        if (timerStarted == true)
        {
            movieWatcherCount += Time.deltaTime;
        }
        // This check sits outside the timerStarted branch, but StopTimer zeroes the count, so each
        // run reports one step. At 60 fps each frame adds about 0.0167 s, so the step is reported
        // on roughly the 1200th frame.
        if (movieWatcherCount >= 20f)
        {
            AchievementManager.UpdateStep(AchievementManager.Index.MOVIEWATCHER, 1);
            StopTimer();
        }
    }
    /// <summary>
    /// Uses realtime waits, so Time.timeScale does not stretch it: 3 s pause, then the sound, then
    /// the particles stay on for 9 s.
    /// </summary>
    IEnumerator AllAchieved()
    {
        yield return new WaitForSecondsRealtime(3f);
        allAchievementsSound.Play();
        yield return new WaitForSecondsRealtime(0.01f);
        celebParticles.SetBool("allAchievements", true);
        yield return new WaitForSecondsRealtime(9f);
        celebParticles.SetBool("allAchievements", false);
    }

    void AllAchievements()
    {
        StartCoroutine(AllAchieved());
    }

    IEnumerator HopscotchAchievement()
    {
        achievementAccomplished = true;
        // A 0.01 s wait pushes the popup to at least the next frame.
        yield return new WaitForSeconds(0.01f);
        achievementSound.Play();
        hopscotchImage.SetActive(true);
        achievementTitle.GetComponent<TMP_Text>().text = "hopscotch";
        achievementPanel.SetActive(true);
        // The menu entry is never hidden again here, so it stays visible after the popup closes.
        hopscotchInMenu.SetActive(true);
        Debug.Log("Hopscotch Achievement Accomplished!");
        // Scaled time: a lower Time.timeScale keeps the popup up longer, and at 0 it never closes.
        yield return new WaitForSeconds(7f);
        achievementPanel.SetActive(false);
        hopscotchImage.SetActive(false);
        achievementTitle.GetComponent<TMP_Text>().text = "";
        achievementAccomplished = false;
    }

    IEnumerator ChamberUnlockerAchievement()
    {
        achievementAccomplished = true;
        yield return new WaitForSeconds(0.01f);
        achievementSound.Play();
        ChamberUnlockerImage.SetActive(true);
        achievementTitle.GetComponent<TMP_Text>().text = "chamber unlocker";
        achievementPanel.SetActive(true);
        ChamberUnlockerInMenu.SetActive(true);
        Debug.Log("Chamber Unlocker Achievement Accomplished!");
        yield return new WaitForSeconds(7f);
        achievementPanel.SetActive(false);
        ChamberUnlockerImage.SetActive(false);
        achievementTitle.GetComponent<TMP_Text>().text = "";
        achievementAccomplished = false;
    }
    IEnumerator MovieWatcherAchievement()
    {
        achievementAccomplished = true;
        yield return new WaitForSeconds(0.01f);
        achievementSound.Play();
        movieWatcherImage.SetActive(true);
        achievementTitle.GetComponent<TMP_Text>().text = "movie watcher";
        achievementPanel.SetActive(true);
        movieWatcherInMenu.SetActive(true);

        // Turns off the flag that TimerSound set. Removing the BoxCollider takes theaterSensor out
        // of further collision and trigger events.
        movieWatcherAnimator.SetBool("SkyViewerOn", false);
        Destroy(theaterSensor.GetComponent<BoxCollider>());

        Debug.Log("Movie Watcher Achievement Accomplished!");
        yield return new WaitForSeconds(7f);
        achievementPanel.SetActive(false);
        movieWatcherImage.SetActive(false);
        achievementTitle.GetComponent<TMP_Text>().text = "";
        achievementAccomplished = false;
        // Clears the timer flag only after the 7-second popup, so MovieWatcher cannot start a new
        // run until then.
        timerStarted = false;
    }
    IEnumerator TantrumAchievement()
    {
        achievementAccomplished = true;
        yield return new WaitForSeconds(0.01f);
        achievementSound.Play();
        tantrumImage.SetActive(true);
        achievementTitle.GetComponent<TMP_Text>().text = "tantrum";
        achievementPanel.SetActive(true);
        tantrumInMenu.SetActive(true);
        Debug.Log("Tantrum Achievement Accomplished!");
        yield return new WaitForSeconds(7f);
        achievementPanel.SetActive(false);
        tantrumImage.SetActive(false);
        achievementTitle.GetComponent<TMP_Text>().text = "";
        achievementAccomplished = false;
    }
    /// <summary>
    /// Unlike the other popups, this one uses realtime waits and adds a 1 s delay, so it also
    /// appears and closes when Time.timeScale is 0.
    /// </summary>
    IEnumerator SkyViewerAchievement()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        achievementAccomplished = true;
        yield return new WaitForSecondsRealtime(1f);
        achievementSound.Play();
        skyViewerImage.SetActive(true);
        achievementTitle.GetComponent<TMP_Text>().text = "sky viewer";
        achievementPanel.SetActive(true);
        skyViewerInMenu.SetActive(true);
        Debug.Log("Sky Viewer Achievement Accomplished!");
        yield return new WaitForSecondsRealtime(7f);
        achievementPanel.SetActive(false);
        skyViewerImage.SetActive(false);
        achievementTitle.GetComponent<TMP_Text>().text = "";
        achievementAccomplished = false;
    }
     IEnumerator NftMasterAchievement()
    {   
        achievementAccomplished = true;
        yield return new WaitForSeconds(0.01f);
        achievementSound.Play();
        nftMasterImage.SetActive(true);
        achievementTitle.GetComponent<TMP_Text>().text = "NFT Master";
        achievementPanel.SetActive(true);
        nftMasterInMenu.SetActive(true);
        Debug.Log("NFT Master Achievement Accomplished!");
        yield return new WaitForSeconds(7f);
        achievementPanel.SetActive(false);
        nftMasterImage.SetActive(false);
        achievementTitle.GetComponent<TMP_Text>().text = "";
        achievementAccomplished = false;
    }
    /// <summary>
    /// Turns on the animator flags and the music. After 20 scaled seconds it clears only the
    /// highlight, so the music and SkyViewerOn stay on until TimerSoundStop or
    /// MovieWatcherAchievement changes them.
    /// </summary>
    IEnumerator TimerSound()
    {
        yield return new WaitForSeconds(0.01f);
        movieWatcherAnimator.SetBool("SkyViewerOn", true);
        screenHighlight.SetBool("SelectableItem", true);
        timerMusic.Play();
        yield return new WaitForSeconds(20f);
        screenHighlight.SetBool("SelectableItem", false);
    }
    /// <summary>
    /// Resets the music, both animator flags and the counter. It does not stop a TimerSound
    /// coroutine that is already running, so that coroutine's later highlight reset still happens.
    /// </summary>
    public void TimerSoundStop()
    {
        timerMusic.Stop();
        movieWatcherAnimator.SetBool("SkyViewerOn", false);
        screenHighlight.SetBool("SelectableItem", false);
        timerStarted = false;
        movieWatcherCount = 0f;
    }
    /// <summary>
    /// Entry point for a run. It does nothing while a run is active.
    /// </summary>
    public void MovieWatcher()
    {
        if (timerStarted == false)
        {
            timerStarted = true;
            StartCoroutine(TimerSound());
        }
    }
    /// <summary>
    /// Resets only the flag and the count; the music and animators are left as they are.
    /// </summary>
    void StopTimer()
    {
       timerStarted = false;
       movieWatcherCount = 0f;
    }
}
