/*
 * Runs the start menu. On Start it raises the start virtual camera, unlocks the cursor, pauses
 * through PauseManager and shows the menu, then fills the resolution dropdown from
 * Screen.resolutions. Each submenu (options, new game, load, quit, credits, loaded game) opens or
 * closes in a short coroutine that sets a named bool on canvasAnimator. Every wait uses
 * WaitForSecondsRealtime, so these steps run even when Time.timeScale is zero. Every public Show
 * method except StartGameMenuShow acts only while startMenuOpen is true. Save-slot screenshots and
 * time stamps are read from SaveManager.Instance and pushed onto the load buttons.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using Cinemachine;
using SavingSystem;

public class StartMenuController : MonoBehaviour
{
    /// <summary>
    /// Scene name that NewGameDialogYes passes to SceneManager.LoadScene.
    /// </summary>
    [Header("Levels To Load")]
    public string _newGameLevel;

    public Canvas MainMenuCanvas;

    public Animator canvasAnimator;

    /// <summary>
    /// Guard for StartGameMenuShow, so a second call while the menu is shown does nothing.
    /// StartGameMenuHide clears it.
    /// </summary>
    public bool Settings;
    /// <summary>
    /// Gates every submenu Show method, plus hideLoadGamePage and CreditsHide. It is set and
    /// cleared together with Settings.
    /// </summary>
    public bool startMenuOpen;

    public AudioSource clickSound;
    /// <summary>
    /// Filled in Start. SetResolution indexes it with the dropdown value, so the dropdown options
    /// must stay in the same order as this array.
    /// </summary>
    Resolution[] resolutions;

    public TMP_Dropdown resolutionDropdownStart;

    public AudioSource music;

    public CinemachineVirtualCamera startCamera;

    public PauseManager pauseManager;

    /// <summary>
    /// Save-slot buttons. Button i is paired with SaveManager.Instance.savedDataSlots[i].
    /// </summary>
    public List<GameObject> LoadButtonsList1;

    private void Start()
    {
        startCamera.enabled = true;
        // Raises this camera's priority so the Cinemachine brain blends to it. StartMenuHide later
        // drops it to -10.
        startCamera.Priority = 10;
        StartGameMenuShow();

        resolutions = Screen.resolutions;
        resolutionDropdownStart.ClearOptions();

        List<string> options = new List<string>();

        // Stays 0 if no entry matches the current size. If several entries share a width and
        // height (for example 1920x1080 at two refresh rates), the loop keeps the last match.
        int currentResIndex = 0;
        for (int i = 0; i < resolutions.Length; i++)
        {
            string option = resolutions[i].width + "x" + resolutions[i].height;
            options.Add(option);

            if (resolutions[i].width == Screen.currentResolution.width && resolutions[i].height == Screen.currentResolution.height)
            {
                currentResIndex = i;
            }
        }

        resolutionDropdownStart.AddOptions(options);
        // Set after AddOptions so the index points at a real option. RefreshShownValue then
        // updates the caption text.
        resolutionDropdownStart.value = currentResIndex;
        resolutionDropdownStart.RefreshShownValue();
    }

    private void Update(){}

    /// <summary>
    /// Requires savedDataSlots to have at least as many entries as loadButtons, because both lists
    /// share index i.
    /// </summary>
    public void DoUpdateDisplayDataLoadButtons(List<GameObject> loadButtons)
    {
        for (int i = 0; i < loadButtons.Count; i++)
        {
            // The i != 0 test comes first, so slot 0 is never read and its button keeps whatever
            // texture it already has. A null screenshot also leaves the button's texture
            // unchanged.
            if (i != 0 && SaveManager.Instance.savedDataSlots[i].ScreenShot != null)
            {
                loadButtons[i].GetComponent<RawImage>().texture = SaveManager.Instance.savedDataSlots[i].ScreenShot;
            }
        }
        UpdateTimeStampsFromSaveManager(loadButtons);
    }

    public void SetResolution(int resolutionIndex)
    {
        Resolution resolution = resolutions[resolutionIndex];
        // Keeps the current fullscreen flag; only the size changes.
        Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
    }

    public void NewGameDialogYes()
    {
        SceneManager.LoadScene(_newGameLevel);
    }

    public void SetFullScreen(bool isFullScreen)
    {
        Screen.fullScreen = isFullScreen;
    }

    //Start Menu Pause On/Off
    public IEnumerator StartMenuShow()
    {
        // The canvas is enabled before any animator step, so the transitions that follow are
        // visible.
        MainMenuCanvas.enabled = true;
        yield return new WaitForSecondsRealtime(.01f);
        canvasAnimator.SetBool("MenusAwake", false);
        yield return new WaitForSecondsRealtime(.25f);
        clickSound.Play();
        yield return new WaitForSecondsRealtime(.01f);
        canvasAnimator.SetBool("StartMenu", true);
        yield return new WaitForSecondsRealtime(.01f);
        music.Play();
        // Volume is reset right after Play, so the track fades in from silence.
        music.volume = 0;
        float fadingTime = 8f;
        // Clamping 0.5 into the range [0.0001, 0.5] gives 0.5, so that is the fade target.
        float targetValue = Mathf.Clamp(.5f, .0001f, .5f);
        while (music.volume < targetValue)
        {
            // Each frame adds unscaledDeltaTime / 8. Reaching 0.5 therefore takes about 0.5 × 8 =
            // 4 real seconds (around 240 frames at 60 fps), paused or not.
            music.volume += Time.unscaledDeltaTime / fadingTime;
            yield return null;
        }
        // Runs only after the fade ends, roughly 4.3 s after the menu starts to show.
        DoUpdateDisplayDataLoadButtons(LoadButtonsList1);
        yield return new WaitForSecondsRealtime(.01f);
    }

    IEnumerator StartMenuHide()
    {
        // The music is cut at once. The canvas and camera are only switched off after the 0.5 s
        // the close animation gets, and the camera's negative priority hands view to another
        // camera.
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("StartMenu", false);
        music.volume = 0;
        music.Stop();
        yield return new WaitForSecondsRealtime(.5f);
        MainMenuCanvas.enabled = false;
        startCamera.Priority = -10;
        startCamera.enabled = false;
    }

    public void StartGameMenuShow()
    {
        // The cursor is unlocked and the game paused before the show coroutine starts.
        // startMenuOpen is set in the same frame, not after the animation.
        if (Settings == false)
        {
            Settings = true;
            UnlockMouse();
            pauseManager.PauseGame();
            StartCoroutine(StartMenuShow());
            startMenuOpen = true;
        }
    }
    public void StartGameMenuHide()
    {
        // Has no guard. The flags clear immediately, while the hide coroutine finishes about 0.51
        // s later.
        StartCoroutine(StartMenuHide());
        Settings = false;
        startMenuOpen = false;
    }

    IEnumerator LoadedGameStartMenuHide()
    {
        // Like StartMenuHide, but with no click, no animator change and the canvas left enabled;
        // only the music and the camera are shut off.
        yield return new WaitForSecondsRealtime(.01f);
        music.volume = 0;
        music.Stop();
        yield return new WaitForSecondsRealtime(.5f);
        startCamera.Priority = -10;
        startCamera.enabled = false;
    }
    public void LoadedGameStartGameMenuHide()
    {
        StartCoroutine(LoadedGameStartMenuHide());
    }

    IEnumerator StartOptionsMenuShow()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("OptionsMenuStartEnabled", true);
        yield return new WaitForSecondsRealtime(.5f);
    }
    IEnumerator StartOptionsMenuHide()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("OptionsMenuStartEnabled", false);
        yield return new WaitForSecondsRealtime(.5f);
    }

    public void ShowStartOptionsMenu()
    {
        if (startMenuOpen)
        {
            StartCoroutine(StartOptionsMenuShow());
        }
    }

    public void HideStartOptionsMenu()
    {
        StartCoroutine(StartOptionsMenuHide());
    }

    IEnumerator NewGameYesNoMenuShow()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("NewGamePopUp", true);
        yield return new WaitForSecondsRealtime(.5f);
    }
    IEnumerator NewGameYesNoMenuHide()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("NewGamePopUp", false);
        yield return new WaitForSecondsRealtime(.5f);
    }
    public void ShowNewGameYesNoMenu()
    {
        if (startMenuOpen)
        {
            StartCoroutine(NewGameYesNoMenuShow());
        }
    }
    public void HideNewGameYesNoMenu()
    {
        StartCoroutine(NewGameYesNoMenuHide());
    }

    IEnumerator BackToStartSequence()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        // StartMenu is set with BackToStart. After 0.5 s, BackToStart is reset and both select
        // pages are cleared, so the start menu is what stays up.
        canvasAnimator.SetBool("BackToStart", true);
        canvasAnimator.SetBool("StartMenu", true);
        yield return new WaitForSecondsRealtime(.5f);
        canvasAnimator.SetBool("BackToStart", false);
        canvasAnimator.SetBool("LoadGameSelect", false);
        canvasAnimator.SetBool("SaveGameSelect", false);
    }

    public void BackToStart()
    {
        if (startMenuOpen)
        {
            StartCoroutine(BackToStartSequence());
        }
    }

    void UpdateTimeStampsFromSaveManager(List<GameObject> buttons)
    {
        // GetComponentsInChildren(true) also finds texts on inactive children. Each text whose
        // object name contains "TimeStamp" (case-sensitive) is handed to
        // SaveManager.TimeStampLoad.
        buttons.ForEach(button =>
        {
            button.GetComponentsInChildren<TMP_Text>(true).ToList().ForEach(text =>
            {
                if (text.gameObject.name.Contains("TimeStamp"))
                {
                    SaveManager.Instance.TimeStampLoad(text);
                }
            });
        });
    }

    //Load Game Yes/No
    IEnumerator LoadGameYesNoMenuShow()
    {
        // Time stamps are refreshed before the popup animates in, so it opens showing current slot
        // data.
        UpdateTimeStampsFromSaveManager(LoadButtonsList1);
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("LoadGamePopUp", true);
        yield return new WaitForSecondsRealtime(.5f);
    }
    IEnumerator LoadGameYesNoMenuHide()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("LoadGamePopUp", false);
        yield return new WaitForSecondsRealtime(.5f);
    }
    public void ShowLoadGameYesNoMenu()
    {
        if (startMenuOpen)
        {
            StartCoroutine(LoadGameYesNoMenuShow());
        }
    }
    public void HideLoadGameYesNoMenu()
    {
        StartCoroutine(LoadGameYesNoMenuHide());
    }

    //Load Game Page
    IEnumerator LoadGamePageShow()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();

        // The select page opens first. After 0.5 s the popup and start menu beneath it are closed,
        // then canvasEnabled is cleared and the time stamps refreshed again.
        canvasAnimator.SetBool("LoadGameSelect", true);
        yield return new WaitForSecondsRealtime(.5f);
        canvasAnimator.SetBool("LoadGamePopUp", false);
        canvasAnimator.SetBool("StartMenu", false);
        yield return new WaitForSecondsRealtime(.01f);
        canvasAnimator.SetBool("canvasEnabled", false);
        UpdateTimeStampsFromSaveManager(LoadButtonsList1);
    }
    public void ShowLoadGamePage()
    {
        if (startMenuOpen)
        {
            StartCoroutine(LoadGamePageShow());
        }
    }
    IEnumerator LoadGamePageHide()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("LoadGameSelect", false);
        yield return new WaitForSecondsRealtime(.5f);
    }
    /// <summary>
    /// Unlike most Hide methods, this one acts only while startMenuOpen is true.
    /// </summary>
    public void hideLoadGamePage()
    {
        if (startMenuOpen)
        {
            StartCoroutine(LoadGamePageHide());
        }
    }

    //Quit Yes/No
    IEnumerator QuitGameYesNoMenuShow()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("Quit", true);
        yield return new WaitForSecondsRealtime(.5f);
    }
    IEnumerator QuitGameYesNoMenuHide()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("Quit", false);
        yield return new WaitForSecondsRealtime(.5f);
    }
    public void ShowQuitGameYesNoMenu()
    {
        if (startMenuOpen)
        {
            StartCoroutine(QuitGameYesNoMenuShow());
        }
    }
    public void HideQuitGameYesNoMenu()
    {
        StartCoroutine(QuitGameYesNoMenuHide());
    }

    //LoadedGame 'Press Start to continue'
    IEnumerator LoadedGameShow()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("LoadedGame", true);
        yield return new WaitForSecondsRealtime(.5f);
    }
    IEnumerator LoadedGameHide()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("LoadedGame", false);
        yield return new WaitForSecondsRealtime(.5f);
    }
    public void ShowLoadedGame()
    {
        if (startMenuOpen)
        {
            StartCoroutine(LoadedGameShow());
        }
    }
    public void HideLoadedGame()
    {
        StartCoroutine(LoadedGameHide());
    }

    //Credits Menu
    IEnumerator CreditsShowSequence()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("Credits", true);
        yield return new WaitForSecondsRealtime(.5f);
    }
    public void CreditsShow()
    {
        if (startMenuOpen)
        {
            StartCoroutine(CreditsShowSequence());
        }
    }

    IEnumerator CreditsHideSequence()
    {
        yield return new WaitForSecondsRealtime(.01f);
        clickSound.Play();
        canvasAnimator.SetBool("Credits", false);
        yield return new WaitForSecondsRealtime(.5f);
    }
    public void CreditsHide()
    {
        // Like hideLoadGamePage, closing credits is also gated on startMenuOpen.
        if (startMenuOpen)
        {
            StartCoroutine(CreditsHideSequence());
        }
    }

    public void ExitButton()
    {
        // Application.Quit has no effect when running inside the Unity editor.
        Application.Quit();
    }

    //Mouse Cursor Functions
    public void UnlockMouse()
    {
        // Frees the cursor so menu buttons can be clicked. StartGameMenuShow calls this before
        // pausing.
        Cursor.lockState = CursorLockMode.None;
    }

    public void LockMouse()
    {
        Cursor.lockState = CursorLockMode.Locked;
    }
}
