using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Museum;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Every test starts from a fresh engine (Host.Reset) with its own persistentDataPath, and can
    /// serve files it writes from the media host on a free loopback port.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string Root = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        protected string MediaFolder => Path.Combine(Root, "media");
        protected string MediaUrl { get; private set; }
        WebApplication media;

        protected GameTest()
        {
            Host.Reset();
            Directory.CreateDirectory(MediaFolder);
            Application.persistentDataPath = Path.Combine(Root, "persistent");
            Application.streamingAssetsPath = Path.Combine(Root, "StreamingAssets");
            Directory.CreateDirectory(Application.streamingAssetsPath);
            PauseManager.paused = false;
        }

        /// <summary>Starts the media host over MediaFolder, with the placeholder media copied in.</summary>
        protected string ServeMedia()
        {
            foreach (var file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "media")))
                File.Copy(file, Path.Combine(MediaFolder, Path.GetFileName(file)), true);
            media = MediaHost.Start(MediaFolder);
            MediaUrl = media.Address();
            Scenes.MediaUrl = MediaUrl;
            return MediaUrl;
        }

        /// <summary>Writes the shipped gallery data with its urls pointed at this test's media host.</summary>
        protected void WriteGalleryData(string level = Scenes.Playground)
        {
            var name = "NFTEntriesFile" + level + ".json";
            var json = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "StreamingAssets", name));
            File.WriteAllText(Path.Combine(Application.streamingAssetsPath, name), json.Replace("http://127.0.0.1:8765/", MediaUrl));
        }

        /// <summary>
        /// Starts the game as the example does (the boot scene, the shipped gallery served by this
        /// test's media host) and runs until the start menu is open and the loading scene gone.
        /// </summary>
        protected MainMenuController Boot()
        {
            ServeMedia();
            WriteGalleryData();
            Scenes.Register(MediaUrl);
            Host.LoadScene(Scenes.Boot);
            Assert.True(Host.RunUntil(() => Find<MainMenuController>() is MainMenuController m && m.startMenuOpen
                                            && !SceneManager.GetSceneByName(Scenes.Loader).IsValid(), 30));
            return Find<MainMenuController>();
        }

        /// <summary>Boots, then presses the start button (the menu closes, the game resumes) and waits out the spawn.</summary>
        protected MainMenuController Play()
        {
            var menu = Boot();
            menu.StartGameMenuHide();
            menu.pauseManager.ResumeGame();
            Host.Run(3.5f);
            return menu;
        }

        /// <summary>Registers one scene built by the test and loads it.</summary>
        protected static void Load(Action build, string name = "Test")
        {
            Host.AddScene(name, build);
            Host.LoadScene(name);
        }

        /// <summary>A left click: the button goes down for one frame.</summary>
        protected static void Click()
        {
            Host.Press(KeyCode.Mouse0);
            Host.Frame();
            Host.Release(KeyCode.Mouse0);
        }

        protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

        protected static void NoScriptErrors() => Assert.Empty(Host.Exceptions);

        public virtual void Dispose()
        {
            Host.Reset();
            media?.StopAsync().GetAwaiter().GetResult();
            try { Directory.Delete(Root, true); } catch (IOException) { }
        }
    }
}
