/*
 * Tests scene objects that react to triggers, clicks and fades. These include doors, music,
 * ambience, underwater effects, camera switches, push and chair sounds, the sky viewer, clickable
 * sound objects, a button click and a mixer fade. Zone puts each component on its own trigger box
 * along the x axis. Enter moves the player into a zone and Leave moves it back to Home, and each
 * runs the host for a set time so enter and exit events fire before the asserts. The player
 * controller is disabled and its transform is moved directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Museum;
using NFTStreaming;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Rendering;
using Xunit;

namespace Game.Tests
{
    public class ZoneTests : GameTest
    {
        /// <summary>
        /// Home lies 20 units behind the row of zones at z 0, away from every trigger, so moving
        /// there counts as leaving.
        /// </summary>
        static readonly Vector3 Home = new Vector3(0, 1, -20);
        Transform player;
        /// <summary>
        /// Counts the boxes made in the current test. xUnit builds a new class instance per test,
        /// so the first zone of each test is at x 10, the second at x 20, and so on.
        /// </summary>
        int zones;

        void LoadZones(Action build) => Load(() =>
        {
            var hero = Scenes.Player();
            hero.enabled = false;
            player = hero.transform;
            player.position = Home;
            build();
        });

        /// <summary>A trigger zone of its own along the x axis.</summary>
        T Zone<T>() where T : Component
        {
            zones++;
            // The boxes are 2 units wide and 10 apart, so no two zones overlap.
            return Scenes.Box(typeof(T).Name, new Vector3(zones * 10, 1, 0), Vector3.one * 2, true).With<T>();
        }

        /// <summary>
        /// Enter and Leave default to 0.05 s. Tests pass longer times where an effect fades in or
        /// is delayed.
        /// </summary>
        void Enter(Component zone, float seconds = 0.05f)
        {
            player.position = zone.transform.position;
            Host.Run(seconds);
        }

        void Leave(float seconds = 0.05f)
        {
            player.position = Home;
            Host.Run(seconds);
        }

        [Fact]
        public void Zones_react_to_the_player_entering_and_leaving()
        {
            Doors doors = null;
            PlayMusicOnTrigger music = null;
            PlaySoundOnTrigger sound = null;
            PlaySoundOnTriggerUnderwater underwaterSound = null;
            PlaySlamSoundOnTrigger slam = null;
            PlayChairClatterSoundOnTrigger clatter = null;
            Underwater water = null;
            Cameras cameras = null;
            PondCameraSwitch pond = null;
            RestroomCameraSwitch restroom = null;
            PlayAnimationOnTrigger animation = null;
            LoadZones(() =>
            {
                // The Doors flag is later read from the parent's animator, so the zone is parented
                // under a DoorFrame animator.
                var doorFrame = Scenes.Add<Animator>("DoorFrame");
                doors = Zone<Doors>();
                doors.transform.SetParent(doorFrame.transform);
                (doors.doorOpening, doors.doorClosing) = (Scenes.Sound("Opening"), Scenes.Sound("Closing"));
                var manager = Scenes.Add<MusicManager>("MusicManager");
                music = Zone<PlayMusicOnTrigger>();
                // The zone's music source starts silent with a maximum volume of 1 and is
                // registered with the manager.
                music.musicController = Scenes.Add<MusicController>("ZoneMusic", manager);
                (music.musicController.source, music.musicController.maxVolume) = (Scenes.Sound("ZoneSource", null, 60), 1);
                music.musicController.source.volume = 0;
                manager.musicControllers.Add(music.musicController);
                sound = Zone<PlaySoundOnTrigger>();
                sound.audioManager = Scenes.Sound("Ambience", null, 30).With<AudioManager>();
                underwaterSound = Zone<PlaySoundOnTriggerUnderwater>();
                underwaterSound.sound = Scenes.Sound("Bubbles", null, 30);
                slam = Zone<PlaySlamSoundOnTrigger>();
                slam.sound = Scenes.Sound("Slam");
                clatter = Zone<PlayChairClatterSoundOnTrigger>();
                clatter.sound = Scenes.Sound("Clatter");
                water = Zone<Underwater>();
                (water.globalVolumeNormal, water.globalVolumeUnderwater) = (Scenes.Add<Volume>("Normal"), Scenes.Add<Volume>("UnderwaterVolume"));
                (water.godRaysObject, water.lensFlare, water.skinAnimator) = (Scenes.Add<ParticleSystemRenderer>("GodRays"), Scenes.Add<LensFlareComponentSRP>("Flare"), Scenes.Add<Animator>("Skin"));
                (water.enteringWater, water.exitingWater, water.marshSound) = (Scenes.Sound("Splash"), Scenes.Sound("Out"), Scenes.Sound("Marsh", null, 30));
                (water.normalFog, water.underwaterFog) = (new Color32(200, 200, 200, 255), new Color32(0, 60, 80, 255));
                cameras = Zone<Cameras>();
                cameras.cameraAnimator = Scenes.Add<Animator>("CameraAnimator");
                pond = Zone<PondCameraSwitch>();
                pond.underwaterCam = Scenes.Add<Cinemachine.CinemachineVirtualCamera>("PondCam");
                restroom = Zone<RestroomCameraSwitch>();
                restroom.restroomCam = Scenes.Add<Cinemachine.CinemachineVirtualCamera>("RestroomCam");
                animation = Zone<PlayAnimationOnTrigger>();
                animation.nftObject = Scenes.Add<NFTData>("Artwork");
            });
            // The artwork gets an AudioStreamer initialised against its NFTData and holding a song
            // clip, so entering the zone has media to play.
            var media = animation.nftObject.gameObject.AddComponent<AudioStreamer>();
            media.InitDisplay(animation.nftObject);
            media.audioSource.clip = Scenes.Clip("song", 30);
            Host.Run(2.1f);

            Enter(doors);
            Assert.True(doors.transform.parent.GetComponent<Animator>().GetBool("Doors") && doors.doorOpening.isPlaying);
            Leave();
            Assert.False(doors.transform.parent.GetComponent<Animator>().GetBool("Doors"));
            Assert.True(doors.doorClosing.isPlaying);

            // Music needs longer than the default step. After 0.6 s inside, the volume must be at
            // its maximum of 1 to three places, and after 0.6 s outside it must be back at 0.
            Enter(music, 0.6f);
            Assert.Equal(1f, music.musicController.source.volume, 3);
            Leave(0.6f);
            Assert.Equal(0f, music.musicController.source.volume);

            Enter(sound);
            Assert.True(sound.audioManager.GetComponent<AudioSource>().isPlaying);
            Leave();
            Assert.False(sound.audioManager.GetComponent<AudioSource>().isPlaying);

            // The underwater sound source stays disabled until its zone is entered. It must be
            // both disabled and stopped again on leaving.
            Assert.False(underwaterSound.sound.enabled);
            Enter(underwaterSound);
            Assert.True(underwaterSound.sound.enabled && underwaterSound.sound.isPlaying);
            Leave();
            Assert.False(underwaterSound.sound.enabled || underwaterSound.sound.isPlaying);

            Enter(slam, 0.2f);
            Assert.True(slam.sound.isPlaying);
            Leave();
            Enter(clatter);
            // Here the clatter plays unmuted, after the scene has run 2.1 s and several other
            // zones. Compare the muted entry made right after loading in the next test.
            Assert.True(clatter.sound.isPlaying && !clatter.sound.mute);
            Leave();
            Assert.False(clatter.sound.isPlaying);

            // Each direction gets 0.3 s for the water effects to apply. Fog density goes from 0.1
            // under water to 0.002 after leaving. The skin's WetAndDry flag, set on leaving, must
            // clear within 10 s.
            Enter(water, 0.3f);
            Assert.Equal((0f, 1f), (water.globalVolumeNormal.priority, water.globalVolumeUnderwater.priority));
            Assert.Equal(((Color)water.underwaterFog, 0.1f), (RenderSettings.fogColor, RenderSettings.fogDensity));
            Assert.True(water.godRaysObject.enabled && water.enteringWater.isPlaying);
            Assert.False(water.lensFlare.enabled || water.marshSound.enabled);
            Leave(0.3f);
            Assert.Equal((1f, 0f, 0.002f), (water.globalVolumeNormal.priority, water.globalVolumeUnderwater.priority, RenderSettings.fogDensity));
            Assert.True(water.lensFlare.enabled && water.marshSound.isPlaying && water.skinAnimator.GetBool("WetAndDry"));
            Host.Run(10f);
            Assert.False(water.skinAnimator.GetBool("WetAndDry"));

            Enter(cameras);
            Assert.True(cameras.cameraAnimator.GetBool("Camera"));
            Leave();
            Assert.False(cameras.cameraAnimator.GetBool("Camera"));
            Enter(pond);
            // Entering sets the camera's priority to a positive value and leaving sets the
            // negative of it: 2 and -2 for the pond, 3 and -3 for the restroom.
            Assert.Equal(2, pond.underwaterCam.Priority);
            Leave();
            Assert.Equal(-2, pond.underwaterCam.Priority);
            Enter(restroom);
            Assert.Equal(3, restroom.restroomCam.Priority);
            Leave();
            Assert.Equal(-3, restroom.restroomCam.Priority);

            Enter(animation);
            // The zone must both play the artwork's audio and set toldToPlay, and leaving must
            // clear both.
            Assert.True(media.audioSource.isPlaying && animation.toldToPlay);
            Leave();
            Assert.False(media.audioSource.isPlaying || animation.toldToPlay);
            NoScriptErrors();
        }

        [Fact]
        public void Other_colliders_only_sound_doors_and_the_clatter_is_muted_at_first()
        {
            Doors doors = null;
            Cameras cameras = null;
            PlayChairClatterSoundOnTrigger clatter = null;
            PlayPushSoundOnTrigger push = null;
            Rigidbody chair = null;
            LoadZones(() =>
            {
                doors = Zone<Doors>();
                doors.transform.SetParent(Scenes.Add<Animator>("DoorFrame").transform);
                (doors.doorOpening, doors.doorClosing) = (Scenes.Sound("Opening"), Scenes.Sound("Closing"));
                cameras = Zone<Cameras>();
                cameras.cameraAnimator = Scenes.Add<Animator>("CameraAnimator");
                clatter = Zone<PlayChairClatterSoundOnTrigger>();
                clatter.sound = Scenes.Sound("Clatter");
                push = Zone<PlayPushSoundOnTrigger>();
                push.With<AudioSource>();
                chair = Scenes.Add<Rigidbody>("Chair");
                Scenes.Set(push, "objectRigidBody", chair);
                Scenes.Set(push, "_listOfSounds", new List<AudioClip> { Scenes.Clip("A"), Scenes.Clip("B"), Scenes.Clip("C") });
            });
            // A non-player 0.5-unit box starts at Home and spends one frame in each zone. It must
            // sound the door opening but set neither the Doors nor the Camera flag.
            var box = Scenes.Box("Box", Home, Vector3.one * 0.5f);
            Host.Frame();
            foreach (var zone in new Component[] { doors, cameras })
            {
                box.transform.position = zone.transform.position;
                Host.Frame();
            }
            Assert.True(doors.doorOpening.isPlaying);
            Assert.False(doors.transform.parent.GetComponent<Animator>().GetBool("Doors") || cameras.cameraAnimator.GetBool("Camera"));

            // Entered right after loading, the clatter zone plays muted.
            Enter(clatter);
            Assert.True(clatter.sound.mute);
            Leave();

            // With the chair at rest, the push zone must not count the player as inside.
            Enter(push);
            Assert.False(push.playerIsInBoundaries);
            Leave();
            // Once the chair moves at 1 unit per second along x, entering plays a clip. That clip
            // must stay the same for 30 frames and be replaced by a different one after another
            // 0.6 s. 2.1 s after leaving, the source has stopped.
            chair.velocity = Vector3.right;
            Enter(push);
            var source = push.GetComponent<AudioSource>();
            var first = source.clip;
            var played = new HashSet<AudioClip>();
            for (int i = 0; i < 30; i++) { Host.Frame(); played.Add(source.clip); }
            Assert.True(source.isPlaying);
            Assert.Equal(new[] { first }, played);
            Host.Run(0.6f);
            Assert.True(source.isPlaying);
            Assert.NotSame(first, source.clip);
            Leave(2.1f);
            Assert.False(push.GetComponent<AudioSource>().isPlaying);
        }

        [Fact]
        public void The_sky_viewer_reacts_to_the_telescope_and_the_last_trigger_event_wins()
        {
            SkyViewerTrigger viewer = null;
            BoxCollider telescope = null;
            LoadZones(() =>
            {
                // The eyepiece collider starts disabled. The telescope, tagged SkyViewer, waits 20
                // units above the zones.
                viewer = Zone<SkyViewerTrigger>();
                (viewer.animatorSkyViewer, viewer.sound, viewer.eyepiece) = (Scenes.Add<Animator>("SkyAnimator"), Scenes.Sound("Whirr", null, 30), Scenes.Box("Eyepiece", new Vector3(0, 50, 0), Vector3.one));
                viewer.eyepiece.enabled = false;
                telescope = Scenes.Box("Telescope", new Vector3(0, 20, 0), Vector3.one * 0.5f);
                telescope.tag = "SkyViewer";
            });
            // The player alone must not switch the viewer on; the SkyViewer-tagged telescope must.
            Enter(viewer, 0.2f);
            Assert.False(viewer.animatorSkyViewer.GetBool("SkyViewerOn"));
            Leave();

            telescope.transform.position = viewer.transform.position;
            Host.Run(0.2f);
            Assert.True(viewer.animatorSkyViewer.GetBool("SkyViewerOn") && viewer.sound.isPlaying && viewer.eyepiece.enabled);
            telescope.transform.position = new Vector3(0, 20, 0);
            Host.Run(0.2f);
            Assert.False(viewer.animatorSkyViewer.GetBool("SkyViewerOn") || viewer.sound.isPlaying || viewer.eyepiece.enabled);

            // The telescope moves in and out within one frame. After 0.3 s the viewer must be off,
            // so the exit that came last decides the state.
            telescope.transform.position = viewer.transform.position;
            Host.Frame();
            telescope.transform.position = new Vector3(0, 20, 0);
            Host.Run(0.3f);
            Assert.False(viewer.animatorSkyViewer.GetBool("SkyViewerOn") || viewer.eyepiece.enabled);
        }

        [Fact]
        public void Clicking_sound_objects_plays_them_and_the_sky_viewer_pauses_until_left()
        {
            PlaySoundOnHit bell = null;
            PlayToiletSoundOnHit toilet = null;
            EnterSkyViewerOnHit sky = null;
            PauseManager pause = null;
            Load(() =>
            {
                Scenes.BootObjects().enabled = false;
                var hero = Scenes.Player();
                hero.enabled = false;
                pause = Scenes.PauseAndMenu(hero);
                // Places a 1×1×1 box tagged SoundInteractiveObject at height 1.5 and z 3, in front
                // of a player standing at the same x on z 0.
                BoxCollider Target(string name, float x)
                {
                    var target = Scenes.Box(name, new Vector3(x, 1.5f, 3), Vector3.one);
                    target.tag = "SoundInteractiveObject";
                    return target;
                }
                bell = Target("Bell", 0).With<PlaySoundOnHit>();
                (bell.objectRenderer, bell.clickSound, bell.timer) = (Scenes.Add<MeshRenderer>("BellMesh"), Scenes.Sound("Ding"), 1);
                toilet = Target("Toilet", 10).With<PlayToiletSoundOnHit>();
                (toilet.flushAnimator, toilet.clickSound, toilet.timer) = (Scenes.Add<Animator>("Flush"), Scenes.Sound("FlushSound"), 1);
                sky = Target("SkyViewer", 20).With<EnterSkyViewerOnHit>();
                (sky.clickSound, sky.canvasAnimator, sky.skyViewerCanvas, sky.pauseObject, sky.timer) = (Scenes.Sound("SkyClick"), Scenes.Add<Animator>("SkyCanvasAnimator"), pause.mainMenu.skyViewerCanvas, pause, 0.5f);
                sky.coll = sky.GetComponent<Collider>();
                // The wall at x 30 is untagged and is the target that must turn the crosshair
                // white again.
                Scenes.Box("Wall", new Vector3(30, 1.5f, 3), Vector3.one);
            });
            // Resuming first makes every click happen while the game is playing.
            pause.ResumeGame();
            var hero = pause.mainMenu.hero.transform;
            void ClickAt(float x)
            {
                hero.position = new Vector3(x, 1, 0);
                Click();
            }

            // crosshair is read by field name from the scene's ObjectRaycast. It must be cyan over
            // an interactive object and white over the wall.
            var crosshair = Scenes.Get<UnityEngine.UI.Image>(Find<ObjectRaycast>(), "crosshair");
            ClickAt(0);
            Assert.True(bell.clickSound.isPlaying && bell.objectRenderer.enabled);
            Assert.Equal(Color.cyan, crosshair.color);
            ClickAt(30);
            Assert.Equal(Color.white, crosshair.color);
            // With a bell timer of 1, the renderer is off after 1.1 s, and a second click must not
            // turn it back on.
            Host.Run(1.1f);
            Assert.False(bell.objectRenderer.enabled);
            ClickAt(0);
            Assert.False(bell.objectRenderer.enabled);

            // The Flush flag is checked 0.1 s after the click and must clear within another
            // second, matching the toilet's timer of 1.
            ClickAt(10);
            Host.Run(0.1f);
            Assert.True(toilet.flushAnimator.GetBool("Flush") && toilet.clickSound.isPlaying);
            Host.Run(1f);
            Assert.False(toilet.flushAnimator.GetBool("Flush"));

            // The canvas opens at once. After 0.6 s, past the 0.5 s timer, the canvas sequence has
            // started, the collider is off and the game is paused. SkyViewerInactive must undo all
            // of these within 0.6 s, so the viewer can be clicked again.
            ClickAt(20);
            Assert.True(sky.skyViewerCanvas.enabled);
            Host.Run(0.6f);
            Assert.True(sky.canvasAnimator.GetBool("CanvasSequence"));
            Assert.False(sky.coll.enabled);
            Assert.True(PauseManager.paused);
            sky.SkyViewerInactive();
            Host.Run(0.6f);
            Assert.False(PauseManager.paused || sky.skyViewerCanvas.enabled || sky.canvasAnimator.GetBool("CanvasSequence"));
            Assert.True(sky.coll.enabled);
            ClickAt(20);
            Assert.True(sky.skyViewerCanvas.enabled);
            NoScriptErrors();
        }

        [Fact]
        public void A_button_click_sounds_and_a_mixer_fade_reaches_its_target_in_decibels()
        {
            ButtonFX button = null;
            MonoBehaviour runner = null;
            Load(() =>
            {
                button = Scenes.Add<AudioSource>("ButtonSound").With<ButtonFX>();
                (button._buttonFX, button.clickFX) = (button.GetComponent<AudioSource>(), Scenes.Clip("Click", 0.5f));
                runner = Scenes.Add<AudioManager>("Runner");
            });
            // The button's source starts disabled. With timeScale at 0, ClickSound must still
            // enable it and play within 0.05 s, so the click works while the game is paused.
            Assert.False(button._buttonFX.enabled);
            Time.timeScale = 0;
            button.ClickSound();
            Host.Run(0.05f);
            Assert.True(button._buttonFX.enabled && button._buttonFX.isPlaying);

            // The exposed parameter starts at -20 dB and fades toward a linear target of 1 over 1
            // s. At 0.5 s it must lie between -20 and -0.1. At 1.1 s it must equal 0 dB, which is
            // 20·log10(1).
            var mixer = new AudioMixer();
            mixer.Expose("MusicVolume", -20f);
            runner.StartCoroutine(FadeMixerGroup.StartFade(mixer, "MusicVolume", 1f, 1f));
            Host.Run(0.5f);
            mixer.GetFloat("MusicVolume", out var halfway);
            Assert.InRange(halfway, -20f, -0.1f);
            Host.Run(0.6f);
            mixer.GetFloat("MusicVolume", out var end);
            Assert.Equal(0f, end, 3);
        }
    }
}
