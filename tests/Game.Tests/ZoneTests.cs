using AM.Audio;
using AM.Bespoke;
using AM.DaySystem;
using AM.Utilities;
using FMODUnity;
using Host;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

namespace Game.Tests
{
    public class ZoneTests : GameTest
    {
        static float Z => PlayerProxy.motor.transform.position.z;

        static GameObject Thing(string zone, string name = null)
        {
            Transform t = GameObject.Find(zone).transform;
            return name == null ? t.gameObject : t.Find(name).gameObject;
        }

        static bool Playing(string zone, string emitter)
        {
            return Thing(zone, emitter).GetComponent<StudioEventEmitter>().IsPlaying();
        }

        /// <summary>The player walks forward (W held) until past z.</summary>
        static void WalkTo(float z)
        {
            Input.SetKey(KeyCode.W, true);
            WaitUntil(() => Z >= z);
            Input.SetKey(KeyCode.W, false);
            Wait(0.1f);
        }

        /// <summary>The player is put at z, as a jump puts it, for one frame, so the zones there hear it enter or leave.</summary>
        static void StandAt(float z)
        {
            PlayerProxy.motor.SetLocation(new Vector3(0, 0, z));
            Session.Step(1);
        }

        /// <summary>Job 33: the walk through the zones ahead of day 1.2's spawn, each to its effect, then the day's reset.</summary>
        [Fact]
        public void WalkingThroughTheZones()
        {
            StartDay("1.2");
            PostProcessVolume volumeA = Thing("Fog A").GetComponent<PostProcessVolume>();
            PostProcessVolume volumeB = Thing("Fog B").GetComponent<PostProcessVolume>();
            WalkTo(4);
            Wait(1.2f);
            Assert.Equal(Color.red, RenderSettings.fogColor);
            Assert.Equal(1, volumeA.weight);
            WalkTo(8.5f); // into B, then out of A: B has taken over and keeps its fog
            Wait(1.2f);
            Assert.Equal(Color.blue, RenderSettings.fogColor);
            Assert.Equal(40, RenderSettings.fogEndDistance);
            Assert.Equal(0.8f, PlayerProxy.cameraProxy._aura.frustum.settings.density, 3);
            Assert.Equal((0f, 1f), (volumeA.weight, volumeB.weight));

            WalkTo(11.5f); // out of B, into the lights
            Wait(1.2f);
            Assert.Equal(DefaultEffectsContainer.fogColor, RenderSettings.fogColor);
            Assert.False(volumeB.enabled);
            Light lantern = Thing("Lights", "Lantern").GetComponent<Light>();
            Assert.True(lantern.gameObject.activeSelf);
            Assert.Equal(2, lantern.intensity);
            WalkTo(13.5f); // out of the lights, into the sun's shade
            Wait(1.2f);
            Assert.False(lantern.gameObject.activeSelf);
            Assert.False(Thing("Sun").GetComponent<SunControlTrigger>()._sunLight.enabled);

            WalkTo(16.5f); // both ambience zones
            Assert.True(Playing("Pool Ambience", "Pool Ambience Emitter"));
            WalkTo(19.3f); // out of both, into the indoors snapshot: the ambience stops after its delay
            Assert.True(Playing("Pool Ambience", "Pool Ambience Emitter"));
            Wait(1.2f);
            Assert.False(Playing("Pool Ambience", "Pool Ambience Emitter"));
            Assert.True(Playing("Indoors", "Indoors Snapshot"));
            WalkTo(21.3f);
            Assert.True(Playing("Outdoors", "Outdoors Snapshot"));
            Assert.False(Playing("Indoors", "Indoors Snapshot"));

            WalkTo(23.2f); // in the doorway
            Assert.True(Thing("Doorway", "Doorway Lamp").activeSelf);
            Assert.True(Thing("Doorway", "Portal").GetComponent<OcclusionPortal>().open);
            Assert.True(Thing("Doorway", "Room Detail").activeSelf);
            Assert.False(Thing("Doorway", "Room Impostor").activeSelf);
            Assert.True(StingManager.instance._audioStings[(int)Sting.A3D2MSpaceMotif].eventEmitters[0].IsPlaying());
            WalkTo(24.5f); // through it
            Assert.False(Thing("Doorway", "Doorway Lamp").activeSelf);
            Assert.True(Thing("Doorway", "Doorway Bell").activeSelf);
            Assert.False(Thing("Doorway", "Portal").GetComponent<OcclusionPortal>().open);
            Assert.True(Thing("Doorway", "Room Impostor").activeSelf);
            Assert.False(StingManager.instance._audioStings[(int)Sting.A3D2MSpaceMotif].eventEmitters[0].IsPlaying());

            WalkTo(26); // the jump to its target's interaction, then the second jump, then the concierge's
            WaitUntil(() => Z > 39.9f && !PlayerProxy.motor.freeze, 3);
            WalkTo(42.1f);
            WaitUntil(() => Z > 59.9f && !PlayerProxy.motor.freeze, 3);
            WalkTo(62.1f);
            WaitUntil(() => Z > 79.9f, 5);
            Assert.Null(GameObject.Find("Concierge Jump"));

            Run("DayManager.SetDay 1.2"); // the day's start resets the zones
            Assert.False(Playing("Outdoors", "Outdoors Snapshot"));
            Assert.Null(ExclusiveSnapshotTrigger.currentEventEmitter);
            Assert.False(volumeA.enabled);
            Assert.Empty(errors);
        }

        /// <summary>Exit to Menu unloads the zones; after Continue, a day start resets only the new scene's zones, which still set their fog.</summary>
        [Fact]
        public void ZonesAfterExitToMenuAndContinue()
        {
            StartDay("1.2");
            Run("key Escape");
            Wait(1);
            Run("click Exit to Menu");
            Wait(4);
            Run("click Continue");
            Wait(8);
            Run("DayManager.SetDay 1.2");
            Wait(6);
            Assert.DoesNotContain(log, l => l.StartsWith("Coroutine couldn't be started"));
            WalkTo(4);
            Wait(1.2f);
            Assert.Equal(Color.red, RenderSettings.fogColor);
        }

        /// <summary>A day start, or another zone taking over, cuts a fade and its queued change short; the zones still queue the next change.</summary>
        [Fact]
        public void ZonesQueueChangesAfterAFadeIsCutShort()
        {
            StartDay("1.2");
            LightControlTrigger lights = Thing("Lights").GetComponent<LightControlTrigger>();
            Light sun = Thing("Sun").GetComponent<SunControlTrigger>()._sunLight;
            // Fog A, the lights and the sun, each entered and left within its fade.
            float[] pass = { 5, 0, 11.5f, 0, 13.5f, 0 };
            foreach (float z in pass)
                StandAt(z);
            Run("DayManager.SetDay 1.2");
            Wait(6);
            foreach (float z in pass)
                StandAt(z);
            Wait(3.5f);
            Assert.Equal(DefaultEffectsContainer.fogColor, RenderSettings.fogColor);
            Assert.False(lights._lights[0].gameObject.activeSelf);
            Assert.True(sun.enabled);

            // Fog B takes over while A's hide is queued; A's next hide is queued still.
            foreach (float z in new[] { 5, 0, 8.5f })
                StandAt(z);
            Wait(1.2f);
            StandAt(0);
            Wait(1.2f);
            StandAt(5);
            StandAt(0);
            Wait(2.5f);
            Assert.Equal(DefaultEffectsContainer.fogColor, RenderSettings.fogColor);

            // A day start inside a hide-on-enter light zone brings its lights back at full.
            lights._enterIsHide = true;
            Run("DayManager.SetDay 1.2");
            Wait(6);
            StandAt(11.5f);
            Wait(1.2f);
            Assert.False(lights._lights[0].gameObject.activeSelf);
            Run("DayManager.SetDay 1.2");
            Assert.True(lights._lights[0].gameObject.activeSelf);
            Assert.Equal(2, lights._lights[0].intensity);
            Assert.Empty(errors);
        }

        /// <summary>Job 34: day 4.1's concierge lamps, the pool flits and their sequence, the ritual's throb.</summary>
        [Fact]
        public void LightsAndFlitsOfTheRitualDay()
        {
            StartDay("4.1");
            DynamicLight lamps = ConciergeLights.instance._dynamicLight;
            Assert.True(lamps._lights[0].gameObject.activeSelf);
            Assert.Equal(lamps._onMaterial, lamps._lightRenderers[0].sharedMaterials[1]);
            Assert.True(StingManager.instance._audioStings[(int)Sting.ConciergeLightOn].eventEmitters[0].IsPlaying());

            DayA4D1 day = Object.FindObjectOfType<DayA4D1>();
            A4D1Flits flits = day._flitSetpiece;
            Run("Day.A4D1.BeginLookForHarold");
            WaitUntil(() => flits._sylvia.gameObject.activeSelf, 1);
            Assert.Contains(flits._sylvia.transform.position.z - day._wakeupMount.position.z, new[] { 6f, 8f });
            // The sequence follows the running flit and its wait (6-8 s); its own flit ends it 0.25 s later.
            Run("Day.A4D1.BeginFlits");
            WaitUntil(() => !flits.gameObject.activeInHierarchy, 13);
            Assert.True(StingManager.instance._audioStings[(int)Sting.A4D1PoolFlitEnd].eventEmitters[0].IsPlaying());

            Run("Day.A4D1.MoveToGovernor");
            Light ritual = day._ritual.GetComponent<RitualThrob>()._lights[0];
            float first = ritual.intensity;
            Wait(0.5f);
            Assert.InRange(ritual.intensity, 0.6f, 3);
            Assert.NotEqual(first, ritual.intensity);
            Assert.Empty(errors);
        }
    }
}
