/*
 * Exercises the save system end to end. It covers writing the JSON continue slot and the numbered
 * slots with screenshots, reading slots from disk at start, and loading saved state into the
 * current scene or into a newly loaded level. It also covers the two menus that save and load by
 * slot label. LoadRoom builds a saved crate and an elevator object carrying SaveValues, each with
 * a fixed guid. SetValues writes known values, Disturb changes every one of them, and
 * AssertRestored checks the originals are back. Most tests run LoadRoom, SetValues, save, Disturb,
 * load and AssertRestored in that order, so a passing check proves the values came from the save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Museum;
using SavingSystem;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SaveTests : GameTest
    {
        SaveObject crate;
        SaveValues values;
        /// <summary>
        /// The slot name is followed directly by bytesave with no separator, giving for example
        /// Slot 1bytesave under the Saves folder.
        /// </summary>
        string SavePath(string slot) => Path.Combine(Application.persistentDataPath, "Saves", slot + "bytesave");

        /// <summary>Boot managers (no game started), a camera, a saved crate and an object with saved values.</summary>
        void LoadRoom(Action more = null)
        {
            Load(() =>
            {
                // The extra setup runs before the boot objects and the room are created, so
                // anything it adds exists ahead of them.
                more?.Invoke();
                Scenes.BootObjects().enabled = false;
                Scenes.Add<Camera>("Camera");
                // The position (1, 0, 2), the name and the Crate tag set here are what
                // AssertRestored expects back after a load.
                crate = Scenes.Box("Crate", new Vector3(1, 0, 2), Vector3.one).With<SaveObject>();
                crate.tag = "Crate";
                crate.guid = "crate";
                crate.With<Rigidbody>();
                values = Scenes.Add<SaveValues>("Elevator");
                values.guid = "elevator";
                values.With<ElevatorUpAndDown>().enabled = false;
                values.With<NFTMasterAchievement>();
            });
        }

        /// <summary>
        /// Moves, renames and resets each value that LoadRoom and SetValues fixed. Each
        /// AssertRestored check therefore fails unless a load puts the value back.
        /// </summary>
        void Disturb()
        {
            crate.transform.position = new Vector3(9, 9, 9);
            crate.name = "Moved";
            values.GetComponent<ElevatorUpAndDown>().elevLevelRequest = 0;
            values.GetComponent<NFTMasterAchievement>().nftItemViewed = false;
        }

        void AssertRestored()
        {
            Assert.Equal(new Vector3(1, 0, 2), crate.transform.position);
            Assert.Equal(("Crate", "Crate"), (crate.name, crate.tag));
            Assert.Equal(2, values.GetComponent<ElevatorUpAndDown>().elevLevelRequest);
            Assert.True(values.GetComponent<NFTMasterAchievement>().nftItemViewed);
        }

        void SetValues()
        {
            values.GetComponent<ElevatorUpAndDown>().elevLevelRequest = 2;
            values.GetComponent<NFTMasterAchievement>().nftItemViewed = true;
        }

        [Fact]
        public void Slots_are_written_with_their_screenshot_and_load_back_into_the_scene()
        {
            LoadRoom();
            SetValues();
            // The crate is saved without its box collider. The later load must also remove the
            // collider that is added after the save.
            UnityEngine.Object.DestroyImmediate(crate.GetComponent<BoxCollider>());

            // The continue slot is written at once as plain JSON naming the level Playground. A
            // numbered slot has no file until the next frame.
            SaveManager.Instance.Save("continue");
            Assert.Equal("Playground", JsonUtility.FromJson<SaveData>(File.ReadAllText(SavePath("continue"))).Level);
            SaveManager.Instance.Save("Slot 1");
            Assert.False(File.Exists(SavePath("Slot 1")));
            Host.Frame();

            // A slot file starts with two bytes giving the header length as an unsigned 16-bit
            // number. The UTF-16 header JSON follows, and its jsonByteSize gives the length of the
            // UTF-16 save JSON after it. The image bytes then run to the end of the file. For a
            // 40-byte header and 500 bytes of JSON, the JSON starts at byte 42 and the image at
            // byte 542.
            var bytes = File.ReadAllBytes(SavePath("Slot 1"));
            int headerLength = BitConverter.ToUInt16(bytes, 0);
            int jsonLength = JsonUtility.FromJson<FileDataWithImage.Header>(Encoding.Unicode.GetString(bytes, 2, headerLength)).jsonByteSize;
            var saved = JsonUtility.FromJson<SaveData>(Encoding.Unicode.GetString(bytes, 2 + headerLength, jsonLength));
            Assert.Equal("Crate", saved.SaveObjectsData.Single().ObjectName);
            var shot = new Texture2D(1, 1);
            Assert.True(shot.LoadImage(bytes.Skip(2 + headerLength + jsonLength).ToArray()));
            // The screenshot is 720×405, a 16:9 frame.
            Assert.Equal((720, 405), (shot.width, shot.height));

            // After 1.3 s the slot list has picked up the new file. It holds the screenshot, a
            // timestamp formatted from the file's last write time, and the level the file names.
            Host.Run(1.3f);
            Assert.Equal(720, SaveManager.Instance.savedDataSlots[1].ScreenShot.width);
            Assert.Equal(File.GetLastWriteTime(SavePath("Slot 1")).ToString("M/d/yyyy hh:mm:ss tt"), SaveManager.Instance.savedDataSlots[1].TimeStamp);
            Assert.Equal("Playground", SaveManager.GetLevelToLoad("Slot 1"));

            Disturb();
            crate.With<BoxCollider>();
            // This achievement step is taken after the save, so the load must undo it.
            AchievementManager.IncrementStep(AchievementManager.Index.HOPSCOTCH);
            SaveManager.Instance.LoadDataIntoGame("Slot 1");
            Host.Frame();

            AssertRestored();
            Assert.Null(crate.GetComponent<Collider>());
            Assert.False(AchievementManager.Complete(AchievementManager.Index.HOPSCOTCH));
            NoScriptErrors();
        }

        /// <summary>
        /// A component whose [SaveVariable] string is never assigned. It gives the elevator's saved
        /// data a null string field.
        /// </summary>
        class Notice : MonoBehaviour { [SaveVariable] string text; }

        [Fact]
        public void A_slot_loads_what_was_saved_into_it_not_what_was_played_since()
        {
            LoadRoom();
            values.With<Notice>();
            SetValues();
            SaveManager.Instance.Save("continue");
            Disturb();
            // Saving Slot 1 from the disturbed state must not touch the continue slot. The second
            // round checks the same after Slot 1 is overwritten.
            SaveManager.Instance.Save("Slot 1");
            SaveManager.Instance.LoadDataIntoGame("continue");
            AssertRestored();

            Disturb();
            SaveManager.Instance.Save("Slot 1");
            SaveManager.Instance.LoadDataIntoGame("continue");
            AssertRestored();
        }

        [Fact]
        public void A_level_loaded_from_a_slot_gets_the_save_once_whether_its_gallery_is_there_or_comes_late()
        {
            LoadRoom();
            SetValues();
            SaveManager.Instance.Save("continue");
            Disturb();
            bool started = false, finished = false;
            // The flags record that a level loaded from a slot starts its gallery download, and
            // later that the download finishes.
            GameManager.Instance.nftDownloadStarted += () => started = true;
            GameManager.Instance.nftDownloadFinished += () => finished = true;
            Host.AddScene("Hall", () => Scenes.Add<Transform>("Hall"));
            // Hall has no gallery. After 2.5 s the download-started event must have fired and the
            // continue state must be in the scene.
            GameManager.LoadLevel("Hall", "continue");
            Host.Run(2.5f);
            Assert.True(started);
            AssertRestored();
            NoScriptErrors();

            // The gallery is created only after the load request has been consumed
            // (RequestedLevelToLoad is empty) and another 1.98 s have passed. The save must still
            // be applied once this late gallery becomes the stream manager.
            ServeMedia();
            WriteGalleryData();
            Disturb();
            Host.AddScene("Gallery", () => Scenes.Add<Transform>("Entrance"));
            GameManager.LoadLevel("Gallery", "continue");
            Assert.True(Host.RunUntil(() => GameManager.Instance.RequestedLevelToLoad == "", 1));
            Host.Run(1.98f);
            var gallery = Scenes.Gallery(Scenes.GalleryFrames);
            // With one download at a time, loading is still in progress when the restored state is
            // checked.
            gallery.MaxNumOfNftDownloadAtOnce = 1;
            Assert.True(Host.RunUntil(() => GameManager.nftStreamManagerInstance == gallery, 1));
            Assert.True(gallery.LoadingInProgress);
            AssertRestored();
            Assert.True(Host.RunUntil(() => finished, 10));
            // Loading through a level must not leave behind a slot entry with an empty name.
            Assert.DoesNotContain(SaveManager.Instance.savedDataSlots, slot => slot.SlotName == "");
            NoScriptErrors();
        }

        [Fact]
        public void Slots_on_disk_are_loaded_at_start()
        {
            LoadRoom();
            SetValues();
            // Slot 2 is given 1.3 s to be written. After Host.Reset, a fresh LoadRoom must read it
            // back from disk within 0.2 s, while the unused Slot 3 has no SaveData.
            SaveManager.Instance.Save("Slot 2");
            Host.Run(1.3f);
            Host.Reset();

            LoadRoom();
            Host.Run(0.2f);

            var slot = SaveManager.Instance.savedDataSlots[2];
            Assert.Equal(("Slot 2", 720, "Playground"), (slot.SlotName, slot.ScreenShot.width, slot.SaveData.Level));
            Assert.NotEmpty(slot.TimeStamp);
            Assert.Null(SaveManager.Instance.savedDataSlots[3].SaveData);
            Disturb();
            SaveManager.Instance.LoadDataIntoGame("Slot 2");
            AssertRestored();
        }

        [Fact]
        public void A_save_keeps_the_slots_entries_for_objects_no_longer_in_the_scene()
        {
            LoadRoom();
            SaveManager.Instance.Save("continue");
            SaveObject gone = null;
            // Extra is loaded additively, so the gone object joins the crate in the second
            // continue save.
            Host.AddScene("Extra", () => (gone = Scenes.Add<SaveObject>("Gone")).guid = "gone");
            SceneManagement.Load("Extra");
            SaveManager.Instance.Save("continue");
            // After gone is destroyed, the third save must keep gone's earlier entry, in the order
            // crate then gone. It must still update the crate's position to (5, 0, 5).
            UnityEngine.Object.DestroyImmediate(gone.gameObject);
            crate.transform.position = new Vector3(5, 0, 5);

            SaveManager.Instance.Save("continue");

            var saved = JsonUtility.FromJson<SaveData>(File.ReadAllText(SavePath("continue")));
            Assert.Equal(new[] { "crate", "gone" }, saved.SaveObjectsData.Select(o => o.guid));
            Assert.Equal(new Vector3(5, 0, 5), saved.SaveObjectsData[0].ObjectPosition);
        }

        [Fact]
        public void Unknown_or_missing_slots_and_narrow_screens_save_and_load_nothing()
        {
            LoadRoom();
            Disturb();
            // An unknown slot name loads nothing and reports an empty level, so the crate stays at
            // the disturbed position (9, 9, 9).
            SaveManager.Instance.LoadDataIntoGame("Nowhere");
            Assert.Equal("", SaveManager.GetLevelToLoad("Nowhere"));
            Assert.Equal(new Vector3(9, 9, 9), crate.transform.position);

            // At 640×480 a slot save writes no file and no screenshot, even after the 1.3 s a
            // normal save needs.
            Screen.SetResolution(640, 480, false);
            SaveManager.Instance.Save("Slot 3");
            Host.Run(1.3f);
            Assert.False(File.Exists(SavePath("Slot 3")));
            Assert.Null(SaveManager.Instance.savedDataSlots[3].ScreenShot);
            NoScriptErrors();
        }

        [Fact]
        public void The_main_menu_saves_and_loads_slots_by_their_labels_and_shows_their_screenshots()
        {
            MainMenuController menu = null;
            LoadRoom();
            Host.AddScene("Menu", () => menu = Scenes.PauseAndMenu(Scenes.Player()).mainMenu);
            SceneManagement.Load("Menu");
            SetValues();
            // Label(i) is the TMP_Text named Label plus i under the i-th save button. The menu's
            // save and load methods take this label to pick a slot.
            TMP_Text Label(int i) => menu.SaveButtonsList1[i].transform.Find("Label" + i).GetComponent<TMP_Text>();

            menu.Save(Label(3));
            // SaveTimeStamp must write a month/day/year time with a 12-hour clock and AM or PM
            // into the button's first text.
            menu.SaveTimeStamp(menu.SaveButtonsList1[3].GetComponentInChildren<TMP_Text>());
            Assert.Matches(@"^\d+/\d+/\d{4} \d\d:\d\d:\d\d [AP]M$", menu.SaveButtonsList1[3].GetComponentInChildren<TMP_Text>().text);
            menu.Save(Label(0));
            Host.Run(1.3f);
            menu.ShowMainMenu();
            Host.Run(0.1f);

            var shot = SaveManager.Instance.savedDataSlots[3].ScreenShot;
            Assert.Same(shot, menu.SaveButtonsList1[3].GetComponent<RawImage>().texture);
            // After ShowMainMenu, slot 3's button shows that slot's screenshot. The slot 0 button
            // gets no texture even though slot 0 was saved.
            Assert.Null(menu.SaveButtonsList1[0].GetComponent<RawImage>().texture);
            Assert.Equal(SaveManager.Instance.savedDataSlots[3].TimeStamp, menu.LoadButtonsList2[3].transform.Find("TimeStamp3").GetComponent<TMP_Text>().text);

            Disturb();
            // Label(2) names a slot that was never saved, so loading it must leave the disturbed
            // crate where it is.
            menu.Load(Label(2));
            Assert.Equal(new Vector3(9, 9, 9), crate.transform.position);
            menu.Load(Label(3));
            AssertRestored();
            Host.Run(0.1f);
            Assert.True(menu.canvasAnimator.GetBool("LoadedGame"));

            Disturb();
            // LoadStart with slot 0's label must restore what Save(Label(0)) stored earlier.
            menu.LoadStart(Label(0));
            AssertRestored();
            NoScriptErrors();
        }

        [Fact]
        public void The_slot_menu_opens_itself_and_answers_its_keys()
        {
            MenuController menu = null;
            LoadRoom(() =>
            {
                // The slot menu gets a root object, a mode label, and six image, label and
                // timestamp entries under the root. It is built in LoadRoom's extra setup, so it
                // exists before the room.
                menu = Scenes.Add<MenuController>("SlotMenu");
                menu.RootObject = Scenes.Add<Transform>("Root", menu).gameObject;
                menu.LoadSaveButton = new ImageLabelPair { Label = Scenes.Add<TextMeshProUGUI>("Mode", menu) };
                for (int i = 0; i < 6; i++)
                {
                    menu.ImageLabelPairs.Add(new ImageLabelPair { Image = Scenes.Add<Image>("Image" + i, menu.RootObject.transform), Label = Scenes.Add<TextMeshProUGUI>("Label" + i, menu.RootObject.transform) });
                    menu.TimeStamps.Add(Scenes.Add<TextMeshProUGUI>("TimeStamp" + i, menu.RootObject.transform));
                }
            });
            // Holds a key down for exactly one frame.
            void Tap(KeyCode key) { Host.Press(key); Host.Frame(); Host.Release(key); }
            // Within 0.7 s the menu must have opened itself and labelled its entries with
            // SaveManager's slot names, in order.
            Host.Run(0.7f);
            Assert.True(menu.RootObject.activeSelf);
            Assert.Equal(SaveManager.Instance.SaveSlots, menu.ImageLabelPairs.Select(p => p.Label.text));

            SetValues();
            // S saves and L loads back, with no number key involved.
            Tap(KeyCode.S);
            Disturb();
            Tap(KeyCode.L);
            AssertRestored();

            // T switches the mode to Save. Alpha2 then saves into slot 2 and writes its timestamp,
            // and after 1.5 s the slot's screenshot is shown as entry 2's sprite.
            Tap(KeyCode.T);
            Assert.Equal("Save", menu.LoadSaveButton.Label.text);
            Tap(KeyCode.Alpha2);
            Assert.NotEmpty(menu.TimeStamps[2].text);
            Host.Run(1.5f);
            Assert.Same(SaveManager.Instance.savedDataSlots[2].ScreenShot, menu.ImageLabelPairs[2].Image.sprite.texture);

            // T switches back to loading, and Alpha2 restores slot 2 in place. While another level
            // is active, Alpha2 instead requests Playground to be loaded from Slot 2.
            Tap(KeyCode.T);
            Disturb();
            Tap(KeyCode.Alpha2);
            AssertRestored();
            GameManager.Instance.ActiveLevel = "Elsewhere";
            Tap(KeyCode.Alpha2);
            Assert.Equal(("Playground", "Slot 2"), (GameManager.Instance.RequestedLevelToLoad, GameManager.Instance.RequestedSaveSlotToLoadFrom));

            // M toggles the root off and on again. N hides it and flags a new game.
            Tap(KeyCode.M);
            Assert.False(menu.RootObject.activeSelf);
            Tap(KeyCode.M);
            Assert.True(menu.RootObject.activeSelf);
            Tap(KeyCode.N);
            Assert.False(menu.RootObject.activeSelf);
            Assert.True(GameManager.Instance.newGame);
        }
    }

    static class SceneManagement
    {
        /// <summary>Loads a registered scene next to the loaded ones and runs the frame that loads it.</summary>
        public static void Load(string name)
        {
            UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(name, UnityEngine.SceneManagement.LoadSceneMode.Additive);
            Host.Frame();
        }
    }
}
