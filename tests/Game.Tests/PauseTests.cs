/*
 * Checks that pressing Escape during play pauses the game and opens the main menu. LoadMenu builds
 * the player with its pause manager and menu while the boot objects stay disabled, and hands back
 * the pause manager for the asserts.
 */
using Museum;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PauseTests : GameTest
    {
        PauseManager LoadMenu()
        {
            PauseManager pause = null;
            Load(() =>
            {
                Scenes.BootObjects().enabled = false;
                pause = Scenes.PauseAndMenu(Scenes.Player());
            });
            return pause;
        }

        [Fact]
        public void Escape_while_playing_pauses_and_opens_the_main_menu()
        {
            var pause = LoadMenu();
            // ResumeGame and one frame make sure Escape is pressed while playing, whatever state
            // LoadMenu left behind.
            pause.ResumeGame();
            Host.Frame();

            Host.Press(KeyCode.Escape);
            Host.Run(0.2f);

            Assert.True(PauseManager.paused);
            Assert.Equal(0f, Time.timeScale);
            Assert.False(pause.cameraMotion.enabled);
            Assert.True(pause.mainMenu.mainMenu);
            Assert.True(pause.mainMenu.MainMenuCanvas.enabled);
            Assert.True(pause.mainMenu.canvasAnimator.GetBool("canvasEnabled"));
            Assert.False(pause.mainMenu.nftRaycastObject.enabled);
            Assert.Equal(CursorLockMode.None, Cursor.lockState);
            NoScriptErrors();
        }
    }
}
