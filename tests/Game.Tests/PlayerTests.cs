/*
 * Checks the player controller inside a running game. Most tests start day 1.2, add bare collider
 * boxes or an interactive box built by Box and Interactive, and drive the player with console
 * scripts passed to Run or with keys set through Input.SetKey and advanced by Session.Step. They
 * then read the motor's transform, the camera and their components, and every test ends by
 * asserting that the shared errors list is empty. Watch samples a value every frame while keys are
 * held, so motions that pass, such as bob, dip or a field-of-view kick, still show. ChangeOption
 * saves an option and applies it at once, so it must come before the moves it affects.
 */
using System;
using AM.DaySystem;
using AM.GameManagement;
using AM.Interactives;
using AM.UI;
using cakeslice;
using EVVENEX;
using FMODUnity;
using Host;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Game.Tests
{
    /// <summary>Jobs 13–18: the player's start, walking, looking, crouching, camera feel and interaction.</summary>
    public class PlayerTests : GameTest
    {
        static J23Control Motor => PlayerProxy.motor;
        /// <summary>
        /// Position is the motor's transform, which is the centre of the capsule, not the feet. A
        /// height-2 capsule with a 0.08 skin on a floor at y 0 reads 2 / 2 + 0.08 = 1.08, the
        /// figure the tests compare against.
        /// </summary>
        static Vector3 Position => PlayerProxy.motor.transform.position;
        static Transform View => PlayerProxy.camera.transform;

        /// <summary>A solid box as a scene file would place one.</summary>
        internal static GameObject Box(string name, Vector3 centre, Vector3 size, float pitch = 0)
        {
            // Only a BoxCollider is added, so the box blocks the player but draws nothing. The
            // centre is the middle of the box: a box 0.25 high centred at y 0.125 fills y 0 to
            // 0.25.
            GameObject box = new GameObject(name);
            box.AddComponent<BoxCollider>().size = size;
            box.transform.position = centre;
            // Pitch turns the box about X, and a negative pitch raises its +Z end. The slopes
            // built with -20 and -60 therefore rise in the direction that W walks from the
            // starting yaw of 0.
            box.transform.rotation = Quaternion.Euler(pitch, 0, 0);
            return box;
        }

        /// <summary>An option changed in the menu: saved, then applied to the running game.</summary>
        static void ChangeOption(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
            SettingManager.Apply();
        }

        /// <summary>Holds the keys for the time given, frame by frame, and returns the lowest and highest value seen.</summary>
        static (float min, float max) Watch(float seconds, Func<float> value, params KeyCode[] keys)
        {
            foreach (KeyCode key in keys)
                Input.SetKey(key, true);
            float min = float.MaxValue, max = float.MinValue;
            // The loop advances one frame per pass, so it runs about seconds / Session.Frame
            // frames. A time of zero or less runs no frames and returns (float.MaxValue,
            // float.MinValue).
            for (float t = 0; t < seconds; t += Session.Frame)
            {
                Session.Step(1);
                // Only the extremes are kept, so a dip that lasts a few frames still shows in min.
                min = Mathf.Min(min, value());
                max = Mathf.Max(max, value());
            }
            foreach (KeyCode key in keys)
                Input.SetKey(key, false);
            // The second of waiting after the keys are released lets the motion settle. Checks of
            // a resting value made right after Watch, such as the field of view back at 65, rely
            // on this wait.
            Run("wait 1");
            return (min, max);
        }

        /// <summary>A one-state interactive box with an outline, whose use runs the action given, as a scene would hold it.</summary>
        internal static Interactive_OneState Interactive(string name, Vector3 centre, Action used)
        {
            GameObject box = Box(name, centre, Vector3.one * 0.4f);
            box.AddComponent<MeshRenderer>();
            // The box's own Outline is the interactive's only outline, and the tests read it to
            // tell whether the box is selected.
            Interactive_OneState interactive = box.AddComponent<Interactive_OneState>();
            interactive._outlines = new[] { box.AddComponent<Outline>() };
            Behaviour_Event behaviour = box.AddComponent<Behaviour_Event>();
            behaviour._activateEvent = new UnityEvent();
            // Activating the box's event calls the caller's action. The crate test counts these
            // calls to see that one click uses the crate exactly once.
            behaviour._activateEvent.AddListener(() => used());
            return interactive;
        }

        /// <summary>The camera's pitch in degrees, looking down positive.</summary>
        static float Pitch => Mathf.DeltaAngle(0, View.localEulerAngles.x);

        [Fact]
        public void SpawnedPlayerFillsThePlayerSlotsAndStandsOnTheFloor()
        {
            // This test goes through the title menu and New Game instead of StartDay. It then
            // waits until both the game and the day manager report ready.
            ToTitleMenu();
            Run("click New Game");
            WaitUntil(() => GameManager.gamePlaying && DayManager.managerLoaded);

            // The camera is found under the motor and must be the main camera and fill each
            // PlayerProxy slot. The camera proxy and the FMOD listener must sit on that same
            // camera object.
            Camera camera = Motor.GetComponentInChildren<Camera>();
            Assert.True(Motor.gameObject.activeInHierarchy);
            Assert.Same(Camera.main, camera);
            Assert.Same(camera, PlayerProxy.camera);
            Assert.Same(camera.GetComponent<CameraProxy>(), PlayerProxy.cameraProxy);
            Assert.Same(camera.GetComponent<StudioListener>(), PlayerProxy.studioListener);
            // The capsule (height 2, skin 0.08) is set on the floor under the spawn point.
            Assert.Equal(1.08f, Position.y, 3);
            Assert.Equal(0f, Pitch, 3);
            Assert.Empty(errors);
        }

        [Fact]
        public void WalkAndRunOnTheFloorWithFootsteps()
        {
            StartDay("1.2");
            StudioEventEmitter footstep = Motor.properties.footsteps._surfaceAudio[0].footstepEmitter;
            Assert.False(footstep.IsPlaying());

            // Run held with the forward key runs (2.85 m/s), forward alone walks (1.5 m/s).
            float z = Position.z;
            Run("hold W+LeftShift 1");
            // The lower bounds of these ranges sit below the speed times one second.
            Assert.InRange(Position.z - z, 2.4f, 2.85f);
            z = Position.z;
            Run("hold W 1");
            Assert.InRange(Position.z - z, 1.4f, 1.7f);
            Assert.True(footstep.IsPlaying());

            // With the run toggle on, one press of Run starts running and the next one stops it.
            ChangeOption("ZALBERIO_runToggle", 1);
            Run("key LeftShift");
            z = Position.z;
            Run("hold W 1");
            Assert.InRange(Position.z - z, 2.4f, 2.85f);
            Run("key LeftShift");
            z = Position.z;
            Run("hold W 1");
            Assert.InRange(Position.z - z, 1.4f, 1.9f);

            // After all the walking, the player is still on the floor at the capsule-centre height
            // of 1.08.
            Assert.Equal(1.08f, Position.y, 2);
            Assert.True(Motor.properties.locomotion.grounded);
            Assert.Empty(errors);
        }

        [Fact]
        public void StepsAndSlopesAreClimbedWithinTheControllerLimits()
        {
            StartDay("1.2");
            // Each obstacle rises from the floor 1 m ahead of a start point; they are 10 m apart.
            Box("Low Step", new Vector3(0, 0.125f, 3), new Vector3(2, 0.25f, 4));
            Box("High Step", new Vector3(10, 0.25f, 3), new Vector3(2, 0.5f, 4));
            // For the gentle slope, the top face lies 0.1 above the centre line. It meets the
            // floor where s·sin20 + 0.1·cos20 = 0, giving s ≈ -0.275 and z ≈ 1.29 - 0.258 - 0.034
            // ≈ 1.0, which is 1 m ahead like the other obstacles.
            Box("Gentle Slope", new Vector3(20, 0, 1.29f), new Vector3(2, 0.2f, 8), -20);
            Box("Steep Slope", new Vector3(30, 0, 1.115f), new Vector3(2, 0.2f, 8), -60);

            float[] climbed = new float[4];
            for (int i = 0; i < 4; i++)
            {
                // Each start point is a ground point at x = i × 10, lined up with obstacle i. The
                // half-second wait lets the placed player settle before W is held.
                Motor.SetLocation(new Vector3(i * 10, 0, 0));
                Run("wait 0.5");
                Run("hold W 2");
                climbed[i] = Position.y - 1.08f;
            }
            // The 0.25 step is climbed in full and the 0.5 step not at all. The 20° slope lifts
            // the player part of the way, and the 60° slope lifts it almost nothing.
            Assert.Equal(0.25f, climbed[0], 2);
            Assert.Equal(0f, climbed[1], 2);
            Assert.InRange(climbed[2], 0.4f, 1f);
            Assert.InRange(climbed[3], -0.01f, 0.3f);
            Assert.Empty(errors);
        }

        [Fact]
        public void MovingAndTurningPlatformsCarryThePlayer()
        {
            StartDay("1.2");
            GameObject mover = Box("Moving Platform", new Vector3(0, 0.1f, 5), new Vector3(3, 0.2f, 3));
            mover.AddComponent<Rigidbody>();
            PlatformMove move = mover.AddComponent<PlatformMove>();
            move.zLow = 5;
            move.zHigh = 7;
            move.speed = 1;
            Motor.SetLocation(new Vector3(0, 0.2f, 5));
            Run("wait 1");
            Assert.True(mover.transform.position.z > 5.2f);
            // After one second the platform is past 5.2 and the player's z matches it to one
            // decimal. The platform itself keeps x at 0, so it moves along z only.
            Assert.Equal(mover.transform.position.z, Position.z, 1);
            Assert.Equal(0f, mover.transform.position.x, 3);
            WaitUntil(() => mover.transform.position.z >= 7, 10);
            // Past zHigh it is pushed back and comes back toward zLow.
            WaitUntil(() => mover.transform.position.z < 6.5f, 10);
            Assert.Equal(mover.transform.position.z, Position.z, 1);

            GameObject turner = Box("Turning Platform", new Vector3(20, 0.1f, 0), new Vector3(6, 0.2f, 6));
            // At 90 degrees a second, the one-second wait below gives 90 × 1 = 90 degrees, the
            // quarter turn checked after it.
            turner.AddComponent<PlatformRotation>()._rotationSpeed = 90;
            Motor.SetLocation(new Vector3(22, 0.2f, 0));
            Run("wait 1");
            // A quarter turn about the platform's centre takes the player from +X to -Z of it.
            Assert.Equal(20f, Position.x, 0);
            Assert.Equal(-2f, Position.z, 0);
            Assert.Empty(errors);
        }

        [Fact]
        public void MouseLookTurnsWithTheSavedSensitivityAndInvertAndForceRotationLevelsTheView()
        {
            // The preferences are saved before the day starts, so no ChangeOption is needed to
            // apply them.
            PlayerPrefs.SetFloat("ZALBERIO_sens", 2f);
            PlayerPrefs.SetInt("ZALBERIO_inv", 1);
            StartDay("1.2");
            float yaw = Motor.transform.eulerAngles.y;

            Run("look 10 0");
            Run("wait 0.5");
            // 10 × sensitivity 2 × the look's own factor 2, spread over a few frames of smoothing.
            Assert.Equal(40f, Mathf.DeltaAngle(yaw, Motor.transform.eulerAngles.y), 0);
            Assert.Equal(0f, Pitch, 3);

            // Inverted: moving the mouse up looks down, and the pitch stops at 90.
            Run("look 0 5");
            Run("wait 0.5");
            // The pitch gets the same scaling as the turn: 5 × 2 × 2 = 20 degrees. It is positive
            // because, with invert on, moving the mouse up reads as looking down.
            Assert.Equal(20f, Pitch, 0);
            // Five more looks of 20 would add 5 × 80 = 400 degrees, far past the limit, so the
            // pitch must stop at 90.
            for (int i = 0; i < 5; i++)
                Run("look 0 20");
            Run("wait 0.5");
            Assert.Equal(90f, Pitch, 0);
            Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
            Assert.False(Cursor.visible);

            // SetRotation levels the pitch to zero as well as setting the yaw to 90.
            Motor.SetRotation(Quaternion.Euler(0, 90, 0));
            Run("wait 0.5");
            Assert.Equal(0f, Pitch, 3);
            Assert.Equal(90f, Motor.transform.eulerAngles.y, 1);
            Assert.Empty(errors);
        }

        [Fact]
        public void CrouchLowersAndSlowsAndCannotStandUnderALowCeiling()
        {
            StartDay("1.2");
            CharacterController controller = Motor.characterController;
            float eye = View.position.y;

            // Crouch toggles by default.
            Run("key LeftControl");
            Run("wait 0.5");
            Assert.Equal(0.6f, controller.height, 3);
            Assert.True(View.position.y < eye - 0.4f);
            float z = Position.z;
            Run("hold W 1");
            // Crouched, one second of walking covers 0.6 to 0.85, against 1.4 to 1.7 when
            // standing.
            Assert.InRange(Position.z - z, 0.6f, 0.85f);

            // The ceiling is 0.2 thick and centred 1.1 above the crouched capsule centre, so its
            // underside is 1.0 above that centre.
            GameObject ceiling = Box("Ceiling", Position + new Vector3(0, 1.1f, 0), new Vector3(3, 0.2f, 3));
            Run("key LeftControl");
            Run("wait 0.5");
            Assert.Equal(0.6f, controller.height, 3);
            ceiling.SetActive(false);
            Run("wait 0.5");
            // The key press was made while the ceiling was there. Once the ceiling is gone, the
            // player stands with no further press and the eye returns to its height before
            // crouching.
            Assert.Equal(2f, controller.height, 3);
            Assert.Equal(eye, View.position.y, 1);

            // With the toggle off, crouching lasts as long as the key is held.
            ChangeOption("ZALBERIO_crouchToggle", 0);
            Input.SetKey(KeyCode.LeftControl, true);
            Run("wait 0.5");
            Assert.Equal(0.6f, controller.height, 3);
            Input.SetKey(KeyCode.LeftControl, false);
            Run("wait 0.5");
            Assert.Equal(2f, controller.height, 3);
            Assert.Empty(errors);
        }

        [Fact]
        public void CameraBobsWhileWalkingDipsOnLandingTiltsOnStrafingAndKicksOnRunning()
        {
            StartDay("1.2");
            float eye = View.localPosition.y;
            // Mathf.DeltaAngle wraps the roll to -180..180, so a tilt to the left reads as a small
            // negative number rather than an angle near 360.
            Func<float> roll = () => Mathf.DeltaAngle(0, View.localEulerAngles.z);

            // Dropped from 2 m by a story script, the view dips when it lands, with the landing sound.
            Motor.SetLocation(new Vector3(0, 2, 0));
            Assert.Equal(3.08f, Position.y, 2);
            // With no keys held, Watch samples the fall and the landing. The view must dip more
            // than 0.2 below its resting height.
            Assert.True(Watch(1, () => View.localPosition.y).min < eye - 0.2f);
            Assert.True(Motor.properties.footsteps._surfaceAudio[0].landingEmitter.IsPlaying());

            (float min, float max) bobY = Watch(1.5f, () => View.localPosition.y, KeyCode.W);
            Assert.True(bobY.max - bobY.min > 0.03f);
            (float min, float max) bobX = Watch(1.5f, () => View.localPosition.x, KeyCode.W);
            Assert.True(bobX.max - bobX.min > 0.08f);

            // Strafing with D rolls the view past +2 degrees, and strafing with A rolls it past
            // -2. Two seconds after release the view is level again.
            Assert.True(Watch(1, roll, KeyCode.D).max > 2);
            Assert.True(Watch(1, roll, KeyCode.A).min < -2);
            Run("wait 2");
            Assert.Equal(0f, roll(), 1);

            // Running must widen the field of view past 65 + 5 = 70.
            Assert.True(Watch(1.5f, () => PlayerProxy.camera.fieldOfView, KeyCode.W, KeyCode.LeftShift).max > 65 + 5);
            Assert.Equal(65f, PlayerProxy.camera.fieldOfView, 1);
            Assert.Empty(errors);
        }

        [Fact]
        public void HeadbobOnASlopeStaysInRangeWhileAScriptLocksTheControls()
        {
            StartDay("1.2");
            // A designer's slope curve: slower uphill, faster downhill.
            Motor.properties.slopes._SpeedCurve = AnimationCurve.Linear(-90, 2, 90, 0);
            Box("Gentle Slope", new Vector3(0, 0, 1.29f), new Vector3(2, 0.2f, 8), -20);
            float eye = View.localPosition.y;
            Input.SetKey(KeyCode.W, true);
            Run("wait 1");
            // The controls are locked after a second on the slope while W is still held down.
            Motor.lockControls = true;
            (float min, float max) bobY = Watch(3, () => View.localPosition.y);
            Input.SetKey(KeyCode.W, false);
            Assert.InRange(bobY.min, eye - 0.15f, eye + 0.15f);
            Assert.InRange(bobY.max, eye - 0.15f, eye + 0.15f);
            Assert.Empty(errors);
        }

        [Fact]
        public void PlayerSpawnedHighAboveTheFloorDipsTheViewOnItsFirstLanding()
        {
            StartDay("1.2");
            Transform spawn = new GameObject("High Spawn").transform;
            spawn.position = new Vector3(0, 6, 3);
            GameManager.ResetPlayer(spawn);
            Run("wait 0.1");
            float eye = View.localPosition.y;
            // The resting eye height is read a tenth of a second after the reset, and the first
            // landing must dip the view more than 0.2 below it within two seconds.
            Assert.True(Watch(2, () => View.localPosition.y).min < eye - 0.2f);
            Assert.Equal(1.08f, Position.y, 2);
            Assert.Empty(errors);
        }

        [Fact]
        public void FreezeStopsThePlayerAndPlacementSetsItsPositionAndView()
        {
            StartDay("1.2");
            Motor.freeze = true;
            Vector3 at = Position;
            Vector3 eye = View.localPosition;
            Run("hold W+LeftShift 1");
            Run("look 30 30");
            // While frozen, the held keys and the mouse look must leave the position, eye, yaw and
            // pitch exactly unchanged.
            Assert.Equal(at, Position);
            Assert.Equal(eye, View.localPosition);
            Assert.Equal(0f, Motor.transform.eulerAngles.y);
            Assert.Equal(0f, Pitch);

            // While frozen a script places the player on a ground point, facing a way.
            Transform place = new GameObject("Place").transform;
            place.position = new Vector3(5, 0, 5);
            place.rotation = Quaternion.Euler(0, 90, 0);
            Motor.SetLocation(place);
            Motor.freeze = false;
            Run("hold W 1");
            Assert.Equal(1.08f, Position.y, 2);
            Assert.Equal(5f, Position.z, 2);
            // Facing yaw 90, W walks along +X. From x 5, a one-second walk ends between 6.3 and
            // 6.6, while z stays at 5.
            Assert.InRange(Position.x, 6.3f, 6.6f);
            Assert.Equal(90f, Motor.transform.eulerAngles.y, 1);
            Assert.Empty(errors);
        }

        [Fact]
        public void InteractiveInViewIsSelectedAndUsedExceptOnTheA2D1Beach()
        {
            StartDay("2.1");
            int used = 0;
            Interactive_OneState crate = Interactive("Crate", new Vector3(0, 1.5f, 1.2f), () => used++);
            Outline outline = crate.GetComponent<Outline>();
            Crosshair crosshair = UnityEngine.Object.FindObjectOfType<Crosshair>();
            StudioEventEmitter interactSting = Array.Find(UnityEngine.Object.FindObjectsOfType<StudioEventEmitter>(), e => e.name == "OnInteract");

            // On the beach interaction is off: nothing is selected and the key does nothing.
            Run("wait 0.5");
            Assert.False(outline.enabled);
            Assert.False(crosshair._selected.activeSelf);
            Run("mouse 0");
            Assert.Equal(0, used);

            Vector3 beach = Position;
            Run("Day.A2D1.MoveInside");
            // The crate goes along, before the player's eyes where the day takes the player.
            crate.transform.position += Position - beach;
            Run("wait 0.5");
            Assert.True(outline.enabled);
            Assert.True(crosshair._selected.activeSelf);
            Run("mouse 0");
            Run("wait 0.5");
            // One click used the crate once and played the sting. Afterwards the crate is no
            // longer outlined or in use, and the crosshair is back to its plain form.
            Assert.Equal(1, used);
            Assert.True(interactSting.IsPlaying());
            Assert.False(outline.enabled);
            Assert.False(crate.interactive.inUse);
            Assert.True(crosshair._crosshair.activeSelf);

            // Looking away deselects.
            Run("look 60 0");
            Run("wait 0.5");
            Assert.False(crosshair._selected.activeSelf);
            Assert.Empty(errors);
        }

        [Fact]
        public void GuestInViewIsOutlinedOnlyWhileSelected()
        {
            StartDay("1.2");
            InteractiveDialogueTrigger bunk = Array.Find(UnityEngine.Object.FindObjectsOfType<InteractiveDialogueTrigger>(), t => t.name == "_bunk");
            Outline outline = bunk._outlines[0];
            Crosshair crosshair = UnityEngine.Object.FindObjectOfType<Crosshair>();
            Run("hold D 1.33"); // beside Bunk, then up to him
            Run("hold W 1");
            Run("wait 0.5");
            Assert.True(crosshair._selected.activeSelf);
            Assert.True(outline.enabled);

            // Turning 90 degrees away clears both the selection and the outline, and turning back
            // outlines Bunk again.
            Run("look 90 0");
            Run("wait 0.5");
            Assert.False(crosshair._selected.activeSelf);
            Assert.False(outline.enabled);
            Run("look -90 0");
            Run("wait 0.5");
            Assert.True(outline.enabled);
            Assert.Empty(errors);
        }
    }
}
