/*
 * Drives the game through story days 4.1, 4.2, 4.3, 5.1, 5.2 and 7.1, one test per day, each
 * started with GameTest's StartDay, which boots a new game and sets the day from the console. Each
 * test finds the scene's day component with Day. It then moves the story on by running console
 * commands named after the day and step, by calling the day component's methods directly, or by
 * reading conversations with Talk. After each step it checks object activity, positions, stings,
 * Lua variables and quest states. The steps must run in story order, because each one checks state
 * that the earlier steps set, and every test ends with NoErrors.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AM.Audio;
using AM.DaySystem;
using AM.UI;
using AM.Utilities;
using PixelCrushers.DialogueSystem;
using UnityEngine;
using Object = UnityEngine.Object;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Story days 4.1 to 7.1: each day started from the console, its steps run from their console commands, or called
    /// as the scene's trigger, interactive or dialogue event calls them, to the end of the day.
    /// </summary>
    public class DaysA4A7Tests : GameTest
    {
        /// <summary>
        /// Returns the first loaded component of the day type; FindObjectOfType gives null when
        /// none is loaded, so the later field reads would throw rather than fail an assertion.
        /// </summary>
        static T Day<T>() where T : Day
        {
            return Object.FindObjectOfType<T>();
        }

        /// <summary>
        /// Treats two positions as the same when they are less than 0.01 units apart, so a teleport
        /// onto a marker passes despite float rounding; 0.005 apart passes, 0.02 apart fails.
        /// </summary>
        static bool At(Component a, Transform b)
        {
            return Vector3.Distance(a.transform.position, b.position) < 0.01f;
        }

        /// <summary>
        /// Reads activeSelf, not activeInHierarchy, so an object switched on under an inactive
        /// parent still counts as on.
        /// </summary>
        static bool On(Component c)
        {
            return c.gameObject.activeSelf;
        }

        static bool Frozen => PlayerProxy.motor.freeze;

        /// <summary>
        /// Alpha of the dialogue avatar's canvas group; day 5.1 compares it exactly, expecting 0.3
        /// before the doom and 1 after it.
        /// </summary>
        static float Avatar => Object.FindObjectOfType<DialogueCharacterAvatar>()._canvasGroup.alpha;

        /// <summary>
        /// The blackout effect's weight, counted as 0 whenever the effect is disabled, so a weight
        /// left on a disabled effect reads as no blackout; 1 means full black.
        /// </summary>
        static float Blackout => PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled ? PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight : 0f;

        /// <summary>The conversation named starts, and the player reads it to its end.</summary>
        static void Talk(string conversation)
        {
            // Gives the conversation up to ten seconds of frames to start, because it may begin
            // some frames after the step that caused it.
            WaitUntil(() => DialogueManager.isConversationActive, 10);
            // Checks the conversation by name, so a different conversation starting here fails the
            // test.
            Assert.Equal(conversation, DialogueManager.lastConversationStarted);
            // One Return press is expected to carry the conversation to its end; the next
            // assertion fails if it is still open.
            Run("key Return");
            Assert.False(DialogueManager.isConversationActive);
        }

        void NoErrors()
        {
            // Joins the exception texts into the failure message, so a failing test shows each
            // logged exception with its stack trace.
            Assert.True(errors.Count == 0, string.Join("\n", errors));
        }

        /// <summary>
        /// Runs twice: with party true the day branches to 4.3 after the pool and stops there; with
        /// party false it goes on through the Governor and ends in 4.2.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Day41DeadHaroldPoolAndGovernor(bool party)
        {
            StartDay("4.1");
            DayA4D1 day = Day<DayA4D1>();
            // Day 4.1 is a jump day, and the Doors variable is true.
            Assert.True(DialogueLua.GetVariable("Global/Doors").asBool && DayManager.jumpDay);
            Assert.True(On(day._governorDoor) && On(day._ledger) && On(day._lobbyTentacles) && Playing(Sting.A4D1TentacleBoomers));
            // The Villa conversation is read twice, once when the day opens and again after
            // FadeToConversation.
            Talk(day._karaVillaConversation);
            Run("Day.A4D1.FadeToConversation");
            Talk(day._karaVillaConversation);
            Run("Day.A4D1.KaraToMSpace");
            Assert.True(At(day._kara, day._karaMSpaceLocation));
            Run("Day.A4D1.JumpToLobby");
            Assert.True(At(day._kara, day._karaConciergeLocation) && At(day._betty, day._bettySpawn));
            Assert.True(On(day._deadHarold) && On(day._acknowledgeHaroldTrigger) && On(day._haroldBook) && On(day._flits));

            // ShowSpotlight and FindDeadHarold are called directly, as their triggers would call
            // them. Finding Harold reseats Betty, removes the acknowledge trigger and gives Kara
            // the dead-Harold conversation.
            day.ShowSpotlight();
            Assert.True(On(day._spotlight) && !On(day._spotlightTriggers));
            day.FindDeadHarold();
            Assert.True(At(day._betty, day._bettyRelocateSeat) && !On(day._acknowledgeHaroldTrigger));
            Assert.Equal(day._karaDeadHaroldConversation, day._kara._dialogueTrigger.conversation);

            // The pool: sequenced flits keep their gap, then the setpiece ends itself.
            day._flitSetpiece._sequenceGap = 2f;
            Run("Day.A4D1.BeginFlits");
            Assert.True(On(day._deadBunk) && On(day._deadSylvia) && On(day._poolBlood) && On(day._lobbyBlood) && Playing(Sting.A4D1PoolFlitStart));
            // With a 2 s gap, the setpiece is still running at 2.5 s and its end sting is silent;
            // by 4.5 s it has switched itself off and the end sting plays.
            Wait(2.5f);
            Assert.True(On(day._flitSetpiece) && !Playing(Sting.A4D1PoolFlitEnd));
            Wait(2);
            Assert.True(!On(day._flitSetpiece) && Playing(Sting.A4D1PoolFlitEnd));
            // BunkInteract is expected to start the pool conversation, and Kara ends it standing
            // on the Sylvia spawn.
            day.BunkInteract();
            Talk(day._karaPoolConversation);
            Assert.True(At(day._kara, day._karaSylviaSpawn));

            if (party)
            {
                // GoToParty moves the day to 4.3 within 0.1 s, so the Governor half of the day is
                // skipped.
                day.GoToParty();
                Wait(0.1f);
                Assert.Equal("4.3", DayManager.currentDay);
                NoErrors();
                return;
            }

            Run("Day.A4D1.MoveToGovernor");
            // After 1.2 s the ritual, the Governor and Kara's trigger are on, and Kara stands on
            // her first relocate marker.
            Wait(1.2f);
            Assert.True(On(day._ritual) && On(day._governor) && On(day._karaGovernorConversationTrigger) && At(day._kara, day._karaGovernorRelocate));
            Run("Day.A4D1.KaraGovernorConversation");
            Talk(day._karaGovernorConversation);
            // Opening the door makes the EnterGovernor quest active and swaps the old jump trigger
            // for the Governor's; jumping in then sets the quest to Success.
            Run("Day.A4D1.OnOpenGovernorDoor");
            Assert.Equal(QuestState.Active, QuestLog.GetQuestState("A4/D1/EnterGovernor"));
            Assert.True(day._governorAnimator.enabled && On(day._governorJumpTrigger) && !On(day._oldGovernorJumpTrigger));
            Run("Day.A4D1.JumpToGovernorRoom");
            Assert.Equal(QuestState.Success, QuestLog.GetQuestState("A4/D1/EnterGovernor"));
            Assert.True(On(day._oldGovernorDoor) && !On(day._governorDoor) && !On(day._ritual) && At(day._kara, day._karaGovernorRelocate2));
            Talk(day._karaGovernorConversation);
            Run("Day.A4D1.ApproachGovernor");
            Assert.True(!On(day._kara) && On(day._mercuryDroplets) && On(day._governorShudderTrigger));
            Run("Day.A4D1.Shudder");
            // After 1.5 s the shudder has shown the mercury orbit, enabled the Governor's post
            // volume and the enter trigger, and left the animator in its GoFast state.
            Wait(1.5f);
            Assert.True(On(day._mercuryOrbit) && day._governorPostFXPassthrough._volume.enabled && On(day._governorEnterTrigger));
            Assert.True(day._governorAnimator.GetCurrentAnimatorStateInfo(0).IsName("GoFast"));

            // The walk in stops _enterDistance short of the Governor.
            day._enterTime = 1f;
            day._enterDistance = 2f;
            // The target is 6 units ahead and the stop distance is 2. With a 1 s walk, at 0.95 s
            // the player is 2 to 2.5 units from the target, almost 4 units walked, and 0.5 s later
            // the day is 4.2.
            day._enterTarget.position = PlayerProxy.motor.transform.position + new Vector3(0, 0, 6);
            Run("Day.A4D1.EnterGovernor");
            Wait(0.95f);
            Assert.InRange(Vector3.Distance(PlayerProxy.motor.transform.position, day._enterTarget.position), 2f, 2.5f);
            Wait(0.5f);
            Assert.Equal("4.2", DayManager.currentDay);
            // The tentacle sting, which has played since the day began, has stopped by the time
            // the day changes.
            Assert.False(Playing(Sting.A4D1TentacleBoomers));
            NoErrors();
        }

        [Fact]
        public void Day42FlitsHaroldStandoffAndMeal()
        {
            StartDay("4.2");
            DayA4D2 day = Day<DayA4D2>();
            // Day 4.2 opens frozen inside the flit sequence, with its sting playing.
            Assert.True(Frozen && On(day._flitSequence) && Playing(Sting.A4D2FlitsSequence));
            // Each flit shows its own post-processing stage alone.
            PostProcessingPassthrough[] posts = { day._post1, day._post2, day._post3, day._post4 };
            // For flit n, its volume must be the only one enabled and the camera must sit exactly
            // on mount n. The lambda captures n safely, because WaitUntil finishes before the loop
            // changes n.
            for (int n = 0; n < 4; n++)
            {
                WaitUntil(() => posts[n]._volume.enabled, 5);
                Assert.Single(posts, p => p._volume.enabled);
                Assert.Equal(PlayerProxy.camera.transform.position, new[] { day._cameraMount1, day._cameraMount2, day._cameraMount3, day._cameraMount4 }[n].position);
            }
            // The Harold entry setpiece switching on marks the end of the sequence: the player is
            // unfrozen, the sequence is off, all four volumes are off and the BeginHarold sting
            // has replaced the sequence sting.
            WaitUntil(() => On(day._haroldEntrySetpiece), 5);
            Assert.True(!Frozen && !On(day._flitSequence) && posts.All(p => !p._volume.enabled));
            Assert.True(!Playing(Sting.A4D2FlitsSequence) && Playing(Sting.A4D2BeginHarold));

            // The stumble, then the standoff: stepping toward Sylvia frames both, then Bunk speaks.
            Run("Day.A4D2.HaroldStumble");
            // The stumble keeps the player frozen until it releases them, with Sylvia and Bunk on
            // their standoff spawns and the standoff sting playing.
            Assert.True(On(day._stumbleSetpiece) && Frozen);
            WaitUntil(() => !Frozen, 5);
            Assert.True(At(day._sylvia, day._sylviaStandoffSpawn) && At(day._bunk, day._bunkStandoffSpawn) && Playing(Sting.A4D2Standoff));
            // Holding D for one second walks the player forward until Sylvia's standoff
            // conversation starts.
            Run("hold D 1");
            Talk(day._sylviaStandoffConversation);

            // The meal and its standoffs, from the dialogue.
            Run("Day.A4D2.StartMeal");
            Assert.True(On(day._mealSetpiece) && At(day._betty, day._bettyMealSpawn) && At(day._bunk, day._bunkMealSpawn) && At(day._sylvia, day._sylviaMealSpawn));
            // MealSitdown, Standoff1Start and Standoff3Kara are called directly, as the dialogue's
            // events would call them; each is followed by the conversation it opens and the
            // positions it sets.
            day.MealSitdown();
            Talk(day._mealConvo);
            day.Standoff1Start();
            Talk(day._standoff1Convo);
            Assert.True(At(day._bunk, day._standoff1Bunk) && At(day._sylvia, day._standoff1Sylvia));
            day.Standoff3Kara();
            Talk(day._standoff3Convo);
            Assert.True(At(day._kara, day._standoff3Kara));

            // Becoming Harold goes to black.
            Run("Day.A4D2.EnterHarold");
            // Both Harold animators run with the approach sting; within 3 s the after sting plays
            // and the blackout weight is exactly 1.
            Assert.True(day._approachAnimator.enabled && day._entryAnimator.enabled && Playing(Sting.A4D2ApproachHarold));
            WaitUntil(() => Playing(Sting.A4D2AfterHarold), 3);
            Assert.Equal(1f, Blackout);
            Run("Day.A4D2.EndDay");
            Assert.Equal("4.3", DayManager.currentDay);
            NoErrors();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Day43PartyGunAndDrowning(bool sitDown)
        {
            StartDay("4.3");
            // Turns on event display, so the day's event calls appear in the log as "Calling: ..."
            // lines, which later checks search for.
            Run("Debug.ShowEvents true");
            DayA4D3 day = Day<DayA4D3>();
            // Unlike 4.1, this is not a jump day, but Doors is still true.
            Assert.True(DialogueLua.GetVariable("Global/Doors").asBool && !DayManager.jumpDay);
            Assert.True(On(day._gunCollectible) && !On(day._lobbyJumps) && !On(day._exteriorJumps) && On(day._ledger) && On(day._corridorDoors));
            Assert.True(!On(day._oldElevatorPanel) && On(day._elevatorTopPanel) && On(day._elevatorBottomPanel) && On(day._partySetpiece));
            Assert.True(At(day._betty, day._bettyPartyRelocate) && Playing(Sting.A4D3PartyDayStart) && Playing(Sting.A4D3PartyStart));
            Run("Day.A4D3.OpenPartyDoor");
            Run("Day.A4D3.BettyOffersDrinks");
            Run("Day.A4D3.TakeDrink");
            Assert.True(On(day._partyDrink) && On(day._partySitdownTrigger) && Playing(Sting.A4D3PartyDoorOpen) && Playing(Sting.A4D3PartyTakeDrink));
            if (sitDown)
            {
                Run("Day.A4D3.SitDown");
                Wait(1.2f);
                // After 1.2 s the sitdown animator has put the camera exactly on its target with
                // the player frozen. Within 3 s more the day becomes 5.1, with the animator in
                // Beach and the party sting stopped.
                Assert.True(Frozen && day._sitdownAnimator.enabled && PlayerProxy.camera.transform.position == day._sitdownTarget.position);
                WaitUntil(() => DayManager.currentDay == "5.1", 3);
                Assert.True(day._sitdownAnimator.GetCurrentAnimatorStateInfo(0).IsName("Beach") && !Playing(Sting.A4D3PartyStart));
                NoErrors();
                return;
            }
            // Two NewGhostLine calls leave GhostLine at 2, and each one logs its event call.
            day.NewGhostLine();
            day.NewGhostLine();
            Assert.Equal(2, DialogueLua.GetVariable("A4/D3/GhostLine").asInt);
            Assert.Contains("Calling: A4/D3/NewGhostLine", log);

            Run("Day.A4D3.GoDown");
            // GoDown freezes the player under full blackout. After 5.7 s control and sight are
            // back, and the player matches the bottom spawn in z only.
            Assert.True(Frozen && Blackout == 1f && log.Contains("Calling: A4/D3/GoDown"));
            Wait(5.7f);
            Assert.True(!Frozen && Blackout == 0f && Mathf.Abs(PlayerProxy.motor.transform.position.z - day._elevatorBottomSpawn.position.z) < 0.01f);

            // GetGun places Kara and Sylvia for the shooting, starts the salt and burn setpieces
            // and gives Kara the shooting conversation.
            Run("Day.A4D3.GetGun");
            Assert.True(At(day._kara, day._karaShootingLocation) && At(day._sylvia, day._sylviaShootingLocation) && On(day._shootingConversationTrigger));
            Assert.True(On(day._bettySaltSetpiece) && On(day._bunkBurnSetpiece) && day._kara._dialogueTrigger.conversation == day._shootingConversation);
            Run("Day.A4D3.ShootingConversation");
            Talk(day._shootingConversation);

            // The gun: the press that dismisses "Sacrifice." aims, and only a new press shoots.
            MessagePanel message = Object.FindObjectOfType<MessagePanel>();
            Run("Day.A4D3.DoGun");
            Wait(0.1f);
            // 0.1 s after DoGun the message panel shows "Sacrifice."; one second later a 0.2 s
            // press, made through Input directly, only closes the message and leaves the animator
            // in Aim.
            Assert.True(On(day._gunSetpiece) && message._display.activeSelf && message._text.text == "Sacrifice.");
            Wait(1);
            Input.SetMouseButton(0, true);
            Wait(0.2f);
            Input.SetMouseButton(0, false);
            Wait(0.1f);
            Assert.True(!message._display.activeSelf && day._gunSetpieceAnimator.GetCurrentAnimatorStateInfo(0).IsName("Aim"));
            // A separate "mouse 0" click then moves the gun animator to Shoot.
            Run("mouse 0");
            Wait(0.1f);
            Assert.True(day._gunSetpieceAnimator.GetCurrentAnimatorStateInfo(0).IsName("Shoot"));
            // The gun setpiece has up to 8 s to end itself. Sylvia is then gone, the drowning
            // setpiece runs without blackout, and the camera is locked exactly on the drowning
            // mount.
            WaitUntil(() => !On(day._gunSetpiece), 8);
            Assert.True(!On(day._sylvia) && On(day._drowningSetpiece) && Playing(Sting.A4D3StartDrowning));
            Assert.Equal(0f, Blackout);
            Assert.True(PlayerProxy.camera.transform.position == day._drowningCameraLock.position);

            // The drowning: Kara talks, then the dialogue's end drowns her and ends the day.
            Talk(day._karaDrowningConversation);
            Assert.True(At(day._kara, day._karaDrowningLocation));
            // Ending the conversation hides Kara and puts the animator in Kara's state, named by
            // the trigger field. Within 5 s the day is 5.1 and the animator is in Sylvia's state.
            Run("Day.A4D3.EndDrowningConversation");
            Wait(0.1f);
            Assert.True(!On(day._kara) && day._drowningAnimator.GetCurrentAnimatorStateInfo(0).IsName(day._drowningKaraTrigger));
            WaitUntil(() => DayManager.currentDay == "5.1", 5);
            Assert.True(day._drowningAnimator.GetCurrentAnimatorStateInfo(0).IsName(day._drowningSylviaTrigger));
            NoErrors();
        }

        [Fact]
        public void Day51PyreDoomAndLobby()
        {
            StartDay("5.1");
            Run("Debug.ShowEvents true");
            DayA5D1 day = Day<DayA5D1>();
            // The name of Kara's stage variable, which reads 1 at the start, 2 after PrimePyre, 3
            // after the pyre, 4 at Doom and 5 after the post-doom conversation.
            string stage = day._karaConversationVar;
            // Before the doom, Kara's mesh is hidden and the avatar alpha is exactly 0.3.
            Assert.True(!day._karaMesh.activeSelf && Avatar == 0.3f && DialogueLua.GetVariable(stage).asInt == 1);
            Assert.True(At(day._kara, day._karaSpawn) && On(day._sunloungers) && !On(day._tmpOldDoor) && On(day._tmpConvoDoor));
            Assert.True(Playing(Sting.TMPA5D1DayStart) && RenderSettings.skybox == day._doomSky);
            Run("Day.A5D1.OpeningConversation");
            Talk(day._karaConversation);
            Assert.Contains("Calling: A5/D1/OpeningConversation", log);
            Run("Day.A5D1.PrimePyre");
            Assert.True(At(day._kara, day._karaPyreLocation) && On(day._karaPyreTrigger) && DialogueLua.GetVariable(stage).asInt == 2);

            // The pyre plays its six stages with Kara hidden, then she talks.
            day.PyreConversation();
            Talk(day._karaConversation);
            // The pyre animation hides Kara and freezes the player; after the next conversation
            // the animator is in its final state "6", Kara is back and the stage is 3.
            day.PyreAnimation();
            Wait(0.1f);
            Assert.True(!On(day._kara) && Frozen && day._pyreAnimator.enabled);
            Talk(day._karaConversation);
            Assert.True(On(day._kara) && DialogueLua.GetVariable(stage).asInt == 3 && day._pyreAnimator.GetCurrentAnimatorStateInfo(0).IsName("6"));

            // Doom sets stage 4, turns off the camera aura and the default effects, and freezes
            // the player under the doom setpiece.
            Run("Day.A5D1.Doom");
            Assert.True(DialogueLua.GetVariable(stage).asInt == 4 && !PlayerProxy.cameraProxy._aura.enabled && !On(DefaultEffectsContainer.instance));
            Assert.True(On(day._doomSetpiece) && Playing(Sting.A5D1Doom) && Frozen);
            // Once the post-doom lighting is on (within 3 s), the setpiece is gone, Kara's mesh
            // shows at full avatar alpha, the ending light is on and the ambient light is black.
            WaitUntil(() => On(day._postDoomLighting), 3);
            Assert.True(day._karaMesh.activeSelf && Avatar == 1f && !On(day._doomSetpiece) && !Frozen);
            Assert.True(At(day._kara, day._karaPostDoomLocation) && PlayerProxy.cameraProxy._endingLight.enabled && RenderSettings.ambientLight == Color.black);
            // The PostDoom command's console reply is the text "PostDoom".
            Assert.Equal("PostDoom", Run("Day.A5D1.PostDoom"));

            // Ending the post-doom conversation sets stage 5, opens the carpark doors and enables
            // the end trigger; EndDay then moves to 5.2 and stops the post-doom sting.
            Run("Day.A5D1.EndPostDoomConversation");
            Assert.True(At(day._kara, day._karaLobbyRelocate) && DialogueLua.GetVariable(stage).asInt == 5);
            Assert.True(!On(day._oldCarparkDoors) && On(day._carparkDoorsOpen) && On(day._endDayTrigger));
            Run("Day.A5D1.EndDay");
            Assert.Equal("5.2", DayManager.currentDay);
            Assert.False(Playing(Sting.A5D1PostDoom));
            NoErrors();
        }

        [Fact]
        public void Day52CarparkToTheCredits()
        {
            // Event display is switched on before the day starts, so the carpark's opening calls,
            // such as WaitForAnimation, are logged.
            Run("Debug.ShowEvents true");
            StartDay("5.2");
            DayA5D2 day = Day<DayA5D2>();
            Assert.True(!On(DefaultEffectsContainer.instance) && On(day._carpark) && On(day._oldLights) && RenderSettings.skybox == day._carparkSky);
            Assert.True(At(day._kara, day._karaCarparkLocation) && Playing(Sting.A5D2EnterCarpark));
            // The carpark opens with the player frozen; after the release, the flicker sting
            // starts while its animator runs.
            WaitUntil(() => !Frozen, 3);
            WaitUntil(() => Playing(Sting.A5D2LightFlicker), 3);
            Assert.True(day._lightFlickerAnimator.enabled && log.Contains("Calling: A5/D2/WaitForAnimation"));
            Talk(day._karaCarparkConversation);
            Assert.True(Playing(Sting.A5D2CarparkJump));

            // The credits holder is read before PrimeCarparkExit, which shows it at once, freezes
            // the player and replaces the entrance sting with the after-conversation sting.
            GameObject credits = Object.FindObjectOfType<Credits>()._creditsHolder;
            day.PrimeCarparkExit();
            Assert.True(credits.activeSelf && Frozen && Playing(Sting.A5D2CarparkAfterConversation) && !Playing(Sting.A5D2EnterCarpark));
            NoErrors();
        }

        [Fact]
        public void Day71BreakfastDoomAndCredits()
        {
            StartDay("7.1");
            DayA7D1 day = Day<DayA7D1>();
            Transform camera = PlayerProxy.camera.transform;
            // Day 7.1 opens seated at breakfast: frozen, under the doom sky, with Betty on her
            // spawn and the camera parented to the sitdown mount.
            Assert.True(!DayManager.jumpDay && RenderSettings.skybox == day._doomSky && Frozen && At(day._betty, day._bettySpawn) && On(day._sitdown));
            Assert.Equal(day._sitdownCameraMount, camera.parent);
            Talk(day._bettyConversation);

            // Doom, then the credits, with the camera back on its seat.
            day.Doom();
            Assert.True(Frozen && !PlayerProxy.cameraProxy._aura.enabled && !On(DefaultEffectsContainer.instance) && On(day._doomSetpiece) && Playing(Sting.A7D1DoomStab));
            // Within 3 s of Doom the credits show with their sting, and the camera is back within
            // 0.01 units of the seat mount.
            WaitUntil(() => Object.FindObjectOfType<Credits>()._creditsHolder.activeSelf, 3);
            Assert.True(Playing(Sting.A7D1Credits) && Vector3.Distance(camera.position, day._sitdownCameraMount.position) < 0.01f);
            NoErrors();
        }
    }
}
