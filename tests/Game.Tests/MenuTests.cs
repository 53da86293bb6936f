/*
 * Drives the pause menu, main menu, start menu, resolution settings and music manager the way
 * buttons and keys would, then checks animator flags, sounds, cameras, time scale and cursor
 * state. LoadMenu builds the boot objects, a player and the pause menu, and stores the
 * PauseManager, so it must run before Menu is read. Page is the shared check for one page. It
 * opens the page, expects its animator flag set and the click sound playing after 0.1 s, then
 * closes it and expects the flag cleared after 0.6 s. The start-menu and music tests build their
 * own objects instead and reuse Page with their own animator and sound.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Museum;
using SavingSystem;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MenuTests : GameTest
    {
        /// <summary>
        /// Set only by LoadMenu; Menu reads mainMenu from it, so Menu fails until a menu is loaded.
        /// </summary>
        PauseManager pause;
        MainMenuController Menu => pause.mainMenu;

        void LoadMenu(Action more = null) => Load(() =>
        {
            // The boot objects are needed in the scene, but disabled so that their own behaviour
            // does not run during the test.
            Scenes.BootObjects().enabled = false;
            pause = Scenes.PauseAndMenu(Scenes.Player());
            more?.Invoke();
        });

        void Page(Action show, Action hide, string flag, Animator animator = null, AudioSource click = null)
        {
            // Defaults to the main menu's animator and click sound when the caller passes neither.
            animator ??= Menu.canvasAnimator;
            click ??= Menu.clickSound;
            // Stopping the click first means isPlaying afterwards proves that show played it.
            click.Stop();
            show();
            Host.Run(0.1f);
            Assert.True(animator.GetBool(flag), flag);
            Assert.True(click.isPlaying, flag);
            hide();
            Host.Run(0.6f);
            Assert.False(animator.GetBool(flag), flag);
        }

        [Fact]
        public void The_main_menu_opens_each_page_in_real_time_while_paused_and_the_start_menu_closes_into_the_spawn()
        {
            LoadMenu();
            Menu.StartGameMenuShow();
            Host.Run(0.3f);
            // Time scale is 0 while the start menu is open, so every page check below runs with
            // game time stopped.
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Menu.MainMenuCanvas.enabled && Menu.canvasAnimator.GetBool("StartMenu") && Menu.music.isPlaying);
            Assert.True(Menu.mainMenu && Menu.startMenuOpen);

            var pages = new (Action show, Action hide, string flag)[]
            {
                (Menu.ShowOptionsMenu, Menu.HideOptionsMenu, "OptionsMenuEnabled"),
                (Menu.ShowStartOptionsMenu, Menu.HideStartOptionsMenu, "OptionsMenuStartEnabled"),
                (Menu.ShowAchievementsMenu, Menu.HideAchievementsMenu, "AchievementsMenuEnabled"),
                (Menu.ShowNewGameYesNoMenu, Menu.HideNewGameYesNoMenu, "NewGamePopUp"),
                (Menu.ShowSaveGameYesNoMenu, Menu.HideSaveGameYesNoMenu, "SaveGamePopUp"),
                (Menu.ShowLoadGameYesNoMenu, Menu.HideLoadGameYesNoMenu, "LoadGamePopUp"),
                (Menu.ShowQuitGameYesNoMenu, Menu.HideQuitGameYesNoMenu, "Quit"),
                (Menu.ShowSavedGame, Menu.HideSavedGame, "SavedGame"),
                (Menu.ShowLoadedGame, Menu.HideLoadedGame, "LoadedGame"),
                (Menu.CreditsShow, Menu.CreditsHide, "Credits"),
                (Menu.ShowSaveGamePage, Menu.HideSaveGamePage, "SaveGameSelect"),
                (Menu.ShowLoadGamePage, Menu.hideLoadGamePage, "LoadGameSelect"),
                (Menu.BackToMain, () => { }, "BackToMain"),
                (Menu.BackToStart, () => { }, "BackToStart"),
            };
            // BackToMain and BackToStart have no hide action, so their flags must clear by
            // themselves within 0.6 s for Page to pass.
            foreach (var (show, hide, flag) in pages) Page(show, hide, flag);

            Menu.StartGameMenuHide();
            pause.ResumeGame();
            Host.Run(0.6f);
            Assert.False(Menu.MainMenuCanvas.enabled || Menu.startCamera.enabled || Menu.heroRenderer.enabled);
            // The start camera's priority drops to -10 so that it no longer takes over the view.
            Assert.Equal(-10, Menu.startCamera.Priority);
            Assert.True(Menu.spawningAnimator.GetBool("HeroSpawn") && Menu.spawningSound.isPlaying);
            Host.Run(1.2f);
            Assert.True(Menu.heroRenderer.enabled);
            // The hero renderer appears first, and the hero component switches on within another
            // half second.
            Assert.True(Host.RunUntil(() => Menu.hero.enabled, 0.5f));
            var height = Menu.hero.transform.position.y;
            Host.Frame();
            // One frame's drop is bounded by 15·dt²; for example, at dt = 0.02 s the hero may fall
            // at most 0.006 units.
            Assert.InRange(height - Menu.hero.transform.position.y, 0, 15 * Time.deltaTime * Time.deltaTime);
            Assert.Equal(1f, Menu.heroStepsSound.volume);
            Host.Run(1.8f);
            // By now the spawn sequence has cleared its own HeroSpawn flag.
            Assert.False(Menu.spawningAnimator.GetBool("HeroSpawn"));
            NoScriptErrors();
        }

        [Fact]
        public void Loading_a_slot_from_the_start_menu_closes_it_and_escape_later_opens_the_main_menu()
        {
            LoadMenu();
            Menu.StartGameMenuShow();
            Host.Run(0.3f);
            // Saving first gives the first load button a slot to load, so LoadStart closes both
            // menus and enables the hero.
            SaveManager.Instance.Save("continue");

            Menu.LoadStart(Menu.LoadButtonsList1[0].transform.Find("Label0").GetComponent<TMP_Text>());
            Host.Run(0.6f);
            Assert.False(Menu.MainMenuCanvas.enabled || Menu.startMenuOpen || Menu.mainMenu);
            Assert.True(Menu.hero.enabled);

            pause.ResumeGame();
            // Once the game is resumed, Escape brings the main menu back with its canvas enabled.
            Host.Press(KeyCode.Escape);
            Host.Run(0.2f);
            Assert.True(Menu.MainMenuCanvas.enabled && Menu.canvasAnimator.GetBool("canvasEnabled"));
            NoScriptErrors();
        }

        [Fact]
        public void Pages_open_only_while_their_menu_is_up_and_a_second_open_does_nothing()
        {
            LoadMenu();
            // No menu is up yet, so both page requests must leave their flags unset.
            Menu.ShowOptionsMenu();
            Menu.ShowLoadGamePage();
            Host.Run(0.6f);
            Assert.False(Menu.canvasAnimator.GetBool("OptionsMenuEnabled") || Menu.canvasAnimator.GetBool("LoadGameSelect"));

            Menu.StartGameMenuShow();
            // While the start menu is open, ShowMainMenu must not enable the main canvas.
            Menu.ShowMainMenu();
            Host.Run(0.6f);
            Assert.False(Menu.canvasAnimator.GetBool("canvasEnabled"));
            Assert.True(Menu.Settings);
        }

        [Fact]
        public void Resolution_dropdowns_list_the_screen_modes_mirror_each_other_and_set_the_screen()
        {
            LoadMenu();
            // The dropdown lists the screen modes, and both dropdowns start on index 2, the last
            // mode.
            Assert.Equal(new[] { "1280x720", "1600x900", "1920x1080" }, Menu.resolutionDropdown.options.Select(o => o.text));
            Assert.Equal((2, 2), (Menu.resolutionDropdown.value, Menu.resolutionDropdownStart.value));

            // startMenuOpen makes the start dropdown the source, and its change is copied to the
            // main dropdown; swapping the flags then reverses the direction.
            Menu.startMenuOpen = true;
            Menu.resolutionDropdownStart.value = 0;
            Host.Frame();
            Assert.Equal(0, Menu.resolutionDropdown.value);
            (Menu.startMenuOpen, Menu.mainMenu) = (false, true);
            Menu.resolutionDropdown.value = 1;
            Host.Frame();
            Assert.Equal(1, Menu.resolutionDropdownStart.value);

            Menu.SetFullScreen(false);
            Menu.SetResolution(0);
            // Index 0 selects 1280x720, and the earlier SetFullScreen(false) leaves windowed mode.
            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
            Menu.ExitButton();
            Assert.True(Host.QuitRequested);
            Menu.NewGameDialogYes();
            // Confirming a new game flags it and requests the "Playground" level.
            Assert.True(GameManager.Instance.newGame);
            Assert.Equal("Playground", GameManager.Instance.RequestedLevelToLoad);
        }

        [Fact]
        public void The_start_menu_shows_itself_opens_its_pages_and_starts_a_new_game()
        {
            StartMenuController start = null;
            LoadMenu(() =>
            {
                start = Scenes.Add<StartMenuController>("StartMenu");
                start.MainMenuCanvas = start.With<Canvas>();
                start.canvasAnimator = start.With<Animator>();
                start.clickSound = Scenes.Sound("Click", start, 0.5f);
                start.music = Scenes.Sound("Music", start, 60);
                start.resolutionDropdownStart = Scenes.Add<TMP_Dropdown>("Resolution", start);
                start.startCamera = Scenes.Add<Cinemachine.CinemachineVirtualCamera>("StartCamera", start);
                start.pauseManager = UnityEngine.Object.FindObjectOfType<PauseManager>();
                start._newGameLevel = "Next";
                // Each load button gets a hidden TimeStamp child; GetComponentInChildren with true
                // also searches inactive children, so the slot time can be read below.
                for (int i = 0; i < 3; i++)
                {
                    var button = Scenes.Add<RawImage>("Load" + i, start);
                    Scenes.Add<TextMeshProUGUI>("TimeStamp" + i, button).gameObject.SetActive(false);
                    start.LoadButtonsList1.Add(button.gameObject);
                }
            });
            // Slot 2's timestamp should appear as the text on button 2.
            SaveManager.Instance.savedDataSlots[2].TimeStamp = "1/2/2026 03:04:05 PM";
            // Registers the scene named by _newGameLevel so that NewGameDialogYes has something to
            // load.
            Host.AddScene("Next", () => Scenes.Add<Camera>("NextCamera"));

            // The start menu is given 5 seconds to show itself, pause the game and fade its music
            // up.
            Host.Run(5f);
            Assert.True(start.Settings && start.startMenuOpen && start.MainMenuCanvas.enabled && PauseManager.paused);
            Assert.True(start.canvasAnimator.GetBool("StartMenu"));
            Assert.True(start.music.volume >= 0.5f);
            Assert.Equal(2, start.resolutionDropdownStart.value);
            Assert.Equal("1/2/2026 03:04:05 PM", start.LoadButtonsList1[2].GetComponentInChildren<TMP_Text>(true).text);

            foreach (var (show, hide, flag) in new (Action, Action, string)[]
            {
                (start.ShowStartOptionsMenu, start.HideStartOptionsMenu, "OptionsMenuStartEnabled"),
                (start.ShowNewGameYesNoMenu, start.HideNewGameYesNoMenu, "NewGamePopUp"),
                (start.ShowLoadGameYesNoMenu, start.HideLoadGameYesNoMenu, "LoadGamePopUp"),
                (start.ShowQuitGameYesNoMenu, start.HideQuitGameYesNoMenu, "Quit"),
                (start.ShowLoadedGame, start.HideLoadedGame, "LoadedGame"),
                (start.CreditsShow, start.CreditsHide, "Credits"),
                (start.ShowLoadGamePage, start.hideLoadGamePage, "LoadGameSelect"),
            })
                Page(show, hide, flag, start.canvasAnimator, start.clickSound);

            start.StartGameMenuHide();
            Host.Run(0.6f);
            Assert.False(start.MainMenuCanvas.enabled || start.startMenuOpen);
            Assert.Equal(-10, start.startCamera.Priority);
            // With the start menu closed, its pages no longer open.
            start.ShowStartOptionsMenu();
            Host.Run(0.1f);
            Assert.False(start.canvasAnimator.GetBool("OptionsMenuStartEnabled"));

            start.NewGameDialogYes();
            Host.Frame();
            // The new-game level is active one frame after confirming.
            Assert.Equal("Next", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void Resume_undoes_the_pause_and_the_cursor_is_locked_while_playing()
        {
            LoadMenu();
            Host.Press(KeyCode.Escape);
            Host.Frame();
            // Escape right after loading does not set mainMenu.
            Assert.False(Menu.mainMenu);

            pause.ResumeGame();
            Host.Frame();
            Assert.False(PauseManager.paused);
            Assert.Equal(1f, Time.timeScale);
            // Resuming re-enables camera motion and the cursor component, and locks the cursor.
            Assert.True(pause.cameraMotion.enabled && pause.cursor.enabled);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        }

        [Fact]
        public void Music_manager_fades_controllers_and_pauses_the_playing_ones_or_all()
        {
            MusicManager music = null;
            Load(() =>
            {
                music = Scenes.Add<MusicManager>("MusicManager");
                for (int i = 0; i < 2; i++)
                {
                    var controller = Scenes.Add<MusicController>("Music" + i, music);
                    (controller.source, controller.index, controller.maxVolume) = (Scenes.Sound("Source" + i, controller, 60), i, 0.8f);
                    controller.source.volume = 0;
                    music.musicControllers.Add(controller);
                }
            });
            AudioSource Source(int i) => music.musicControllers[i].source;

            music.Play(0);
            Host.Run(0.6f);
            // Play fades source 0 to its 0.8 maximum within 0.6 s and records its index as
            // playing.
            Assert.Equal(0.8f, Source(0).volume, 3);
            Assert.Equal(new List<int> { 0 }, music.playingControllerIndexes);

            music.Pause();
            // Pause affects only the controllers listed as playing, so source 1, which was never
            // played through the manager, keeps playing.
            Assert.Equal((false, true), (Source(0).isPlaying, Source(1).isPlaying));
            music.UnPause();
            Assert.True(Source(0).isPlaying);

            music.Stop(0);
            Host.Run(0.6f);
            // Stop fades the source to 0 and removes its index from the playing list.
            Assert.Equal(0f, Source(0).volume);
            Assert.Empty(music.playingControllerIndexes);

            music.PauseAll();
            // PauseAll and UnpauseAll act on every controller, whether or not it is listed as
            // playing.
            Assert.False(Source(0).isPlaying || Source(1).isPlaying);
            music.UnpauseAll();
            Assert.True(Source(0).isPlaying && Source(1).isPlaying);
            NoScriptErrors();
        }
    }
}
