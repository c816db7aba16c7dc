using System;
using System.Collections.Generic;
using System.Reflection;
using AM.Audio;
using AM.Character;
using AM.DaySystem;
using AM.GameManagement;
using AM.Interactives;
using cakeslice;
using FMODUnity;
using Host;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;
using Object = UnityEngine.Object;

namespace Game.Tests
{
    /// <summary>Jobs 19 and 20: the camera effects, and the guns and demo pieces placed in a scene and used.</summary>
    public class CameraAndPropTests : GameTest
    {
        static Vector3 Position => PlayerProxy.motor.transform.position;

        static StudioEventEmitter Sting(Sting sting)
        {
            return Array.Find(Object.FindObjectsOfType<StudioEventEmitter>(), e => e.name == sting.ToString());
        }

        /// <summary>An emitter of the event named, under its owner.</summary>
        static StudioEventEmitter Emitter(Component owner, string name)
        {
            StudioEventEmitter emitter = new GameObject(name).AddComponent<StudioEventEmitter>();
            emitter.transform.SetParent(owner.transform, false);
            emitter.Event = "event:/" + name;
            return emitter;
        }

        static Material Mat(string name)
        {
            return new Material(Shader.Find("Standard")) { name = name };
        }

        /// <summary>An object built inactive as a scene file holds it: its values set, the rest filled, then loaded.</summary>
        static T Place<T>(string name, Action<T> values, Transform parent = null) where T : Component
        {
            GameObject g = new GameObject(name);
            g.SetActive(false);
            if (parent != null)
                g.transform.SetParent(parent, false);
            T component = g.AddComponent<T>();
            values(component);
            Wiring.Fill(new[] { g });
            g.SetActive(true);
            return component;
        }

        [Fact]
        public void CameraProxyShudderWhiteoutWakeupComedownAndA2D1Growth()
        {
            StartDay("1.2");
            CameraProxy fx = PlayerProxy.cameraProxy;
            PostProcessVolume[] shudder = { fx._shudderBrightness, fx._shudderChromeab, fx._shudderLensDistortion, fx._shudderColours };

            bool shuddered = false;
            fx.AnimateGeneric(() => shuddered = true, AM.Audio.Sting.A4D1GovShudder);
            Run("wait 0.5");
            Assert.All(shudder, v => Assert.True(v.enabled && v.weight > 0.9f));
            Assert.True(Sting(AM.Audio.Sting.A4D1GovShudder).IsPlaying());
            Assert.True(Sting(AM.Audio.Sting.ShudderGeneric).IsPlaying());
            Assert.True(fx._shudderEmitter.IsPlaying());
            Assert.False(shuddered);
            Run("wait 0.6");
            Assert.True(shuddered);
            Assert.All(shudder, v => Assert.False(v.enabled || v.weight > 0));

            // The whiteout fades in real time, also with the game paused.
            Run("key Escape");
            Assert.Equal(0f, Time.timeScale);
            fx.Whiteout();
            Assert.True(fx._dialogueExitPostFX.enabled);
            Run("wait 0.1");
            Assert.InRange(fx._dialogueExitPostFX.weight, 0.2f, 0.9f);
            Run("wait 0.2");
            Assert.False(fx._dialogueExitPostFX.enabled);
            Run("click Return");
            WaitUntil(() => Time.timeScale == 1, 3);

            bool woken = false;
            fx.WakeupAnim(() => woken = true);
            Assert.True(fx._wakeupAnimator.gameObject.activeSelf);
            Run("wait 4.9");
            Assert.False(woken);
            Run("wait 0.2");
            Assert.True(woken);
            Assert.False(fx._wakeupAnimator.gameObject.activeSelf);

            fx.AnimateComedown();
            Run("wait 1");
            Assert.True(fx._comeDown.enabled && fx._comeDown.weight > 0.9f);
            Run("wait 1.1");
            Assert.False(fx._comeDown.enabled || fx._comeDown.weight > 0);

            // The tentacle set piece drives the A2D1 shudder and growth, then resets them.
            fx.EnableAnimation();
            fx.AnimateA2D1(0.5f);
            Assert.All(shudder, v => Assert.Equal(0.5f, v.weight, 3));
            Assert.Equal(0.5f, fx._growthMaterial.GetFloat("_Growth"), 3);
            fx.ResetEffects();
            Assert.Equal(0f, fx._growthMaterial.GetFloat("_Growth"));
            Assert.Empty(errors);
        }

        [Fact]
        public void SunflareFollowsTheViewAndAPickupFliesToTheEyeThenCallsBack()
        {
            StartDay("1.2");
            Transform flare = Place<SunflareCamera>("Sun Flare", _ => { }).transform;
            Run("look 20 10");
            Run("wait 0.5");
            Assert.True(Quaternion.Angle(PlayerProxy.camera.transform.rotation, flare.rotation) < 0.01f);

            MoveTowardsCamera pickup = Place<MoveTowardsCamera>("Pickup", _ => { });
            Vector3 start = new Vector3(0, 1, 3);
            pickup.transform.position = start;
            bool called = false;
            pickup.MoveToCamera(() => called = true);
            Run("wait 0.1");
            Vector3 eye = PlayerProxy.camera.transform.position + Vector3.up * 0.2f;
            Assert.True(Vector3.Distance(pickup.transform.position, eye) < Vector3.Distance(start, eye) * 0.8f);
            Assert.False(called);
            Run("wait 0.2");
            Assert.False(pickup.gameObject.activeSelf);
            Assert.Equal(start, pickup.transform.position);
            Assert.True(called);
            Assert.Empty(errors);
        }

        [Fact]
        public void MSpaceBlackoutDeepensAsThePlayerNearsAndTeleportsIt()
        {
            StartDay("1.2");
            Transform exit = new GameObject("MSpace Exit").transform;
            exit.position = new Vector3(50, 1.08f, 50);
            exit.rotation = Quaternion.Euler(0, 180, 0);
            MSpaceTrigger trigger = Place<MSpaceTrigger>("MSpace", t =>
            {
                t.transform.position = new Vector3(0, 1.08f, 6);
                t._collider = t.gameObject.AddComponent<SphereCollider>();
                t._collider.radius = 5;
                t._collider.isTrigger = true;
                t._target = exit;
                t.enabled = false;
            });
            Place<MSpaceActivator>("MSpace Activator", a =>
            {
                a.transform.position = new Vector3(0, 1, 6);
                BoxCollider zone = a.gameObject.AddComponent<BoxCollider>();
                zone.size = new Vector3(10, 4, 10);
                zone.isTrigger = true;
                a._trigger = trigger;
            });
            PostProcessVolume blackout = PlayerProxy.cameraProxy._mspaceBlackoutPostFx;

            // Inside the zone, 4 m from the centre (0.8 of the radius): the blackout is partly up.
            Run("hold W 1.4");
            Assert.True(trigger.enabled && blackout.enabled);
            Assert.InRange(blackout.weight, 0.1f, 0.55f);
            // Past 0.6 of the radius the screen goes black and the player is taken to the exit.
            Run("hold W 0.7");
            Assert.True(MSpaceTrigger.inTransition);
            WaitUntil(() => PlayerProxy.motor.freeze, 2);
            Assert.Equal(1f, blackout.weight);
            Assert.Equal(exit.position, Position);
            Assert.Equal(180f, PlayerProxy.motor.transform.eulerAngles.y, 1);
            Run("wait 1.5");
            Assert.False(PlayerProxy.motor.freeze || blackout.enabled || trigger.enabled || MSpaceTrigger.inTransition);
            Assert.Empty(errors);
        }

        /// <summary>Plays the part of the "Shoot" clip, whose event calls Shoot as the clip starts.</summary>
        class ShootClip : MonoBehaviour
        {
            public HandgunUse gun;
            float m_time = 1;

            void LateUpdate()
            {
                AnimatorStateInfo state = gun._animator.GetCurrentAnimatorStateInfo(0);
                if (state.IsName("Shoot") && state.normalizedTime < m_time)
                    gun.Shoot();
                m_time = state.IsName("Shoot") ? state.normalizedTime : 1;
            }
        }

        [Fact]
        public void HandgunComesToTheSightsAndFiresOnCancelWithFlashSoundAndScreenshake()
        {
            StartDay("1.2");
            AnimationCurve rise = AnimationCurve.Linear(0, 0, 1, 1);
            AnimationCurve swell = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
            HandgunUse gun = Place<HandgunUse>("Handgun", g =>
            {
                g._player = PlayerProxy.motor;
                g._hipPos = new Vector3(0.3f, -0.3f, 0.5f);
                g._ironsightsPos = new Vector3(0, -0.2f, 0.4f);
                g._positionAnimX = g._positionAnimY = rise;
                g._positionSpeed = 0.5f;
                g._wobbleSpeed = 2;
                g._rotHorizLimit = g._rotVertLimit = 5;
                g._screenshakeRange = 0.1f;
                g._screenshakeTime = 0.25f;
                g._screenshakeAnim = swell;
                g._flashTime = 0.2f;
                g._flashScaleAnim = g._flashThresholdAnim = g._flashLightAnim = swell;
            }, PlayerProxy.camera.transform);
            gun.gameObject.AddComponent<ShootClip>().gun = gun;

            Run("wait 1");
            Assert.True(Vector3.Distance(gun._ironsightsPos, gun.transform.localPosition) < 0.01f);

            int shots = HandgunUse.shotCount;
            Vector3 eye = PlayerProxy.camera.transform.localPosition;
            Run("mouse 1");
            Run("wait 0.1");
            Assert.Equal(shots + 1, HandgunUse.shotCount);
            Assert.True(gun._audioSource.isPlaying);
            Assert.True(gun._muzzleFlash.enabled && gun._muzzleLight.enabled);
            Assert.True(gun._muzzleFlash.material.GetFloat("_Threshold") > 0);
            // The shake kicks the view back.
            Assert.True(PlayerProxy.camera.transform.localPosition.z < eye.z - 0.02f);
            Run("wait 0.5");
            Assert.False(gun._muzzleFlash.enabled || gun._muzzleLight.enabled);
            Assert.Equal(eye.z, PlayerProxy.camera.transform.localPosition.z, 3);
            Assert.Empty(errors);
        }

        [Fact]
        public void PlaceholderGunIsPickedUpAndShootsKaraOrTheWall()
        {
            StartDay("4.3");
            GameObject kara = PlayerTests.Box("Kara", Position + new Vector3(0, 0.6f, 4), new Vector3(0.6f, 1.8f, 0.6f));
            GameObject wall = PlayerTests.Box("Wall", Position + new Vector3(4, 0.6f, 0), new Vector3(0.2f, 3, 3));
            PlaceholderGunObject gun = Place<PlaceholderGunObject>("Gun", g =>
            {
                g._day = Object.FindObjectOfType<DayA4D3>();
                g._kara = kara;
                g._sylvia = new GameObject("Sylvia");
                g._validTargets = 1;
                g._gunModel = new GameObject("Gun Model").transform;
                g._gunModel.SetParent(g.transform);
                g._pickupTo = new Vector3(0.2f, -0.2f, 0.4f);
                g._pickupAudio = Emitter(g, "Gun Pickup");
                g._shootAudio = Emitter(g, "Gun Shot");
            });
            Assert.Same(PlayerProxy.camera.transform, gun.transform.parent);
            Assert.True(gun._pickupAudio.IsPlaying());

            Run("mouse 0");
            Assert.False(gun._shootAudio.IsPlaying());
            Run("wait 0.3");
            Assert.Equal(gun._pickupTo, gun._gunModel.localPosition);

            Run("mouse 0");
            Assert.True(Sting(AM.Audio.Sting.A4D3ShootKara).IsPlaying());
            Assert.True(gun._shootAudio.IsPlaying());

            Run("look 45 0");
            Run("wait 0.3");
            gun._shootAudio.Stop();
            Run("mouse 0");
            Assert.False(gun._shootAudio.IsPlaying() || gun._wallDust.isPlaying);
            Run("wait 1");
            Run("mouse 0");
            Assert.True(gun._shootAudio.IsPlaying() && gun._wallDust.isPlaying);
            Assert.Equal(wall.transform.position.x - 0.1f, gun._wallDust.transform.position.x, 2);
            Assert.True(Vector3.Angle(Vector3.left, gun._wallDust.transform.forward) < 1);
        }

        [Fact]
        public void DemoInteractivesPushForwardAndHold()
        {
            StartDay("1.2");
            PushExample push = null;
            Interactive_OneState box = PlayerTests.Interactive("Push Box", new Vector3(0, 1.5f, 1.2f), () => push.ToggleMaterial());
            push = box.gameObject.AddComponent<PushExample>();
            push._OnMat = Mat("On");
            push._OffMat = Mat("Off");
            Renderer renderer = box.GetComponent<Renderer>();

            Run("wait 0.5");
            Run("mouse 0");
            Assert.Equal("On (Instance)", renderer.material.name);

            // A remote to the left forwards its use to the box, and can be used again.
            Interactive_Remote remote = Place<Interactive_Remote>("Remote", r =>
            {
                r.transform.position = new Vector3(-1.2f, 1.5f, 0);
                r.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
                r._target = box;
            });
            Run("look -45 0");
            Run("wait 0.5");
            Run("mouse 0");
            Run("wait 0.5");
            Assert.Equal("Off (Instance)", renderer.material.name);
            Run("mouse 0");
            Run("wait 0.5");
            Assert.Equal("On (Instance)", renderer.material.name);
            Assert.False(remote.interactive.inUse);

            // Held for 1.25 s the holdable turns half round; let go it turns back, and holding again stops that.
            HoldExample hold = Place<HoldExample>("Holdable", _ => { });
            for (float t = 0; t < 1.3f; t += Session.Frame)
            {
                hold.DoRotation();
                Session.Step(1);
            }
            Assert.Equal(179.9f, hold.transform.eulerAngles.y, 1);
            hold.DoResetRotation();
            Run("wait 0.6");
            Assert.Equal(0f, Quaternion.Angle(Quaternion.identity, hold.transform.rotation), 1);
            hold.DoRotation();
            hold.DoResetRotation();
            Run("wait 0.1");
            hold.DoRotation();
            float angle = hold.transform.eulerAngles.y;
            Run("wait 0.5");
            Assert.Equal(angle, hold.transform.eulerAngles.y, 3);
            Assert.Empty(errors);
        }

        [Fact]
        public void PassthroughsActOnTheRiseOfTheirAnimatedFlags()
        {
            DoorPassthrough door = Place<DoorPassthrough>("Door", d =>
            {
                d._openEmitter = Emitter(d, "Door Open");
                d._closeEmitter = Emitter(d, "Door Close");
            });
            door._open = true;
            Run("wait 0.1");
            Assert.True(door._openEmitter.IsPlaying());
            door._openEmitter.Stop();
            Run("wait 0.1");
            Assert.False(door._openEmitter.IsPlaying());
            door._open = false;
            door._close = true;
            Run("wait 0.1");
            Assert.True(door._closeEmitter.IsPlaying());

            KeypadPassthrough keypad = Place<KeypadPassthrough>("Keypad", k =>
            {
                k._baseMaterial = Mat("Base");
                k._activateMaterial = Mat("Activate");
                k._errorMaterial = Mat("Error");
                k._errorEmitter = Emitter(k, "Keypad Error");
            });
            keypad._activate = keypad._error = true;
            Run("wait 0");
            Assert.Same(keypad._activateMaterial, keypad._activateLight.sharedMaterial);
            Assert.False(keypad._errorEmitter.IsPlaying());
            Run("wait 0");
            Assert.True(keypad._errorEmitter.IsPlaying());
            Assert.Same(keypad._errorMaterial, keypad._errorLight.sharedMaterial);
            keypad._activate = keypad._error = false;
            Run("wait 0.1");
            Assert.Same(keypad._baseMaterial, keypad._activateLight.sharedMaterial);
            Assert.Same(keypad._baseMaterial, keypad._errorLight.sharedMaterial);

            RenderSettings.skybox = Mat("Sky");
            DoomPassthrough doom = Place<DoomPassthrough>("Doom", d =>
            {
                d._sunSize = 0.3f;
                d._sunColor = Color.red;
            });
            Run("wait 0.1");
            Assert.Equal(0f, RenderSettings.skybox.GetFloat("_SunSize"));
            doom._isActive = true;
            Run("wait 0.1");
            Assert.Equal(0.3f, RenderSettings.skybox.GetFloat("_SunSize"));
            Assert.Equal(Color.red, RenderSettings.skybox.GetColor("_Night"));
        }

        [Fact]
        public void FredMovesAndTheAnimatorBridgeSetsCachedParameters()
        {
            FredScript fred = Place<FredScript>("Fred", f => f._newPosition = new Vector3(1, 2, 3));
            fred.TriggerFred();
            Assert.Equal(new Vector3(1, 2, 3), fred.transform.position);

            Place<AnimatorBridge>("Animator Bridge", b => b._animatorHashes = new[] { new AnimatorBridge.HashCache { text = "Wave" }, new AnimatorBridge.HashCache { text = "Speed" } });
            CharacterProxy npc = Place<CharacterProxy>("NPC", _ => { });
            AnimatorBridge.SetTrigger(npc, 0);
            AnimatorBridge.SetBool(npc, 0, true);
            AnimatorBridge.SetFloat(npc, 1, 0.5f);
            AnimatorBridge.SetInteger(npc, 1, 3);
            Run("wait 0.1");
            Assert.True(npc._animator.GetCurrentAnimatorStateInfo(0).IsName("Wave"));
            Assert.True(npc._animator.GetBool("Wave"));
            Assert.Equal(0.5f, npc._animator.GetFloat("Speed"));
            Assert.Equal(3, npc._animator.GetInteger("Speed"));
            // An animator that is not shown is left alone.
            npc._animator.gameObject.SetActive(false);
            AnimatorBridge.SetBool(npc, 0, false);
            Assert.True(npc._animator.GetBool("Wave"));
        }

        [Fact]
        public void CakesliceOutlinesRegisterWithTheCameraAndTheDemoKeysToggleAndSwitch()
        {
            StartDay("1.2");
            Camera camera = Place<Camera>("Demo Camera", _ => { });
            OutlineEffect effect = camera.gameObject.AddComponent<OutlineEffect>();
            camera.gameObject.AddComponent<OutlineAnimation>();
            FieldInfo registered = typeof(OutlineEffect).GetField("outlines", BindingFlags.Instance | BindingFlags.NonPublic);
            List<MonoBehaviour> outlines = (List<MonoBehaviour>)registered.GetValue(effect);

            GameObject ball = new GameObject("Ball");
            MeshRenderer renderer = ball.AddComponent<MeshRenderer>();
            renderer.sharedMaterials = new[] { Mat("A"), Mat("B") };
            Outline outline = ball.AddComponent<Outline>();
            ball.AddComponent<cakeslice.Toggle>();
            ball.AddComponent<Rotate>();
            MaterialSwitcher switcher = ball.AddComponent<MaterialSwitcher>();
            switcher.index = 1;
            switcher.target = Mat("C");
            Assert.Contains(outline, outlines);
            Assert.Same(renderer, outline.Renderer);

            Run("key K");
            Assert.DoesNotContain(outline, outlines);
            Run("key K");
            Assert.Contains(outline, outlines);

            Run("key M");
            Assert.Same(switcher.target, renderer.sharedMaterials[1]);

            // The line fades at one unit a second and the ball turns 20 degrees a second.
            float alpha = effect.lineColor0.a;
            float turn = ball.transform.eulerAngles.y;
            Run("wait 0.5");
            Assert.Equal(0.5f, Mathf.Abs(alpha - effect.lineColor0.a), 1);
            Assert.Equal(10f, Mathf.DeltaAngle(turn, ball.transform.eulerAngles.y), 0);
        }
    }
}
