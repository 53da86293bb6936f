/*
 * Drives the game's achievement logic end to end inside the test host, advancing steps either
 * directly through AchievementManager or by moving the player and objects into boxes and stepping
 * frames. LoadManagers builds only the boot managers, while LoadRoom also wires an
 * AchievementsController through reflection, one box per collectible or goal spaced along x, the
 * camera manager and the menu page. Visit walks the player into a zone and back out over two
 * frames, so the zone sees both an arrival and a departure. The tests check step counts, the order
 * of completion events, pop-up timing, the final celebration and that progress survives in the
 * save file on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Museum;
using SavingSystem;
using TMPro;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using Xunit;

namespace Game.Tests
{
    public class AchievementTests : GameTest
    {
        /// <summary>
        /// Every entry of Scenes.AchievementSteps after the first, in that order; the first test
        /// expects the trigger events in exactly this order, followed by ALLACHIEVEMENTS.
        /// </summary>
        static readonly AchievementManager.Index[] Six = Scenes.AchievementSteps.Skip(1).Select(a => a.index).ToArray();

        /// <summary>The boot managers without starting a game.</summary>
        static void LoadManagers() => Load(() => Scenes.BootObjects().enabled = false);

        [Fact]
        public void All_achievements_completes_once_the_six_others_do_and_loads_back_from_the_saved_slot()
        {
            LoadManagers();
            var triggered = new List<AchievementManager.Index>();
            // The handler is removed in finally so that a failed assert cannot leave it subscribed
            // to the static event for later tests.
            AchievementManager.AchievementTriggered += triggered.Add;
            try
            {
                // Each achievement is stepped until Complete reports true, so the loop works
                // whatever number of steps each one needs.
                foreach (var index in Six)
                    while (!AchievementManager.Complete(index)) AchievementManager.IncrementStep(index);
            }
            finally { AchievementManager.AchievementTriggered -= triggered.Add; }

            Assert.True(AchievementManager.Complete(AchievementManager.Index.ALLACHIEVEMENTS));
            // The event fires once per completion, in completion order, and ALLACHIEVEMENTS
            // completes by itself right after the last of the others.
            Assert.Equal(Six.Append(AchievementManager.Index.ALLACHIEVEMENTS), triggered);

            // With the in-memory achievements and the save slots wiped, the data that "continue"
            // loads can only come from the save file written to disk.
            AchievementManager.Instance.achievements.All = new List<Achievement>();
            SaveManager.Instance.savedDataSlots.Clear();
            SaveManager.Instance.LoadDataIntoGame("continue");

            Assert.True(AchievementManager.Complete(AchievementManager.Index.ALLACHIEVEMENTS));
            // A restored step count of 3 shows that step counts are saved, not only completion
            // flags.
            Assert.Equal(3, AchievementManager.CurrentStep(AchievementManager.Index.NFTMASTER));
            NoScriptErrors();
        }

        AchievementsController popups;
        CharacterController player;
        AchievementAccomplished display;

        /// <summary>The managers, the player, the achievement pop-ups and menu display, the collectibles.</summary>
        void LoadRoom()
        {
            Load(() =>
            {
                // The boot object and the player's own script are switched off, so nothing starts
                // a game or moves the player; the tests place the player by hand.
                Scenes.BootObjects().enabled = false;
                var hero = Scenes.Player();
                hero.enabled = false;
                player = hero.GetComponent<CharacterController>();
                popups = Scenes.Add<AchievementsController>("Achievements");
                // Every public field of type GameObject, AudioSource, Animator or TMP_Text gets
                // its own child object, so the controller has each reference set; GameObject
                // fields get a text object, which is how achievementTitle can later be read
                // through its TMP_Text.
                foreach (var f in typeof(AchievementsController).GetFields())
                {
                    if (f.FieldType == typeof(GameObject)) f.SetValue(popups, Scenes.Add<TextMeshProUGUI>(f.Name, popups).gameObject);
                    else if (f.FieldType == typeof(AudioSource)) f.SetValue(popups, Scenes.Sound(f.Name, popups, 30));
                    else if (f.FieldType == typeof(Animator)) f.SetValue(popups, Scenes.Add<Animator>(f.Name, popups));
                    else if (f.FieldType == typeof(TMP_Text)) f.SetValue(popups, Scenes.Add<TextMeshProUGUI>(f.Name, popups));
                }
                // The celebration is expected to remove this collider, as the second test's final
                // checks show.
                popups.theaterSensor.AddComponent<BoxCollider>();
                // The zones sit 10 units apart along x (table 10, dungeon 20, tantrum 30, theater
                // 40) and are 2 units wide, so a player at the origin with radius 0.5 touches none
                // of them and Visit(x) enters exactly one.
                Scenes.Box("Table", new Vector3(10, 1, 0), Vector3.one * 2, true).With<TableCollectible>().collectSound = Scenes.Sound("TableSound");
                Scenes.GetComponentOf<TableCollectible>().fxAnimator = Scenes.Add<Animator>("TableFX");
                Scenes.Box("Dungeon", new Vector3(20, 1, 0), Vector3.one * 2, true).With<DungeonGoal>().collectSound = Scenes.Sound("DungeonSound");
                var tantrum = Scenes.Box("TantrumZone", new Vector3(30, 1, 0), Vector3.one * 2, true).With<TantrumCollectible>();
                (tantrum.collectSound, tantrum.chairFX) = (Scenes.Sound("TantrumSound"), Scenes.Add<Animator>("ChairFX"));
                // The chair starts far above the tantrum zone's box, which spans y 0 to 2, so it
                // overlaps the zone only once the test moves it to y 1.
                var chair = Scenes.Box("Chair", new Vector3(30, 10, 0), Vector3.one * 0.5f);
                chair.tag = "TantrumAchievement";
                var theater = Scenes.Box("Theater", new Vector3(40, 1, 0), Vector3.one * 2, true).With<TheaterGoal>();
                (theater.collectSound, theater.movieWatcherAction) = (Scenes.Sound("TheaterSound"), popups);
                var cameras = Scenes.Add<CamerasManager>("CamerasManager");
                (cameras.mainCamera, cameras.overlayCamera, cameras.achievements) = (Scenes.Add<Camera>("Main"), Scenes.Add<Camera>("Overlay"), popups);
                display = Scenes.Add<AchievementAccomplished>("Display");
                // There is one menu image and one step label per step-list entry, in the same
                // order, so list position i matches the i-th entry of Scenes.AchievementSteps.
                foreach (var (index, _) in Scenes.AchievementSteps)
                {
                    display.AccomplishedAchievements.Add(new AccomplishAchievementPair { AccomplishedAchievement = index, AccomplishedImage = Scenes.Add<Transform>("Image" + index, display).gameObject });
                    display.AccomplishedSteps.Add(new AccomplishedStepPair { AchievementIndex = index, AccomplishedStep = Scenes.Add<TextMeshProUGUI>("Step" + index, display) });
                }
                Scenes.Add<SkyViewAchieved>("SkyViewer");
                // Three artworks, matching the three NftCountCheck calls in the second test.
                for (int i = 0; i < 3; i++) Scenes.Add<NFTMasterAchievement>("Artwork" + i);
            });
        }

        void Visit(float x)
        {
            // One frame inside the zone and one back at the origin, so the zone sees the player
            // arrive and then leave before the next visit.
            player.transform.position = new Vector3(x, 1, 0);
            Host.Frame();
            player.transform.position = new Vector3(0, 1, 0);
            Host.Frame();
        }

        [Fact]
        public void Collectibles_zones_and_finds_advance_the_achievements_with_pop_ups_and_a_celebration()
        {
            LoadRoom();
            // Entry 1 is given two steps, so one table visit leaves it part-way; the following
            // asserts show that this entry is HOPSCOTCH.
            AchievementManager.Instance.achievements.All[1].Steps = 2;
            Visit(10);
            Host.Run(0.1f);
            Assert.Equal(1, AchievementManager.CurrentStep(AchievementManager.Index.HOPSCOTCH));
            // A second visit leaves the step at 1, so the table counts only once; the manual
            // IncrementStep then completes the achievement.
            Visit(10);
            Assert.Equal(1, AchievementManager.CurrentStep(AchievementManager.Index.HOPSCOTCH));
            AchievementManager.IncrementStep(AchievementManager.Index.HOPSCOTCH);

            Visit(20);
            Host.Run(0.1f);
            Assert.True(popups.achievementPanel.activeSelf);
            Assert.Equal("chamber unlocker", popups.achievementTitle.GetComponent<TMP_Text>().text);
            Assert.True(popups.ChamberUnlockerImage.activeSelf && popups.ChamberUnlockerInMenu.activeSelf && popups.achievementSound.isPlaying);
            // The pop-up is timed: within 7 s the panel and its image are hidden, while the
            // in-menu marker stays on for the achievements page.
            Host.Run(7f);
            Assert.False(popups.achievementPanel.activeSelf || popups.ChamberUnlockerImage.activeSelf);
            Assert.True(popups.ChamberUnlockerInMenu.activeSelf);

            var chair = Scenes.GetComponentOf<BoxCollider>("Chair");
            // The chair spends one frame inside the zone at y 1 and then one far below it at y
            // -10, which gives the zone one arrival and one departure.
            foreach (var y in new[] { 1f, -10f }) { chair.transform.position = new Vector3(30, y, 0); Host.Frame(); }
            UnityEngine.Object.FindObjectOfType<SkyViewAchieved>().SkyViewerFound();
            foreach (var artwork in new[] { 0, 1, 2 }) Scenes.GetComponentOf<NFTMasterAchievement>("Artwork" + artwork).NftCountCheck();
            Host.Run(0.5f);
            Assert.All(new[] { AchievementManager.Index.TANTRUM, AchievementManager.Index.SKYVIEWER, AchievementManager.Index.NFTMASTER },
                i => Assert.True(AchievementManager.Complete(i)));

            // Theater timing: 10 s inside and then leaving resets movieWatcherCount to 0, so the
            // next 19 s fall short on their own, and 1.1 s more passes the threshold, which lies
            // between 19 and 20.1 s of continuous watching. Without the reset, 10 + 19 s would
            // already have exceeded it.
            player.transform.position = new Vector3(40, 1, 0);
            Host.Run(10f);
            player.transform.position = Vector3.zero;
            Host.Frame();
            Assert.Equal(0f, popups.movieWatcherCount);
            player.transform.position = new Vector3(40, 1, 0);
            Host.Run(19f);
            Assert.False(AchievementManager.Complete(AchievementManager.Index.MOVIEWATCHER));
            Host.Run(1.1f);
            // MOVIEWATCHER is the last of the others, so ALLACHIEVEMENTS completes in the same
            // stretch, and the watch count is cleared as well.
            Assert.True(AchievementManager.Complete(AchievementManager.Index.ALLACHIEVEMENTS));
            Assert.Equal(0f, popups.movieWatcherCount);
            // The celebration starts about 3 s after the final completion and is over within the
            // next 9 s, when the particles bool clears.
            Host.Run(3.1f);
            Assert.True(popups.allAchievementsSound.isPlaying);
            Assert.True(popups.celebParticles.GetBool("allAchievements"));
            Assert.Null(popups.theaterSensor.GetComponent<BoxCollider>());
            var cameras = UnityEngine.Object.FindObjectOfType<CamerasManager>();
            Assert.True(cameras.overlayCamera.enabled && cameras.overlayCamera.GetUniversalAdditionalCameraData().renderPostProcessing);
            Assert.False(cameras.mainCamera.GetUniversalAdditionalCameraData().renderPostProcessing);
            Host.Run(9f);
            Assert.False(popups.celebParticles.GetBool("allAchievements"));

            // The save lands under persistentDataPath/Saves as continuebytesave, the slot that
            // LoadDataIntoGame("continue") reads back in the first test.
            var saved = JsonUtility.FromJson<SaveData>(File.ReadAllText(Path.Combine(Application.persistentDataPath, "Saves", "continuebytesave")));
            Assert.All(saved.Achievements.All, a => Assert.True(a.Complete));
            NoScriptErrors();
        }

        [Fact]
        public void The_achievements_page_shows_completed_images_and_steps_and_hides_incomplete_ones_again()
        {
            LoadRoom();
            // Per the asserts below, these two calls leave the entry at list position 5 complete
            // and the one at position 6 on step 1 and still incomplete.
            AchievementManager.IncrementStep(AchievementManager.Index.NFTMASTER);
            AchievementManager.UpdateStep(AchievementManager.Index.SKYVIEWER, 1);
            display.UpdateDisplay();
            GameObject Image(int i) => display.AccomplishedAchievements[i].AccomplishedImage;
            Assert.Equal((true, false), (Image(5).activeSelf, Image(6).activeSelf));
            Assert.Equal("1", display.AccomplishedSteps[6].AccomplishedStep.text);

            // Setting the stored step back to 0 and redrawing hides the image again, so
            // UpdateDisplay re-evaluates every entry rather than only revealing new ones.
            AchievementManager.Instance.achievements.All[5].CurrentStep = 0;
            display.UpdateDisplay();
            Assert.False(Image(5).activeSelf);

            var cameras = UnityEngine.Object.FindObjectOfType<CamerasManager>();
            // With no celebration running, one frame leaves the overlay camera off and
            // post-processing on the main camera, the reverse of the celebration state checked in
            // the second test.
            Host.Frame();
            Assert.False(cameras.overlayCamera.enabled);
            Assert.True(cameras.mainCamera.GetUniversalAdditionalCameraData().renderPostProcessing);
        }
    }
}
