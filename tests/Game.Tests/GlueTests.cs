/*
 * Builds by hand the components that only scene, animation or timeline events call, then calls
 * them as those callers would and checks the effects. Place creates each object inactive with its
 * components, so the test can set fields first. Wake then fills the remaining references through
 * Wiring.Fill and activates the objects, so they wake with every field set, and steps two frames.
 * The tests cover the audio bridges and batches, their replacement after destruction,
 * EventBridge's event strings, the screen shake and ghost sheet, and the response keys with the
 * dialogue glue. Each test ends by checking that no exception was logged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AM;
using AM.Audio;
using AM.Character;
using AM.UI;
using AM.Utilities;
using BezierSolution;
using FMODUnity;
using Host;
using PixelCrushers;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using ZALBERIO.Ecosystem;

namespace Game.Tests
{
    /// <summary>
    /// The pieces only scene events, animation events or timeline signals call (jobs 32, 34, 35),
    /// placed as a scene file would place them and called as their caller would.
    /// </summary>
    public class GlueTests : GameTest
    {
        /// <summary>An inactive object with the components added, so their values are set before it wakes.</summary>
        static GameObject Place(string name, params Type[] components)
        {
            // The object is deactivated before any component is added, so AddComponent does not
            // run Awake on an object whose fields are not yet set.
            GameObject go = new GameObject(name);
            go.SetActive(false);
            foreach (Type t in components)
                go.AddComponent(t);
            return go;
        }

        /// <summary>Fills the rest as the scene would, then wakes the object and runs its first frame.</summary>
        static void Wake(params GameObject[] objects)
        {
            // Fill runs before activation, so the filled references exist when the objects wake.
            // The two steps let the first frames run before the caller asserts.
            Wiring.Fill(objects);
            foreach (GameObject go in objects)
                go.SetActive(true);
            Session.Step(2);
        }

        static StudioEventEmitter Emitter(string name, string path)
        {
            StudioEventEmitter emitter = Place(name, typeof(StudioEventEmitter)).GetComponent<StudioEventEmitter>();
            emitter.Event = path;
            return emitter;
        }

        /// <summary>Job 32 (and 31's StingBridge): the audio bridges a scene event, a marker or the player drives.</summary>
        [Fact]
        public void AudioBridgesPlayTheirEmittersAndFollowThePlayer()
        {
            NewGame();

            GameObject stingBridge = Place("Sting Bridge", typeof(StingBridge));
            StudioEventEmitter named = Emitter("Glue Whoosh", "event:/Glue/Whoosh");
            named.gameObject.AddComponent<EventEmitterBridge>();
            StudioEventEmitter on = Emitter("Batch On", "event:/Glue/On");
            // This emitter is disabled and set to play on enable, so only the batch's enable list
            // can start it.
            on.PlayEvent = EmitterGameEvent.ObjectEnable;
            on.enabled = false;
            StudioEventEmitter off = Emitter("Batch Off", "event:/Glue/Off");
            // This emitter stops on disable and is started by hand after Wake, so the batch's
            // disable list has to stop it.
            off.StopEvent = EmitterGameEvent.ObjectDisable;
            EventEmitterBatchContainer container = Place("Glue Batches", typeof(EventEmitterBatchContainer)).GetComponent<EventEmitterBatchContainer>();
            container.batches.Add(new EventEmitterBatchContainer.EmitterBatch { name = "Night", enable = { on }, disable = { off } });
            // The marker proxy type is fetched by its full name from the assembly that holds
            // Stings.
            Type proxyType = typeof(Stings).Assembly.GetType("AM.Audio.FMODMarkerSignalProxy");
            GameObject marker = Place("Marker Proxy", proxyType);
            Wake(stingBridge, named.gameObject, on.gameObject, off.gameObject, container.gameObject, marker);
            off.Play();

            // StingBridge: a scene event's Play/Stop reach the sting table.
            StudioEventEmitter jump = StingManager.instance._audioStings.First(a => a.sting == Sting.Jump).eventEmitters[0];
            stingBridge.GetComponent<StingBridge>().Play(Sting.Jump);
            Assert.True(jump.IsPlaying());
            stingBridge.GetComponent<StingBridge>().Stop(Sting.Jump);
            Assert.False(jump.IsPlaying());

            // EventEmitterBridge: found by its object's name, moved, then played.
            EventEmitterBridge.FindAndPlay("Glue Whoosh", new Vector3(4, 5, 6));
            Assert.True(named.IsPlaying());
            Assert.Equal(new Vector3(4, 5, 6), named.transform.position);

            // EventEmitterBatchContainer: the batch's enable list starts, its disable list stops.
            EventEmitterBatchContainer.ActivateBatch("Glue Batches", "Night");
            Assert.True(on.IsPlaying());
            Assert.False(off.IsPlaying());

            // FMODMarkerSignalProxy: its composition's instance hears a timeline marker.
            StudioEventEmitter composition = marker.transform.Find("eventEmitter").GetComponent<StudioEventEmitter>();
            composition.Event = "event:/Glue/Composition";
            composition.Play();
            log.Clear();
            Assert.True(RuntimeManager.FireTimelineMarker(composition.EventInstance, "Chorus"));
            Assert.Contains("Redundant Bolt signal being called", log);
            Assert.False(RuntimeManager.FireTimelineMarker(named.EventInstance, "Chorus"));

            // RailAudioEmitter: its emitter sits on the spline point nearest the player.
            Vector3 player = PlayerProxy.motor.transform.position;
            GameObject rail = Place("Rail", typeof(BezierSpline));
            foreach (float x in new[] { -10f, 10f })
            {
                GameObject point = new GameObject("Point " + x, typeof(BezierPoint));
                point.transform.SetParent(rail.transform, false);
                point.transform.position = player + new Vector3(x, 0, 3);
            }
            GameObject railEmitter = Place("Rail Emitter", typeof(RailAudioEmitter), typeof(StudioEventEmitter));
            railEmitter.GetComponent<RailAudioEmitter>()._bezierSpline = rail.GetComponent<BezierSpline>();
            railEmitter.GetComponent<RailAudioEmitter>()._eventEmitter = railEmitter.GetComponent<StudioEventEmitter>();
            Wake(rail, railEmitter);
            Assert.True(Vector3.Distance(player + new Vector3(0, 0, 3), railEmitter.transform.position) < 0.05f);
            Assert.Empty(errors);
        }

        /// <summary>Job 32: a named emitter and a batch container destroyed with their scene give way to the ones that replace them.</summary>
        [Fact]
        public void ReplacedBridgesAndBatchesPlayTheNewEmitters()
        {
            // Two rounds build an emitter, a batch container and a batch with the same names. The
            // first round's emitter and container are destroyed, and a frame passes so Destroy
            // takes effect, before the second round. Lookups by name must then reach only the
            // second set.
            StudioEventEmitter[] named = new StudioEventEmitter[2];
            StudioEventEmitter[] on = new StudioEventEmitter[2];
            for (int i = 0; i < 2; i++)
            {
                named[i] = Emitter("Glue Whoosh", "event:/Glue/Whoosh");
                named[i].gameObject.AddComponent<EventEmitterBridge>();
                on[i] = Emitter("Batch On", "event:/Glue/On");
                on[i].PlayEvent = EmitterGameEvent.ObjectEnable;
                on[i].enabled = false;
                EventEmitterBatchContainer container = Place("Glue Batches", typeof(EventEmitterBatchContainer)).GetComponent<EventEmitterBatchContainer>();
                container.batches.Add(new EventEmitterBatchContainer.EmitterBatch { name = "Night", enable = { on[i] } });
                Wake(named[i].gameObject, on[i].gameObject, container.gameObject);
                if (i == 0)
                {
                    UnityEngine.Object.Destroy(named[0].gameObject);
                    UnityEngine.Object.Destroy(container.gameObject);
                    Session.Step(1);
                }
            }

            // FindAndPlay without a position, and ActivateBatch, must now play the second round's
            // emitters.
            EventEmitterBridge.FindAndPlay("Glue Whoosh");
            Assert.True(named[1].IsPlaying());
            EventEmitterBatchContainer.ActivateBatch("Glue Batches", "Night");
            Assert.True(on[1].IsPlaying());
            Assert.Empty(errors);
        }

        /// <summary>Job 32: the console's Events.SetLogging and EventBridge.CallBoltEvent's parse and lookup.</summary>
        [Fact]
        public void CallBoltEventFindsItsObjectAndLogsWhenLoggingIsOn()
        {
            NewGame();
            GameObject bridge = Place("Event Bridge", typeof(EventBridge));
            // Glue Door has no components; it only needs to be found by its name.
            GameObject target = Place("Glue Door");
            Wake(bridge, target);

            Run("Events.SetLogging true");
            Assert.True(EventBridge.logEvents);
            // A string is "object,event", and further comma parts are allowed. With logging on,
            // the event name is logged. An unknown object logs that it cannot be located, and a
            // string with no event part logs a "Cannot call bolt event" line.
            bridge.GetComponent<EventBridge>().CallBoltEvent("Glue Door,Open,fast");
            Assert.Contains("Event Log: Open", log);
            bridge.GetComponent<EventBridge>().CallBoltEvent("Nowhere,Open");
            Assert.Contains("Unable to locate GameObject with name Nowhere", log);
            bridge.GetComponent<EventBridge>().CallBoltEvent("Glue Door");
            Assert.Contains(log, l => l.StartsWith("Cannot call bolt event"));

            Run("Events.SetLogging false");
            // The log is cleared after logging is turned off, so earlier "Event Log" lines cannot
            // count; a valid call now logs none.
            log.Clear();
            bridge.GetComponent<EventBridge>().CallBoltEvent("Glue Door,Close");
            Assert.DoesNotContain("Event Log: Close", log);
            Assert.Empty(errors);
        }

        /// <summary>Job 34: Screenshake shakes its camera and puts it back; GhostSheet faces the player and flips meshes.</summary>
        [Fact]
        public void ScreenshakeAndGhostSheetMoveTheirObjects()
        {
            NewGame();
            // A plain camera at (1, 2, 3) with the shake active. After Wake's frames it sits 0.07
            // from its start, to three decimals, and disabling the component puts it back exactly.
            GameObject camera = new GameObject("Shake Camera");
            camera.transform.position = new Vector3(1, 2, 3);
            GameObject shaker = Place("Screenshake", typeof(Screenshake));
            shaker.GetComponent<Screenshake>()._targetCamera = camera.transform;
            shaker.GetComponent<Screenshake>()._isActive = true;

            Vector3 player = PlayerProxy.motor.transform.position;
            GameObject ghost = Place("Ghost Sheet", typeof(MeshFilter), typeof(GhostSheet));
            // The ghost is 3 units along +x from the player and 1 unit up. Its forward must equal
            // Vector3.left, so facing the player ignores the 1-unit height difference.
            ghost.transform.position = player + new Vector3(3, 1, 0);
            GhostSheet sheet = ghost.GetComponent<GhostSheet>();
            // Five named meshes. After 0.2 s the filter holds the next mesh in order, wrapping
            // from index 4 back to 0.
            sheet._meshes = Enumerable.Range(0, 5).Select(i => new Mesh { name = "Sheet " + i }).ToArray();
            sheet._meshFilter = ghost.GetComponent<MeshFilter>();
            Wake(shaker, ghost);

            Assert.Equal(0.07f, Vector3.Distance(new Vector3(1, 2, 3), camera.transform.position), 3);
            shaker.GetComponent<Screenshake>().enabled = false;
            Assert.Equal(new Vector3(1, 2, 3), camera.transform.position);

            Assert.True(Vector3.Distance(Vector3.left, ghost.transform.forward) < 0.001f);
            int first = Array.IndexOf(sheet._meshes, sheet._meshFilter.sharedMesh);
            Wait(0.2f);
            Assert.Same(sheet._meshes[(first + 1) % 5], sheet._meshFilter.sharedMesh);
            Assert.Empty(errors);
        }

        /// <summary>Job 35: a response key clicks its button once, with its animator and sound; avatar shakes; quest and push/pull scores.</summary>
        [Fact]
        public void ResponseKeyClicksItsButtonAndDialogueGlueReachesItsTargets()
        {
            NewGame();
            GameObject response = Place("Response 1", typeof(Button), typeof(Animator), typeof(UIButtonKeyTrigger));
            UIButtonKeyTrigger key = response.GetComponent<UIButtonKeyTrigger>();
            key.optionID = 1;
            key._animator = response.GetComponent<Animator>();
            int clicks = 0;
            response.GetComponent<Button>().onClick.AddListener(() => clicks++);
            // Fill runs once before Wake, so the audio proxy already exists and its
            // select-response event can be set; Wake fills again before activation.
            Wiring.Fill(new[] { response });
            key._audioProxy._selectResponse.Event = "event:/UI/Select Response";
            Wake(response);

            // Alpha2 belongs to another option and clicks nothing. Alpha1 clicks once, sets the
            // animator's Input ID to 1 and plays the select sound. A repeat press two frames later
            // adds no click.
            Run("key Alpha2");
            Assert.Equal(0, clicks);
            Run("key Alpha1");
            Assert.Equal(1, clicks);
            Assert.Equal(1, key._animator.GetInteger("Input ID"));
            Assert.True(key._audioProxy._selectResponse.IsPlaying());
            Session.Step(2);
            Run("key Alpha1");
            Assert.Equal(1, clicks);

            // CharacterAvatarCommandPassthrough: an animation event shakes the HUD avatar, which comes back to rest.
            GameObject passthrough = Place("Avatar Commands", typeof(CharacterAvatarCommandPassthrough));
            Wake(passthrough);
            Transform avatar = UnityEngine.Object.FindObjectOfType<DialogueCharacterAvatar>()._avatar.transform;
            Vector3 rest = avatar.localPosition;
            // Shake2 moves the HUD avatar off its rest position by the next frame, and after 0.5 s
            // it is back exactly at rest.
            passthrough.GetComponent<CharacterAvatarCommandPassthrough>().Shake2();
            Session.Step(1);
            Assert.NotEqual(rest, avatar.localPosition);
            Wait(0.5f);
            Assert.Equal(rest, avatar.localPosition);

            QuestLog.SetQuestState("Glue Quest", QuestState.Success);
            // FetchQuestState returns the state the quest log holds.
            Assert.Equal(QuestState.Success, DialogueHooks.FetchQuestState("Glue Quest"));

            // PushPullProxy: scores land in the dialogue variables; relative tests subtract the other score.
            GameObject ecosystem = Place("Push Pull", typeof(PushPullProxy));
            Wake(ecosystem);
            PushPullProxy proxy = ecosystem.GetComponent<PushPullProxy>();
            // Push 5 and pull 3: relative push is 5 − 3 = 2, which passes Medium but not High,
            // while isolated push 5 passes High. Relative pull, 3 − 5 = −2, fails even None, while
            // isolated pull 3 passes High.
            proxy.SendPush(5);
            proxy.SendPull(3);
            Assert.Equal(5, DialogueLua.GetVariable("Ecosystem_Push").asInt);
            Assert.True(proxy.TestPush(PushPullStatus.Medium));
            Assert.False(proxy.TestPush(PushPullStatus.High));
            Assert.True(proxy.TestPushIsolated(PushPullStatus.High));
            Assert.False(proxy.TestPull(PushPullStatus.None));
            Assert.True(proxy.TestPullIsolated(PushPullStatus.High));
            Assert.Empty(errors);
        }
    }
}
