/*
 * Runs the menu canvas. It sets up the resolution dropdowns, plays animated show and hide
 * sequences for the start menu, the in-game main menu and their sub-pages, and passes save and
 * load requests to SaveManager. Public methods start coroutines that set Animator bools on
 * canvasAnimator, with short real-time waits between steps. Three flags tie the calls together:
 * Settings blocks a second open of either menu, mainMenu gates most sub-page openings, and
 * startMenuOpen decides which resolution dropdown leads in Update. Closing the start menu also
 * runs the hero spawn, which hands the view from the start camera to the character.
 */
using System.Linq;
using SavingSystem;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using TMPro;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour
{
    [Header("Levels To Load")]
    public string _newGameLevel;
    private string levelToLoad;
    public Canvas MainMenuCanvas;
    public Animator canvasAnimator;
    /// <summary>
    /// Set while the start menu or main menu is open. StartGameMenuShow and ShowMainMenu do nothing
    /// while it is true, so a second call cannot start a second show sequence.
    /// </summary>
    public bool Settings;
    /// <summary>
    /// True while either menu is open. Every Show method for a sub-page returns without effect
    /// while it is false, and so do a few Hide methods.
    /// </summary>
    public bool mainMenu;
    /// <summary>
    /// True only while the start menu is open. In Update it makes the start dropdown the one whose
    /// value wins.
    /// </summary>
    public bool startMenuOpen;
    public AudioSource clickSound;
    /// <summary>
    /// Filled from Screen.resolutions in Start. Dropdown option i describes resolutions[i], so
    /// SetResolution can index this array directly with the dropdown value.
    /// </summary>
    Resolution[] resolutions;
    public TMP_Dropdown resolutionDropdown;
    public TMP_Dropdown resolutionDropdownStart;
    public AudioSource spawningSound;
    public AudioSource music;
    public CinemachineVirtualCamera startCamera;
    public Animator spawningAnimator;
    public SkinnedMeshRenderer heroRenderer;
    public PauseManager pauseManager;
    public Canvas skyViewerCanvas;
    public CharacterController hero;
    public AudioSource heroStepsSound;
    /// <summary>
    /// Save slot buttons, indexed like SaveManager.Instance.savedDataSlots. Each button needs a
    /// RawImage to hold its slot's screenshot.
    /// </summary>
    public List<GameObject> SaveButtonsList1;
    /// <summary>
    /// LoadButtonsList1 is refreshed from the start menu and LoadButtonsList2 from the in-game main
    /// menu. Both are indexed like savedDataSlots.
    /// </summary>
    public List<GameObject> LoadButtonsList1;
    public List<GameObject> LoadButtonsList2;
    public NFTPanelsRaycast nftRaycastObject;
    public ObjectRaycast objectRaycast;
    public AchievementAccomplished achievementAccomplishedDisplay;
    void Start()
    {
        // Gameplay starts hidden: the start camera gets priority 10, and the hero has no renderer,
        // no controller and silent footsteps until StartMenuHide or LoadedGameStartMenuHide brings
        // it in.
        mainMenu = false;
        startCamera.enabled=true;
        heroStepsSound.volume = 0;
        startCamera.Priority= 10;
        heroRenderer.enabled=false;
        hero.enabled=false;
        resolutions = Screen.resolutions;
        resolutionDropdown.ClearOptions();
        resolutionDropdownStart.ClearOptions();
        List<string> options = new List<string>();
        var CurrentDropdownResolutionIndex = 0;
        // Builds one "widthxheight" label per entry, so 1920 by 1080 gives "1920x1080". The entry
        // matching both the width and the height of the current resolution becomes the selection.
        // If none matches, the selection stays 0; if several match, the last one wins.
        for (int i=0; i < resolutions.Length; i++)
        {
            var res = resolutions[i].width + "x" + resolutions[i].height;
            options.Add(res);
            if(resolutions[i].width == Screen.currentResolution.width){  
                if(resolutions[i].height == Screen.currentResolution.height){   
                   CurrentDropdownResolutionIndex = i;  // if this current loop item in the "reolution" list in this script matches the current resolution, then set the current pick to this index
                }
            }
        }        
        resolutionDropdown.AddOptions(options);
        resolutionDropdown.value = CurrentDropdownResolutionIndex; // add the index to the variable to display it in the box
        resolutionDropdown.RefreshShownValue();
        // The start menu dropdown gets the same list and the same selection, so both dropdowns
        // start on the same index.
        resolutionDropdownStart.AddOptions(options);
        resolutionDropdownStart.value = CurrentDropdownResolutionIndex;
        resolutionDropdownStart.RefreshShownValue();
    }
    private void Update()
    {
        // Keeps the two dropdowns in step every frame. With the start menu open both flags are
        // true: the start value is first copied to the main dropdown and then copied straight
        // back, so the start dropdown is in charge. With only mainMenu set, the main dropdown's
        // value is copied to the start one.
        if(startMenuOpen){
            resolutionDropdown.value = resolutionDropdownStart.value;
        }
        if(mainMenu){
            resolutionDropdownStart.value=resolutionDropdown.value;
        }
    }
    public void UpdateDisplayDataSaveButtons()
    {
        // Puts each slot's screenshot on its button. Index 0 is skipped, and a slot without a
        // screenshot leaves its button's texture as it was. savedDataSlots must have at least as
        // many entries as the list has buttons.
        for (var i = 0; i < SaveButtonsList1.Count; i++)
        {
            if (i != 0)
            {   
                if (SaveManager.Instance.savedDataSlots[i].ScreenShot != null)
                {
                    SaveButtonsList1[i].GetComponent<RawImage>().texture = SaveManager.Instance.savedDataSlots[i].ScreenShot;
                }
            }
        }
        // Timestamps are refreshed for every button, including index 0.
        UpdateTimeStampsFromSaveManager(SaveButtonsList1);
    }
    public void Save(TMP_Text slotText)
    {
        SaveManager.Instance.Save(slotText);
    }
    public void SaveTimeStamp(TMP_Text slotText)
    {
        SaveManager.Instance.TimeStamp(slotText);
    }
    public void Load(TMP_Text slotText)
    {
        // The slot number is whatever follows the label's first five characters, so a label "Save
        // 3" gives "3". For the label "continue" the number is never parsed and the load always
        // goes ahead. For any other label it goes ahead only when that slot has a screenshot.
        var indexRaw = slotText.text.Substring(5);
        var cond =  slotText.text != "continue" ? SaveManager.Instance.savedDataSlots[int.Parse(indexRaw)].ScreenShot != null : true;
        if(cond)
        {
            SaveManager.Instance.LoadDataIntoGame(slotText);
            // After loading, the load page animates out and the loaded notice is shown.
            // ShowLoadedGame shows it only while mainMenu is true.
            hideLoadGamePage();
            ShowLoadedGame();
        }
    }    
    public void LoadStart(TMP_Text slotText)
    {
        // Same check and load as Load, but for the start menu path. LoadedGameStartGameMenuHide
        // clears mainMenu only after a 0.5 s real-time wait, so ShowLoadedGame, called right after
        // it, still sees mainMenu as true and shows the notice.
        var indexRaw = slotText.text.Substring(5);
        var cond =  slotText.text != "continue" ? SaveManager.Instance.savedDataSlots[int.Parse(indexRaw)].ScreenShot != null : true;
        if(cond)
        {
            SaveManager.Instance.LoadDataIntoGame(slotText);
            LoadedGameStartGameMenuHide();
            ShowLoadedGame();
        }
    }
    public void OnScreenshotUpdated(int index)
    {
        // Sets one save button's texture from its slot. Unlike the list refresh, index 0 is not
        // skipped and a null screenshot is assigned as it is.
        SaveButtonsList1[index].GetComponent<RawImage>().texture = SaveManager.Instance.savedDataSlots[index].ScreenShot;
    }
    public void DoUpdateDisplayDataLoadButtons(List<GameObject> loadButtons)
    {
        // Same rule as UpdateDisplayDataSaveButtons, applied to whichever load button list is
        // passed in.
        for (var i = 0; i < loadButtons.Count; i++)
        {
            if (i != 0)
            {   
                if (SaveManager.Instance.savedDataSlots[i].ScreenShot != null)
                {
                    loadButtons[i].GetComponent<RawImage>().texture = SaveManager.Instance.savedDataSlots[i].ScreenShot;
                }
            }
        }
        UpdateTimeStampsFromSaveManager(loadButtons);
    }
    public void SetResolution(int resolutionIndex)
    {
        // resolutionIndex is a dropdown index, which lines up with the resolutions array built in
        // Start. The current fullscreen setting is kept.
        Resolution resolution = resolutions[resolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
    }
    public void NewGameDialogYes()
    {
         // Starts a new game through GameManager with no mainMenu check and no animation.
         GameManager.NewGame();
    }
    public void SetFullScreen(bool isFullScreen)
    {
        Screen.fullScreen = isFullScreen;
    }
    public IEnumerator StartMenuShow()
    {
        // Every wait uses real time, so the sequence advances whatever Time.timeScale is.
        MainMenuCanvas.enabled = true;
        yield return new WaitForSecondsRealtime(0.01f);

        canvasAnimator.SetBool("MenusAwake",false);
        yield return new WaitForSecondsRealtime(0.25f);

        clickSound.Play();
        yield return new WaitForSecondsRealtime(0.01f);

        canvasAnimator.SetBool("StartMenu",true);
        yield return new WaitForSecondsRealtime(0.01f);
        
        music.Play();
        music.volume = 0.0f;

        // Fade time in seconds
        float fadingTime = 8.0f;
        var defaultMaxTargetValue = 0.5f;

        // The clamp leaves 0.5 unchanged, so the fade aims at 0.5. Each frame adds unscaled delta
        // time divided by 8, so the volume rises by 1/16 per real second and passes 0.5 after
        // about 4 s. The last step can overshoot slightly.
        var targetValue = Mathf.Clamp(defaultMaxTargetValue, 0.0001f, defaultMaxTargetValue);
        while (music.volume < targetValue)
        {
            music.volume += Time.unscaledDeltaTime / fadingTime;
            yield return null;
        }
        // Load button screenshots and timestamps are refreshed only after the fade has finished.
        DoUpdateDisplayDataLoadButtons(LoadButtonsList1);

        yield return new WaitForSecondsRealtime(0.01f);

    }
    /// <summary>
    /// Closes the start menu and spawns the hero. Music stops at once. After 0.5 s the canvas hides
    /// and the start camera drops to priority -10 and is disabled, and HeroSpawn starts. The hero
    /// appears 1.15 s later, becomes controllable with footstep sound 0.5 s after that, and
    /// HeroSpawn is cleared 1.75 s later, about 3.9 s from the start.
    /// </summary>
    IEnumerator StartMenuHide()
    {

        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();

        canvasAnimator.SetBool("StartMenu",false);

        music.volume = 0.0f;
        music.Stop();

        yield return new WaitForSecondsRealtime(0.5f);
        MainMenuCanvas.enabled = false;
        startCamera.Priority=-10;
        startCamera.enabled=false;
        spawningAnimator.SetBool("HeroSpawn",true);
        spawningSound.Play();
        yield return new WaitForSecondsRealtime(1.15f);
        heroRenderer.enabled=true;
        yield return new WaitForSecondsRealtime(0.5f);
        hero.enabled=true;
        heroStepsSound.volume = 1;
        yield return new WaitForSecondsRealtime(1.75f);
        spawningAnimator.SetBool("HeroSpawn",false);
    } 
    public void StartGameMenuShow()
    {
        if(Settings==false)
        {
            Settings=true;
            // The game is paused through pauseManager before the show sequence starts. The flags
            // are set at once, while the animation plays out over the following frames.
            pauseManager.PauseGame();
            StartCoroutine(StartMenuShow());
            mainMenu = true;
            startMenuOpen = true;
        }
    }
    public void StartGameMenuHide()
    {
        // The flags are cleared immediately, before the roughly 3.9 s hide and spawn sequence has
        // finished.
        StartCoroutine(StartMenuHide());
        mainMenu = false;
        Settings=false;
        startMenuOpen = false;
    }
    /// <summary>
    /// Skips the spawn animation; after a load the hero is shown and enabled right away, and the
    /// menu closes as StartGameMenuHide closes it.
    /// </summary>
    IEnumerator LoadedGameStartMenuHide()
    {

        yield return new WaitForSecondsRealtime(0.01f);
         // Only LoadGameSelect is cleared here: LoadGamePageShow has already set StartMenu to
         // false. No click sound plays on this path.
         canvasAnimator.SetBool("LoadGameSelect",false);

        music.volume = 0.0f;
        music.Stop();

        yield return new WaitForSecondsRealtime(0.5f);
        // The flags are cleared here, after the 0.5 s wait, not when the coroutine starts as
        // StartGameMenuHide does.
        MainMenuCanvas.enabled = false;
        mainMenu = false;
        Settings=false;
        startMenuOpen = false;
        startCamera.Priority=-10;
        startCamera.enabled=false;
        heroRenderer.enabled=true;
        hero.enabled=true;
        heroStepsSound.volume = 1;
    }
    public void LoadedGameStartGameMenuHide()
    {
        // Does nothing unless a menu is open, so a load made outside the menus leaves the camera
        // and the hero untouched.
        if (mainMenu){
            StartCoroutine(LoadedGameStartMenuHide());
        }
    }
    IEnumerator MainMenuShow()
    {
        // Runs only while the sky viewer canvas is disabled. Both raycast components are switched
        // off for as long as the menu is up, and MainMenuHide turns them back on. The save and
        // load buttons are refreshed once canvasEnabled is set.
        if (skyViewerCanvas.enabled == false)
        {
            MainMenuCanvas.enabled = true;
            yield return new WaitForSecondsRealtime(0.01f);

            nftRaycastObject.enabled = false;
            objectRaycast.enabled = false;

            clickSound.Play();
            canvasAnimator.SetBool("canvasEnabled",true);
            yield return new WaitForSecondsRealtime(0.01f);

            UpdateDisplayDataSaveButtons();

            DoUpdateDisplayDataLoadButtons(LoadButtonsList2);
            yield return new WaitForSecondsRealtime(2f);
        }
    } 
    IEnumerator MainMenuHide()
    {

        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();

        canvasAnimator.SetBool("canvasEnabled",false);
        // The raycasts come back at once, but the canvas is disabled only after 0.75 s, giving the
        // close animation time to play.
        nftRaycastObject.enabled = true;
        objectRaycast.enabled = true;

        yield return new WaitForSecondsRealtime(0.75f);
        MainMenuCanvas.enabled = false;
    } 
    public void ShowMainMenu()
    {
        if(Settings==false)
        {
            // Unlike StartGameMenuShow, this does not pause the game.
            Settings=true;
            StartCoroutine(MainMenuShow());
            mainMenu = true;
        }
    }
    public void CloseMainMenu()
    {
        // Both flags are cleared at once; the 0.75 s hide runs on by itself.
        StartCoroutine(MainMenuHide());
        mainMenu = false;
        Settings=false;
    }
    IEnumerator OptionsMenuShow()
    {

        // Every Show/Hide coroutine pair below has the same shape: a 0.01 s real-time wait, the
        // click sound, one Animator bool set or cleared, then a 0.5 s wait with nothing after it.
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("OptionsMenuEnabled",true);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    IEnumerator OptionsMenuHide()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("OptionsMenuEnabled",false);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    public void ShowOptionsMenu()
    {
        // Show methods run only while mainMenu is true. Most Hide methods, this one's partner
        // included, run regardless, so a page can still close after the flags have been cleared.
        if (mainMenu){
            StartCoroutine(OptionsMenuShow());
        }
    }
    public void HideOptionsMenu()
    {
        StartCoroutine(OptionsMenuHide());
    }
    IEnumerator StartOptionsMenuShow()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        // Drives OptionsMenuStartEnabled, a separate bool from the OptionsMenuEnabled used by
        // ShowOptionsMenu.
        canvasAnimator.SetBool("OptionsMenuStartEnabled",true);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    IEnumerator StartOptionsMenuHide()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("OptionsMenuStartEnabled",false);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    public void ShowStartOptionsMenu()
    {
        if (mainMenu){
            StartCoroutine(StartOptionsMenuShow());
        }
    }
    public void HideStartOptionsMenu()
    {
        StartCoroutine(StartOptionsMenuHide());
    }
    IEnumerator AchievementsMenuShow()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        // The achievement display is refreshed before the click and the animation, so the page
        // opens with current data.
        achievementAccomplishedDisplay.UpdateDisplay();
        clickSound.Play();
        canvasAnimator.SetBool("AchievementsMenuEnabled",true);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    IEnumerator AchievementsMenuHide()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("AchievementsMenuEnabled",false);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    public void ShowAchievementsMenu()
    {
        if (mainMenu){
            StartCoroutine(AchievementsMenuShow());
        }
    }
    public void HideAchievementsMenu()
    {
        StartCoroutine(AchievementsMenuHide());
    }
    IEnumerator NewGameYesNoMenuShow()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("NewGamePopUp",true);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    IEnumerator NewGameYesNoMenuHide()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("NewGamePopUp",false);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    public void ShowNewGameYesNoMenu()
    {
        if (mainMenu){
            StartCoroutine(NewGameYesNoMenuShow());
        }
    }
    public void HideNewGameYesNoMenu()
    {
        StartCoroutine(NewGameYesNoMenuHide());
    }
    IEnumerator SaveGameYesNoMenuShow()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("SaveGamePopUp",true);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    IEnumerator SaveGameYesNoMenuHide()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("SaveGamePopUp",false);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    public void ShowSaveGameYesNoMenu()
    {
        if (mainMenu){
            StartCoroutine(SaveGameYesNoMenuShow());
        }
    }
    public void HideSaveGameYesNoMenu()
    {
        StartCoroutine(SaveGameYesNoMenuHide());
    }
    IEnumerator BackToMainSequence()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        // Turns BackToMain on for 0.5 s together with canvasEnabled, then clears it along with
        // both slot-page bools. Coming back from either the save page or the load page therefore
        // leaves only canvasEnabled set.
        canvasAnimator.SetBool("BackToMain",true);
        canvasAnimator.SetBool("canvasEnabled",true);
        yield return new WaitForSecondsRealtime(0.5f);
        canvasAnimator.SetBool("BackToMain",false);
        canvasAnimator.SetBool("LoadGameSelect",false);
        canvasAnimator.SetBool("SaveGameSelect",false);
    }
    public void BackToMain()
    {
        if (mainMenu){
            StartCoroutine(BackToMainSequence());
        }
    }
    IEnumerator BackToStartSequence()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        // Same 0.5 s pulse as BackToMainSequence, with StartMenu in place of canvasEnabled.
        canvasAnimator.SetBool("BackToStart",true);
        canvasAnimator.SetBool("StartMenu",true);
        yield return new WaitForSecondsRealtime(0.5f);
        canvasAnimator.SetBool("BackToStart",false);
        canvasAnimator.SetBool("LoadGameSelect",false);
        canvasAnimator.SetBool("SaveGameSelect",false);
    }
    public void BackToStart()
    {
        if (mainMenu){
            StartCoroutine(BackToStartSequence());
        }
    }
    IEnumerator SaveGamePageShow()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        
        clickSound.Play();

        // The save page is set first. Only 0.5 s later are the save popup and canvasEnabled
        // cleared, so one animation hands over to the next.
        canvasAnimator.SetBool("SaveGameSelect",true);

        yield return new WaitForSecondsRealtime(0.5f);

        canvasAnimator.SetBool("SaveGamePopUp",false);
        yield return new WaitForSecondsRealtime(0.01f);
        canvasAnimator.SetBool("canvasEnabled",false);
    }
    public void ShowSaveGamePage()
    {
        if (mainMenu){
            StartCoroutine(SaveGamePageShow());
        }
    }
    IEnumerator SaveGamePageHide()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();

        canvasAnimator.SetBool("SaveGameSelect",false);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    public void HideSaveGamePage()
    {
        // Unlike most Hide methods, this one is gated on mainMenu. hideLoadGamePage and
        // CreditsHide are gated the same way.
        if (mainMenu){
            StartCoroutine(SaveGamePageHide());
        }
    }

    private void UpdateTimeStampsFromSaveManager(List<GameObject> buttons)
    {
        // Passes each TMP_Text under each button, inactive ones included, to
        // SaveManager.TimeStampLoad if its object name contains "TimeStamp" (case-sensitive). A
        // button with no such child is left alone.
        buttons.ForEach(button => { 
            button.GetComponentsInChildren<TMP_Text>(true).ToList().ForEach(text => {
                if(text.gameObject.name.Contains("TimeStamp")){ 
                    SaveManager.Instance.TimeStampLoad(text);   
                }   
            });
        });
    }
    IEnumerator LoadGameYesNoMenuShow()
    {
        // Timestamps on LoadButtonsList1 are refreshed before the popup opens.
        UpdateTimeStampsFromSaveManager(LoadButtonsList1);
        
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        
        canvasAnimator.SetBool("LoadGamePopUp",true);
        
        yield return new WaitForSecondsRealtime(0.5f);
    }
    IEnumerator LoadGameYesNoMenuHide()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("LoadGamePopUp",false);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    public void ShowLoadGameYesNoMenu()
    {
        if (mainMenu){
            StartCoroutine(LoadGameYesNoMenuShow());
        }
    }
    public void HideLoadGameYesNoMenu()
    {
        StartCoroutine(LoadGameYesNoMenuHide());
    }
    IEnumerator LoadGamePageShow()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        
        // Works like SaveGamePageShow but also clears StartMenu. Timestamps on both load lists are
        // refreshed at the end, about 0.52 s in.
        canvasAnimator.SetBool("LoadGameSelect",true);
        
        yield return new WaitForSecondsRealtime(0.5f);
         
        canvasAnimator.SetBool("LoadGamePopUp",false); 
        canvasAnimator.SetBool("StartMenu",false);
        yield return new WaitForSecondsRealtime(0.01f);
        canvasAnimator.SetBool("canvasEnabled",false); 

        UpdateTimeStampsFromSaveManager(LoadButtonsList1);
        UpdateTimeStampsFromSaveManager(LoadButtonsList2);
    }
    public void ShowLoadGamePage()
    {
        if (mainMenu){
            StartCoroutine(LoadGamePageShow());
        }
    }
    IEnumerator LoadGamePageHide()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("LoadGameSelect",false);
        yield return new WaitForSecondsRealtime(0.5f); 
    }
    public void hideLoadGamePage()
    {
        if (mainMenu){
            StartCoroutine(LoadGamePageHide());
        }
    }
    IEnumerator QuitGameYesNoMenuShow()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("Quit",true);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    IEnumerator QuitGameYesNoMenuHide()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("Quit",false);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    public void ShowQuitGameYesNoMenu()
    {
        if (mainMenu){
            StartCoroutine(QuitGameYesNoMenuShow());
        }
    }
    public void HideQuitGameYesNoMenu()
    {
        StartCoroutine(QuitGameYesNoMenuHide());
    }
    IEnumerator SavedGameShow()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("SavedGame",true);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    IEnumerator SavedGameHide()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("SavedGame",false);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    public void ShowSavedGame()
    {
        if (mainMenu){
            StartCoroutine(SavedGameShow());
        }
    }
    public void HideSavedGame()
    {
        StartCoroutine(SavedGameHide());
    }
    IEnumerator LoadedGameShow()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("LoadedGame",true);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    IEnumerator LoadedGameHide()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("LoadedGame",false);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    public void ShowLoadedGame()
    {
        if (mainMenu){
            StartCoroutine(LoadedGameShow());
        }
    }
    public void HideLoadedGame()
    {
        StartCoroutine(LoadedGameHide());
    }
    IEnumerator CreditsShowSequence()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("Credits",true);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    public void CreditsShow()
    {
        if (mainMenu){
            StartCoroutine(CreditsShowSequence());
        }
    }
    IEnumerator CreditsHideSequence()
    {
        yield return new WaitForSecondsRealtime(0.01f);
        clickSound.Play();
        canvasAnimator.SetBool("Credits",false);
        yield return new WaitForSecondsRealtime(0.5f);
    }
    public void CreditsHide()
    {
        if (mainMenu){
            StartCoroutine(CreditsHideSequence());
        }
    }
    public void ExitButton()
    {
        // Application.Quit has no effect inside the Unity editor.
        Application.Quit();
    }
}
