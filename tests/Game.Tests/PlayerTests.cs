/*
 * Drives the third-person player through simulated input and time, then checks movement, animator
 * flags, footstep and landing clips, terrain- and surface-based footstep swapping, rigidbody
 * pushing, tail colliders and chair sounds. LoadPlayer builds each scene inside Load, optionally
 * with a large flat floor, and stores the spawned controller in hero. It runs any extra setup
 * after the player exists, so that setup can refer to hero. LoadTerrain and LoadPush add their
 * setup on top of LoadPlayer. Each test then runs frames or seconds and reads animator parameters,
 * audio clips, positions or velocities.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Museum;
using StarterAssets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class PlayerTests : GameTest
    {
        ThirdPersonController hero;
        /// <summary>
        /// Animator and Audio look the component up on every access, so they always read what is
        /// currently on the hero.
        /// </summary>
        Animator Animator => hero.GetComponent<Animator>();
        AudioSource Audio => hero.GetComponent<AudioSource>();

        void LoadPlayer(Action more = null, bool floor = true) => Load(() =>
        {
            // The floor is centred at y -0.5 with height 1, so its top is at y 0. It spans 100
            // units in x and z, which covers every position these tests reach.
            if (floor) Scenes.Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(100, 1, 100));
            hero = Scenes.Player();
            more?.Invoke();
        });

        /// <summary>
        /// Builds an in-memory footstep collection with two step clips, each made with 0.2f, plus
        /// jump and land clips, all named after the prefix. An assertion can then tell which
        /// collection supplied a clip.
        /// </summary>
        static FootStepCollection Steps(string name)
        {
            var collection = ScriptableObject.CreateInstance<FootStepCollection>();
            collection.name = name;
            collection.footStepSounds.AddRange(new[] { Scenes.Clip(name + "1", 0.2f), Scenes.Clip(name + "2", 0.2f) });
            (collection.jumpSound, collection.landSound) = (Scenes.Clip(name + "Jump"), Scenes.Clip(name + "Land"));
            return collection;
        }

        [Fact]
        public void The_player_falls_walks_with_footsteps_jumps_and_turns_with_the_mouse()
        {
            LoadPlayer();
            // Starting 3 units up, the animator must report FreeFall after 0.2 s. After one more
            // second it must report Grounded, with y at 1 to one decimal place.
            hero.transform.position = new Vector3(0, 3, 0);
            Host.Run(0.2f);
            Assert.True(Animator.GetBool("FreeFall"));
            Host.Run(1f);
            Assert.True(Animator.GetBool("Grounded"));
            Assert.Equal(1f, hero.transform.position.y, 1);

            // Holding W for one second must cover about 2 units in z (1.8 to 2.1), which matches a
            // Speed parameter of 2. The audio source must also be left holding one of
            // FootstepAudioClips.
            Host.Press(KeyCode.W);
            Host.Run(1f);
            Host.Release(KeyCode.W);
            Assert.InRange(hero.transform.position.z, 1.8f, 2.1f);
            Assert.Equal(2f, Animator.GetFloat("Speed"));
            Assert.Contains(Audio.clip, hero.FootstepAudioClips);

            // Space is held for exactly one frame. Jump must be set at once, the player must be
            // above y 1.3 after 0.2 s, and it must be grounded again within the next 1.5 s.
            Host.Frame();
            Host.Press(KeyCode.Space);
            Host.Frame();
            Host.Release(KeyCode.Space);
            Assert.True(Animator.GetBool("Jump"));
            Host.Run(0.2f);
            Assert.True(hero.transform.position.y > 1.3f);
            Host.Run(1.5f);
            Assert.True(Animator.GetBool("Grounded"));

            // With sensitivity 2, a horizontal mouse delta of 10 must turn the yaw by 10 × 2 = 20
            // degrees in a single frame.
            hero.CameraLookSensitivity = 2;
            Host.MouseDelta(new Vector2(10, 0));
            Host.Frame();
            Assert.Equal(20f, hero.transform.eulerAngles.y, 2);
            NoScriptErrors();
        }

        [Fact]
        public void The_player_walks_onto_a_floor_a_hair_higher()
        {
            // The deck's top sits 7.8e-7 above the floor's top and begins 1.5 units ahead (centre
            // z 2.5, depth 2). Walking onto it must still reach the same 1.8 to 2.1 z range as on
            // flat floor, so the tiny step must not stop the player.
            LoadPlayer(() => Scenes.Box("Deck", new Vector3(0, -0.5f + 7.8e-7f, 2.5f), new Vector3(4, 1, 2)));
            Host.Press(KeyCode.W);
            Host.Run(1f);
            Assert.InRange(hero.transform.position.z, 1.8f, 2.1f);
        }

        [Fact]
        public void The_sensitivity_slider_sets_mouse_look_and_is_kept_across_runs()
        {
            Slider slider = null;
            MouseSensitivityControl control = null;
            // Build is reused for both loads, so the second run rebuilds an identical slider and
            // control from scratch. _slider and _player are set by field name through Scenes.Set.
            void Build()
            {
                slider = Scenes.Add<Slider>("Sensitivity");
                slider.maxValue = 10;
                control = slider.With<MouseSensitivityControl>();
                Scenes.Set(control, "_slider", slider);
                Scenes.Set(control, "_player", hero);
            }
            LoadPlayer(Build);
            slider.value = 3;
            Assert.Equal(3f, hero.CameraLookSensitivity);
            control.enabled = false;
            Host.Reset();

            // After Host.Reset the scene is rebuilt, so the value 3 seen in both the slider and
            // the player can only come from a setting that outlived the reset.
            LoadPlayer(Build);
            Assert.Equal(3f, slider.value);
            Assert.Equal(3f, hero.CameraLookSensitivity);
        }

        Terrain terrain;
        FootStepCollection grass, stone;

        /// <summary>
        /// Replaces the flat floor with a 100×100 terrain whose corner is at (-50, -50), so it is
        /// centred on the origin. It has two layers, Grass then Stone, and the hero gets a
        /// FootStepSwapper with one collection per layer in that same order.
        /// </summary>
        void LoadTerrain(float grassWeight, float stoneWeight) => LoadPlayer(() =>
        {
            terrain = Scenes.Add<Terrain>("Terrain");
            terrain.With<TerrainCollider>();
            terrain.transform.position = new Vector3(-50, 0, -50);
            terrain.terrainData = new TerrainData { size = new Vector3(100, 10, 100) };
            terrain.terrainData.terrainLayers = new[] { new TerrainLayer { name = "Grass" }, new TerrainLayer { name = "Stone" } };
            var map = new float[2, 2, 2];
            // map[y, x, 0] holds the grass weight and map[y, x, 1] the stone weight. All four
            // cells of the 2×2 alphamap get the same pair.
            for (int y = 0; y < 2; y++) for (int x = 0; x < 2; x++) (map[y, x, 0], map[y, x, 1]) = (grassWeight, stoneWeight);
            terrain.terrainData.SetAlphamaps(0, 0, map);
            (grass, stone) = (Steps("Grass"), Steps("Stone"));
            hero.With<FootStepSwapper>().terrainFootStepCollections = new[] { grass, stone };
        }, floor: false);

        [Fact]
        public void Footsteps_follow_the_dominant_terrain_layer_or_the_surface_underfoot()
        {
            // Stone at 0.7 outweighs grass at 0.3. Both the step clips and the landing clip must
            // therefore come from the stone collection.
            LoadTerrain(0.3f, 0.7f);
            Host.Press(KeyCode.W);
            Host.Run(1f);
            Assert.Contains(Audio.clip, stone.footStepSounds);
            Assert.Same(stone.landSound, hero.LandingAudioClip);

            // The rug's top is at y 0 (centre -0.05, height 0.1), 10 units ahead. A SurfaceType
            // underfoot must take over from the terrain's dominant layer.
            var rug = Scenes.Box("Rug", new Vector3(0, -0.05f, 10), new Vector3(4, 0.1f, 4)).With<SurfaceType>();
            rug.footStepCollection = Steps("Rug");
            hero.transform.position = new Vector3(0, 1.01f, 10);
            Host.Run(1f);
            Assert.Contains(Audio.clip, rug.footStepCollection.footStepSounds);
            NoScriptErrors();
        }

        [Fact]
        public void Layer_ties_and_zero_weights_take_the_first_layer_and_an_unchanged_layer_swaps_nothing()
        {
            // A 0.5/0.5 tie must resolve to the first layer, Grass. An alphamap with zero in every
            // cell must resolve the same way.
            LoadTerrain(0.5f, 0.5f);
            var checker = new TerrainChecker();
            Assert.Equal("Grass", checker.GetLayerName(Vector3.zero, terrain));
            terrain.terrainData.SetAlphamaps(0, 0, new float[2, 2, 2]);
            Assert.Equal("Grass", checker.GetLayerName(Vector3.zero, terrain));

            // The first CheckLayers swaps in the grass clips. After JumpAudioClip is cleared, a
            // second check must leave it null, so nothing is swapped while the layer is unchanged.
            var swapper = hero.GetComponent<FootStepSwapper>();
            swapper.CheckLayers();
            Assert.Same(grass.jumpSound, hero.JumpAudioClip);
            hero.JumpAudioClip = null;
            swapper.CheckLayers();
            Assert.Null(hero.JumpAudioClip);
        }

        Rigidbody crate;

        /// <summary>
        /// pushLayers defaults to 1 &lt;&lt; 8 = 256, a mask holding only layer 8. The unit crate's
        /// near face is 1.1 units ahead, so half a second of walking forward reaches it.
        /// </summary>
        void LoadPush(int layer, bool kinematic = false, int pushLayers = 1 << 8)
        {
            LoadPlayer(() =>
            {
                var push = hero.With<BasicRigidBodyPush>();
                (push.canPush, push.pushLayers) = (true, pushLayers);
                crate = Scenes.Box("Crate", new Vector3(0, 1, 1.6f), Vector3.one).With<Rigidbody>();
                (crate.gameObject.layer, crate.isKinematic) = (layer, kinematic);
            });
            Host.Press(KeyCode.W);
            Host.Run(0.5f);
        }

        [Fact]
        public void Walking_into_a_body_on_a_push_layer_pushes_it_sideways()
        {
            LoadPush(8);
            // The push must go only along the walk direction: no vertical or sideways velocity,
            // and more than 1 unit per second in z.
            Assert.Equal(0f, crate.velocity.y);
            Assert.True(crate.velocity.z > 1f);
            Assert.Equal(0f, crate.velocity.x);
        }

        /// <summary>
        /// Layer 0 lies outside the 256 mask, and the layer 8 crate is kinematic. Either case must
        /// leave the crate's velocity at zero.
        /// </summary>
        [Theory]
        [InlineData(0, false)]
        [InlineData(8, true)]
        public void Bodies_off_the_push_layers_or_kinematic_are_not_pushed(int layer, bool kinematic)
        {
            LoadPush(layer, kinematic);
            Assert.Equal(Vector3.zero, crate.velocity);
        }

        [Fact]
        public void A_body_below_the_player_is_not_pushed()
        {
            LoadPlayer(() =>
            {
                var push = hero.With<BasicRigidBodyPush>();
                (push.canPush, push.pushLayers) = (true, 1 << 8);
                // With no floor, the 2×2×2 crate is the only ground, its top at y 1. The player
                // drops onto it from 2.5, and standing on a pushable body must not move it.
                crate = Scenes.Box("Crate", new Vector3(0, 0.5f, 0), new Vector3(2, 1, 2)).With<Rigidbody>();
                crate.gameObject.layer = 8;
            }, floor: false);
            hero.transform.position = new Vector3(0, 2.5f, 0);
            Host.Run(0.5f);
            Assert.True(Animator.GetBool("Grounded"));
            Assert.Equal(Vector3.zero, crate.velocity);
        }

        [Fact]
        public void Tail_colliders_switch_off_for_three_seconds_while_jumping_or_falling()
        {
            TailColliders tail = null;
            LoadPlayer(() =>
            {
                tail = Scenes.Add<TailColliders>("Tail");
                tail._player = Scenes.Add<Animator>("TailAnimator");
                Scenes.Add<CapsuleCollider>("TailCapsule", tail);
            });
            var capsule = tail.GetComponentInChildren<CapsuleCollider>();
            // Without FreeFall set, CollidersOff must leave the capsule enabled.
            tail.CollidersOff();
            Assert.True(capsule.enabled);

            tail._player.SetBool("FreeFall", true);
            tail.CollidersOff();
            Assert.False(capsule.enabled);
            // The second call at 2 s must not restart the timer. At 3.1 s after the first call the
            // capsule is back on, which a restarted timer (ending at 5 s) would not allow.
            Host.Run(2f);
            tail.CollidersOff();
            Host.Run(1.1f);
            Assert.True(capsule.enabled);
        }

        [Fact]
        public void A_moving_chair_plays_a_random_clip_never_the_same_twice_in_a_row()
        {
            ChairsSound chair = null;
            LoadPlayer(() =>
            {
                var source = Scenes.Add<AudioSource>("Chair");
                source.transform.position = new Vector3(5, 20, 5);
                source.With<FootStepSwapper>();
                chair = source.With<ChairsSound>();
                Scenes.Set(chair, "_chairSounds", new List<AudioClip> { Scenes.Clip("A", 0.1f), Scenes.Clip("B", 0.1f), Scenes.Clip("C", 0.1f) });
            });
            var source = chair.GetComponent<AudioSource>();
            // Nothing may play during the first 0.2 s, before chairIsMoving is set.
            Host.Run(0.2f);
            Assert.False(source.isPlaying);

            chair.chairIsMoving = true;
            var played = new List<AudioClip>();
            // The clip is recorded on each of twelve frames. Neighbouring entries must always
            // differ, and at least two distinct clips must appear.
            for (int i = 0; i < 12; i++) { Host.Frame(); played.Add(source.clip); }
            Assert.True(source.isPlaying);
            Assert.All(played.Zip(played.Skip(1)), pair => Assert.NotSame(pair.First, pair.Second));
            Assert.True(played.Distinct().Count() > 1);
            NoScriptErrors();
        }

        [Fact]
        public void A_moving_chair_on_a_surface_plays_that_surfaces_clips()
        {
            ChairsSound chair = null;
            SurfaceType deck = null;
            LoadPlayer(() =>
            {
                // The deck's top is at y 0.5, under the chair at y 1. No _chairSounds list is set
                // here, so the chair's clip must come from the deck's Wood collection.
                deck = Scenes.Box("Deck", new Vector3(5, 0, 5), new Vector3(4, 1, 4)).With<SurfaceType>();
                deck.footStepCollection = Steps("Wood");
                var source = Scenes.Add<AudioSource>("Chair");
                source.transform.position = new Vector3(5, 1, 5);
                source.With<FootStepSwapper>();
                chair = source.With<ChairsSound>();
            });
            chair.chairIsMoving = true;
            Host.Run(0.2f);
            Assert.Contains(chair.GetComponent<AudioSource>().clip, deck.footStepCollection.footStepSounds);
            NoScriptErrors();
        }
    }
}
