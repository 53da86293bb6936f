/*
 * Runs the elevator scripts in the test host. LoadElevator builds the car with its target
 * follower, the ElevatorUpAndDown controller sharing one TargetPos transform with the car, the
 * light script, and ElevatorAnimation, which does the clip's job of moving TargetPos toward the
 * floor named by the box animator's IsElevatorAt integer. The player's camera carries
 * ElevatorPanelsRaycast, and buttons are boxes 3 units straight ahead of it, so the raycast sees
 * them. Each test adds call or order buttons, the cabin box, panels or easter-egg scripts, then
 * steps time and checks animator parameters, sounds, levels and the car's height.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Museum;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Plays the elevator's animation clip: moves TargetPos toward the floor IsElevatorAt names.</summary>
    public class ElevatorAnimation : MonoBehaviour
    {
        public ElevatorUpAndDown elevator;
        public float[] floors;
        void Update()
        {
            // The index is read every frame, so a new IsElevatorAt value redirects the target at
            // once; an unset integer reads as 0, the ground floor.
            var target = elevator.TargetPos.position;
            var floor = floors[elevator.elevatorBoxAnimator.GetInteger("IsElevatorAt")];
            // The target moves at 4 units per second and snaps to the floor once it is within one
            // frame's step, so it never overshoots. At deltaTime 0.02 the step is 0.08, and the
            // 3.15 from the ground floor to the first floor takes about 0.8 s.
            target.y = Math.Abs(floor - target.y) <= 4 * Time.deltaTime ? floor : target.y + Math.Sign(floor - target.y) * 4 * Time.deltaTime;
            elevator.TargetPos.position = target;
        }
    }

    public class ElevatorTests : GameTest
    {
        ElevatorUpAndDown elevator;
        ElevatorTargetFollower car;
        Camera eye;

        /// <summary>A car at the given floor (ground y=1, then 4.15 and 8.3) and a player whose camera looks along +z.</summary>
        void LoadElevator(int floor, Action more)
        {
            Load(() =>
            {
                var player = Scenes.Player();
                // The player's script is off, so the player stays where the test puts it and only
                // the camera's raycast script acts.
                player.enabled = false;
                eye = player.GetComponentInChildren<Camera>();
                var raycast = eye.With<ElevatorPanelsRaycast>();
                Scenes.Set(raycast, "crosshair", Scenes.Add<Image>("ElevatorCrosshair", eye));
                // Mask 1 selects layer 0 alone, so the raycast ignores objects on every other
                // layer.
                Scenes.Set(raycast, "layerMaskInteract", (LayerMask)1);
                var floors = new[] { 1f, 4.15f, 8.3f };
                car = Scenes.Add<ElevatorTargetFollower>("Car");
                // The car and TargetPos start at the same height, so the follower begins at rest
                // on the chosen floor.
                car.transform.position = new Vector3(10, floors[floor], 0);
                (car.smoothTime, car.speed, car.GroundY) = (0.3f, 10, 1);
                // elevLevelRequest starts equal to the car's floor, so no trip is pending when
                // loading ends.
                elevator = Scenes.Add<ElevatorUpAndDown>("Elevator");
                (elevator.elevFollower, elevator.elevLevelRequest) = (car, floor);
                elevator.elevatorBoxAnimator = Scenes.Add<Animator>("ElevatorBox", elevator);
                elevator.TargetPos = car.targetPos = Scenes.Add<Transform>("TargetPos");
                elevator.TargetPos.position = car.transform.position;
                var animation = elevator.With<ElevatorAnimation>();
                // The clip's key for the top floor sits a float step off its height, as a curve's keys do.
                (animation.elevator, animation.floors) = (elevator, new[] { 1f, 4.15f, BitConverter.Int32BitsToSingle(BitConverter.SingleToInt32Bits(8.3f) + 1) });
                var lights = Scenes.Add<ElevatorLights>("Lights");
                (lights.ElevatorBoxAnimator, lights.ElevatorFollower) = (elevator.elevatorBoxAnimator, car);
                more();
            });
        }

        static BoxCollider Button(string name, float x = 0)
        {
            // The button is a 1-unit cube 3 units along +z at y 1.5, in the player camera's line
            // of sight, and tagged as a door button for the panel raycast.
            var button = Scenes.Box(name, new Vector3(x, 1.5f, 3), Vector3.one);
            button.tag = "ElevatorDoorButton";
            return button;
        }

        static Animator Animator(Component owner, string field)
        {
            var animator = Scenes.Add<Animator>(field, owner);
            // The new animator is also stored in the named field of the owner, so the script and
            // the test read the same parameters.
            Scenes.Set(owner, field, animator);
            return animator;
        }

        /// <summary>An order button inside the car, for the given floor, with a door per floor.</summary>
        ElevatorOrderController Order(int levelRequest)
        {
            var order = Button("Order").With<ElevatorOrderController>();
            (order.levelRequest, order.elevatorUpAndDown) = (levelRequest, elevator);
            (order.elevatorBing, order.elevatorTravel) = (Scenes.Sound("Bing", order), Scenes.Sound("Travel", order, 30));
            // Three door animators, one per floor, so doorAnimator[n] is the door of floor n.
            order.doorAnimator = Enumerable.Range(0, 3).Select(i => Scenes.Add<Animator>("Door" + i, order)).ToList();
            foreach (var field in new[] { "liftAnimator", "buttonsAnimator" }) Animator(order, field);
            return order;
        }

        [Fact]
        public void A_call_button_brings_the_car_rings_and_opens_the_doors_ignoring_presses_meanwhile()
        {
            ElevatorButtonsController call = null;
            LoadElevator(1, () =>
            {
                call = Button("Call").With<ElevatorButtonsController>();
                (call.levelRequest, call.CallAnimationInt, call.elevatorUpAndDown) = (0, 2, elevator);
                (call.elevatorBing, call.elevatorTravel) = (Scenes.Sound("Bing", call), Scenes.Sound("Travel", call, 30));
                foreach (var field in new[] { "doorAnimator", "liftAnimator", "buttonsAnimator" }) Animator(call, field);
            });
            var buttons = Scenes.Get<Animator>(call, "buttonsAnimator");
            var door = Scenes.Get<Animator>(call, "doorAnimator");
            // One frame lets the panel raycast find the call button straight ahead, which turns
            // the crosshair cyan.
            Host.Frame();
            Assert.Equal(Color.cyan, Scenes.Get<Image>(eye.GetComponent<ElevatorPanelsRaycast>(), "crosshair").color);
            Assert.Equal(1, elevator.currentLevel);

            Click();
            Assert.Equal((0, 2), (elevator.elevLevelRequest, buttons.GetInteger("Call")));
            Host.Run(0.5f);
            Assert.True(call.elevatorTravel.isPlaying);
            // -1 marks travel: currentLevel gets a floor again only once the car stops, while
            // currentLocationLevel still names the floor it left, 1.
            Assert.Equal((-1, 1), (elevator.currentLevel, elevator.currentLocationLevel));
            Assert.Equal(2, elevator.elevatorBoxAnimator.GetInteger("Up&DownLights"));

            // Waiting on velocity means the follower has fully come to rest, and Approximately
            // allows for the smoothing leaving the car a hair off y 1.
            Assert.True(Host.RunUntil(() => car.velocity.y == 0f && car.velocity.sqrMagnitude == 0f, 10));
            Assert.True(Mathf.Approximately(1f, car.transform.position.y));
            Assert.Equal((0, 0), (elevator.currentLevel, elevator.elevatorBoxAnimator.GetInteger("Up&DownLights")));
            // The bing follows one frame after the stop, and both door animators open about a
            // second later, when Call is also reset.
            Host.Frame();
            Assert.True(call.elevatorBing.isPlaying);
            Host.Run(1.1f);
            Assert.True(door.GetBool("Doors") && Scenes.Get<Animator>(call, "liftAnimator").GetBool("Doors"));
            Assert.Equal(0, buttons.GetInteger("Call"));

            // A press while the doors are open is ignored and Call stays 0; 2.2 s later presses
            // count again, and the doors close within 3 s of that press.
            Click();
            Assert.Equal(0, buttons.GetInteger("Call"));
            Host.Run(2.2f);
            Click();
            Assert.Equal(2, buttons.GetInteger("Call"));
            Host.Run(3f);
            Assert.False(door.GetBool("Doors"));
            NoScriptErrors();
        }

        [Fact]
        public void An_order_closes_the_doors_here_then_sends_the_car_and_opens_the_requested_floor()
        {
            ElevatorOrderController order = null;
            LoadElevator(0, () => (order = Order(2)).OrderAnimationInt = 1);
            // The ground floor's door starts open, so the order has to close it before the car
            // leaves.
            order.doorAnimator[0].SetBool("Doors", true);
            Host.Frame();

            Click();
            Assert.Equal(1, Scenes.Get<Animator>(order, "buttonsAnimator").GetInteger("Order"));
            // Order of events: the door here closes within 0.6 s, the request for floor 2 is only
            // sent about 3 s later, and the travel sound and wall lights follow 0.5 s after that.
            Host.Run(0.6f);
            Assert.False(order.doorAnimator[0].GetBool("Doors"));
            Assert.Equal(0, elevator.elevLevelRequest);
            Host.Run(3f);
            Assert.Equal(2, elevator.elevLevelRequest);
            Host.Run(0.5f);
            Assert.True(order.elevatorTravel.isPlaying);
            Assert.Equal(1, elevator.elevatorBoxAnimator.GetInteger("ElevWallLights"));

            // The trip ends when floor 2's door opens; pauseInteraction stays set while that door
            // is open and has cleared by the time it closes, 8.5 s later.
            Assert.True(Host.RunUntil(() => order.doorAnimator[2].GetBool("Doors"), 15));
            Assert.Equal(2, elevator.currentLevel);
            Assert.True(order.pauseInteraction);
            Host.Run(8.5f);
            Assert.False(order.doorAnimator[2].GetBool("Doors") || order.pauseInteraction);
            NoScriptErrors();
        }

        [Fact]
        public void An_order_for_the_floor_the_car_is_at_opens_its_doors_without_travelling()
        {
            ElevatorOrderController order = null;
            LoadElevator(1, () => order = Order(1));
            Host.Frame();
            // PlayAnimation is called directly rather than through a click; with the car already
            // on floor 1 there is no travel sound, yet the bing still plays and floor 1's door
            // opens.
            order.PlayAnimation();
            Host.Run(4f);
            Assert.False(order.elevatorTravel.isPlaying);
            Assert.True(order.elevatorBing.isPlaying);
            Host.Run(1.1f);
            Assert.True(order.doorAnimator[1].GetBool("Doors"));
        }

        [Fact]
        public void Panel_buttons_riding_and_the_elevator_camera_follow_the_car_and_the_player()
        {
            ElevatorPanelInteraction panel = null;
            ElevatorPlayerReparent ride = null;
            ElevatorCameraSwitch cameras = null;
            LoadElevator(0, () =>
            {
                panel = Scenes.Add<ElevatorPanelInteraction>("Panel");
                panel.elevatorUpAndDown = elevator;
                (panel.colliderGR, panel.colliderL2, panel.colliderL3) = (Scenes.Box("GR", Vector3.zero, Vector3.one), Scenes.Box("L2", Vector3.zero, Vector3.one), Scenes.Box("L3", Vector3.zero, Vector3.one));
                ride = Scenes.Box("Cabin", new Vector3(10, 1, 0), Vector3.one * 2, true, car).With<ElevatorPlayerReparent>();
                (ride.elevator, ride.myPlayer) = (car.gameObject, eye.transform.root.gameObject);
                ride.characterStep = eye.GetComponentInParent<CharacterController>();
                cameras = ride.With<ElevatorCameraSwitch>();
                (cameras.thirdPersonCam, cameras.firstPersonCam) = (Scenes.Add<Cinemachine.CinemachineVirtualCamera>("Third"), Scenes.Add<Cinemachine.CinemachineVirtualCamera>("First"));
            });
            // The panel colliders start disabled and follow buttonsEnabled on the next frame.
            Host.Frame();
            Assert.False(panel.colliderL2.enabled);
            elevator.buttonsEnabled = true;
            Host.Frame();
            Assert.True(panel.colliderGR.enabled && panel.colliderL2.enabled && panel.colliderL3.enabled);

            var player = ride.myPlayer.transform;
            // Standing in the cabin box parents the player to the car, sets stepOffset to 0 and
            // gives the first-person camera priority; stepping out undoes all three and sets
            // stepOffset to 0.2.
            player.position = new Vector3(10, 1, 0);
            Host.Run(0.1f);
            Assert.Same(car.transform, player.parent);
            Assert.Equal(0f, ride.characterStep.stepOffset);
            Assert.Equal((0, 1), (cameras.thirdPersonCam.Priority, cameras.firstPersonCam.Priority));

            // z -20 is well clear of the cabin box, so the player is seen to leave.
            player.position = new Vector3(0, 1, -20);
            Host.Run(0.1f);
            Assert.Null(player.parent);
            Assert.Equal(0.2f, ride.characterStep.stepOffset);
            Assert.Equal((1, 0), (cameras.thirdPersonCam.Priority, cameras.firstPersonCam.Priority));
        }

        [Fact]
        public void The_player_rides_the_car_up_standing_on_its_floor()
        {
            LoadElevator(0, () =>
            {
                var ride = Scenes.Box("Cabin", new Vector3(10, 1, 0), Vector3.one * 2, true, car).With<ElevatorPlayerReparent>();
                (ride.elevator, ride.myPlayer) = (car.gameObject, eye.transform.root.gameObject);
                ride.characterStep = eye.GetComponentInParent<CharacterController>();
                // A thin floor parented to the car gives the enabled ThirdPersonController
                // something to stand on, and it rises with the car.
                Scenes.Box("CarFloor", new Vector3(10, -0.05f, 0), new Vector3(2, 0.1f, 2), parent: car);
            });
            var player = eye.GetComponentInParent<StarterAssets.ThirdPersonController>();
            player.transform.position = new Vector3(10, 1, 0);
            // Unlike the other tests, the player's controller runs here and applies its own
            // movement while riding; 0.2 s lets it settle and get parented before the trip.
            player.enabled = true;
            Host.Run(0.2f);

            elevator.elevLevelRequest = 2;
            // The height condition skips the moment before departure, when the car is also at
            // rest, so the wait ends only once the car has stopped near the top floor at 8.3.
            Assert.True(Host.RunUntil(() => car.velocity.y == 0f && car.transform.position.y > 8, 10));
            Host.Run(0.2f);
            Assert.Same(car.transform, player.transform.parent);
            // The precision argument rounds both heights to 2 decimal places before comparing, so
            // the player must ride level with the car.
            Assert.Equal(car.transform.position.y, player.transform.position.y, 2);
            NoScriptErrors();
        }

        [Fact]
        public void Easter_eggs_and_the_siren_answer_only_while_the_car_moves_and_the_lever_and_latch_alternate()
        {
            EasterEggs eggs = null;
            EasterEggsSiren siren = null;
            EasterEggExit lever = null;
            LockStalldoor latch = null;
            LoadElevator(0, () =>
            {
                eggs = Button("EggButton").With<EasterEggs>();
                (eggs.pondAnimator, eggs.buttonsAnimator, eggs.ElevatorFollower, eggs.timer) = (Scenes.Add<Animator>("Pond"), Scenes.Add<Animator>("EggButtons"), car, 1);
                (eggs.easterEggCamera, eggs.gateLight) = (Scenes.Add<Cinemachine.CinemachineVirtualCamera>("EggCamera"), Scenes.Add<Light>("GateLight"));
                (eggs.cameraWoosh, eggs.gateclosingSound, eggs.gateOpeningSound) = (Scenes.Sound("Woosh"), Scenes.Sound("GateClosing"), Scenes.Sound("GateOpening"));
                siren = eggs.With<EasterEggsSiren>();
                (siren.buttonsAnimator, siren.ElevatorFollower, siren.alarmSound, siren.timer) = (Scenes.Add<Animator>("SirenButtons"), car, Scenes.Sound("Alarm", null, 30), 2);
                lever = Scenes.Add<EasterEggExit>("Lever");
                (lever.pondAnimator, lever.leverAnimator, lever.gate, lever.timer) = (Scenes.Add<Animator>("ExitPond"), Scenes.Add<Animator>("LeverAnimator"), Scenes.Add<Transform>("Gate"), 3);
                (lever.gateSound, lever.gateOpeningSound, lever.leverSound) = (Scenes.Sound("Gate"), Scenes.Sound("Opening"), Scenes.Sound("LeverSound"));
                latch = Scenes.Add<LockStalldoor>("Latch");
                (latch.latchAnimator, latch.latchSound) = (Scenes.Add<Animator>("LatchAnimator"), Scenes.Sound("LatchSound"));
            });
            Host.Frame();
            // With the car at rest, both the easter egg and the siren ignore the call.
            eggs.PlayAnimation();
            siren.PlayAnimation();
            Assert.False(eggs.buttonsAnimator.GetBool("EasterEgg") || siren.buttonsAnimator.GetBool("Alarm"));

            // Requesting floor 2 sets the car moving, and 0.2 s in, the press counts.
            elevator.elevLevelRequest = 2;
            Host.Run(0.2f);
            // The click starts the easter egg on the button in view but not the siren, which
            // shares its object; the siren needs its own PlayAnimation.
            Click();
            Assert.False(siren.buttonsAnimator.GetBool("Alarm"));
            siren.PlayAnimation();
            Assert.True(eggs.buttonsAnimator.GetBool("EasterEgg") && siren.buttonsAnimator.GetBool("Alarm") && siren.alarmSound.isPlaying);
            Assert.Equal(20f, eggs.gateLight.intensity);
            // Counted from the press: the alarm stops after 2.1 s, the camera priority is 10 by
            // 2.4 s, BitcoinGate is open by 3.4 s, camera and gate light are back down by 11.7 s,
            // and everything has cleared by 12.8 s.
            Host.Run(2.1f);
            Assert.False(siren.buttonsAnimator.GetBool("Alarm") || siren.alarmSound.isPlaying);
            Host.Run(0.3f);
            Assert.Equal(10, eggs.easterEggCamera.Priority);
            Host.Run(1f);
            Assert.True(eggs.pondAnimator.GetBool("BitcoinGate"));
            Host.Run(8.3f);
            Assert.Equal((-10, 0f), (eggs.easterEggCamera.Priority, eggs.gateLight.intensity));
            Host.Run(1.1f);
            Assert.False(eggs.pondAnimator.GetBool("BitcoinGate") || eggs.buttonsAnimator.GetBool("EasterEgg"));

            // The Lever bool clears after 2.1 s and BitcoinGate 3 s later; once the gate transform
            // is raised to y 3, a further pull changes nothing.
            lever.PlayAnimation();
            Assert.True(lever.leverAnimator.GetBool("Lever") && lever.pondAnimator.GetBool("BitcoinGate"));
            Host.Run(2.1f);
            Assert.False(lever.leverAnimator.GetBool("Lever"));
            Host.Run(3f);
            Assert.False(lever.pondAnimator.GetBool("BitcoinGate"));
            lever.gate.position = new Vector3(0, 3, 0);
            Host.Frame();
            lever.PlayAnimation();
            Assert.False(lever.leverAnimator.GetBool("Lever") || lever.pondAnimator.GetBool("BitcoinGate"));

            var states = new List<bool>();
            // Each PlayAnimation flips the latch, and the first call sets it to false.
            for (int i = 0; i < 3; i++) { latch.PlayAnimation(); states.Add(latch.latchAnimator.GetBool("Latch")); }
            Assert.Equal(new[] { false, true, false }, states);
            NoScriptErrors();
        }
    }
}
