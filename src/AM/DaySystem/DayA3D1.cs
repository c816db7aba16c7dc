/*
 * Drives one scripted day. DoInitializeDay stages the start room, records the instance in
 * s_instance and freezes the player, and DoStartDay releases movement. The story then runs as a
 * chain: prime Kara's appearance, show her, send her to the umbilical, three jumps, a
 * conversation, and the end of the day. Most steps enable the DayItem trigger named for the next
 * step. Each story step routes through s_instance to a private Do method, and a matching static
 * Debug method lets the console run the same step. Timed beats are coroutines that add
 * Time.deltaTime after each frame.
 */
using System.Collections;
using AM.Audio;
using AM.Interactives;
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace AM.DaySystem
{
    public class DayA3D1 : Day
    {
        // This day needs to know who it is - specifically for static debug methods
        private static DayA3D1 s_instance;

        [Header("Overheads")]
        public Day _nextDay;
        public DayItem _lobbyJumps;
        public DayItem _hand;
        public InteractiveMap _map;

        [Header("NPCs - Kara")]
        public DayItemNPC _kara;
        public Transform _karaSpawn;
        public string _karaAnimation;
        public string _karaConversation;

        [Header("MSpace Room")]
        public DayItem _animatedDoor;
        public DayItem _oldDoor;
        public DayItem _oldJumpTriggers;
        public Animator _karaDoor;
        public DayItem _oldDoor2;
        public DayItem _shutDoor2;
        public DayItem _primeKaraAppearanceTrigger;
        public DayItem _showKaraTrigger;
        public DayItem _karaConversationMSpaceTrigger;
        public DayItem _karaConversationTrigger;

        [Header("Umbillical")]
        public DayItem _jumpTriggers;
        public Transform _kara1Position;
        public Transform _kara1aPosition;
        public DayItem _kara1Trigger;
        public string _kara1Animation;

        public Transform _kara2Position;
        public Transform _kara2aPosition;
        public DayItem _kara2Trigger;
        public string _kara2Animation;

        public Transform _kara3Position;
        public Transform _kara3aPosition;
        public DayItem _kara3Trigger;
        public string _kara3Animation;

        public Transform _kara4Position;
        public Transform _kara4aPosition;
        public DayItem _kara4Trigger;
        public string _kara4Animation;

        public string _karaVillaConversation;

        public Transform _villaJumpTarget;
        /// <summary>
        /// Seconds DelayPlayerVillaJump waits after the third Kara jump before moving the player to
        /// _villaJumpTarget.
        /// </summary>
        public float _villaJumpDelay;
        /// <summary>
        /// End pose of the player's second villa jump: the player takes its rotation and slides in
        /// from 2 units behind its position along its forward axis.
        /// </summary>
        public Transform _secondVillaJump;

        protected override void DoInitializeDay()
        {
            DayManager.jumpDay = true;
            _hand.SetActive(true);

            // Record day instance
            s_instance = this;

            // Refresh map
            _map.Refresh();

            // Player jump
            PlayerProxy.motor.SetLocation(_playerSpawn);

            // Swaps the room to its start state: the old jump triggers and second old door go, and
            // the shut door and appearance-priming trigger come in so the chain can begin.
            _oldJumpTriggers.SetActive(false);
            _oldDoor2.SetActive(false);

            _shutDoor2.SetActive(true);
            _primeKaraAppearanceTrigger.SetActive(true);

            // The animated door replaces the old one; the Animator in _karaDoor is told to open
            // later, in DelayShowKara.
            _animatedDoor.SetActive(true);
            _oldDoor.SetActive(false);

            // SOUND
            Stings.Play(Sting.A3D1StartDay);
            // Movement stays frozen until DoStartDay lifts it, so the player cannot move between
            // initialization and day start.
            PlayerProxy.motor.freeze = true;
        }

        // We don't process any movement until the day starts
        // -- to avoid the player input fighting our NPC locomotions
        protected override void DoStartDay()
        {
            base.DoStartDay();
            PlayerProxy.motor.freeze = false;
        }

        // Transition to next day
        protected override Day DoNextDay()
        {
            // Returns the inspector-assigned following day, with no fallback if it is unset.
            return _nextDay;
        }   

        // End day
        public void EndDay()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D1/EndDay");

            // Goes through s_instance, not this, so a call from any DayA3D1 component ends the day
            // of the initialized instance.
            s_instance.DoEndDay();
        }
        /// <summary>
        /// Console hook, registered by RegisterDebug below. It needs s_instance, so it only works
        /// after DoInitializeDay has run.
        /// </summary>
        private static string DebugEndDay(params string[] args)
        {
            s_instance.EndDay();
            return "EndDay";
        }
        private void DoEndDay()
        {
            StartCoroutine(DelayEndDay());
        }
        /// <summary>
        /// Yields two frames before DayManager.EndDay, so the end is never processed in the same
        /// frame as the call that requested it.
        /// </summary>
        IEnumerator DelayEndDay()
        {
            yield return null;
            yield return null;
            DayManager.EndDay();
        }


        // Prime kara appearance trigger
        public void PrimeKaraAppearance()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D1/PrimeKaraAppearance");

            s_instance.DoPrimeKaraAppearance();
        }
        private static string DebugPrimeKaraAppearance(params string[] args)
        {
            s_instance.PrimeKaraAppearance();
            return "PrimeKaraAppearance";
        }
        private void DoPrimeKaraAppearance()
        {
            // Swaps the priming trigger for the show trigger, moving the chain on to the ShowKara
            // step.
            _primeKaraAppearanceTrigger.SetActive(false);
            _showKaraTrigger.SetActive(true);
        }


        // Show Kara
        public void ShowKara()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D1/ShowKara");

            s_instance.DoShowKara();
        }
        private static string DebugShowKara(params string[] args)
        {
            s_instance.ShowKara();
            return "ShowKara";
        }
        private void DoShowKara()
        {
            StartCoroutine(DelayShowKara());
        }
        IEnumerator DelayShowKara()
        {
            // Delay one frame to wait for shutter sound to end
            yield return null;

            // SOUND
            Stings.Play(Sting.A3D1KaraAppears);

            // Places Kara at _karaSpawn with her first conversation and animation and arms both
            // conversation triggers; the controller in _karaDoor must have an Animator trigger
            // named Open.
            _kara.Set(_karaSpawn, _karaConversation, _karaAnimation);
            _karaConversationMSpaceTrigger.SetActive(true);
            _karaConversationTrigger.SetActive(true);
            _karaDoor.SetTrigger("Open");

            // SOUND
            Stings.Play(Sting.A3D1DoorOpen);
        }


        // Kara goes to Umbilical
        public void KaraGoesToUmbillical()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D1/KaraGoesToUmbillical");

            s_instance.DoKaraGoesToUmbillical();
        }
        private static string DebugKaraGoesToUmbillical(params string[] args)
        {
            s_instance.KaraGoesToUmbillical();
            return "KaraGoesToUmbillical";
        }
        private void DoKaraGoesToUmbillical()
        {
            // SOUND
            Stings.Play(Sting.A3D1KaraLeaves);
            // Pairs Kara's teleport with a whiteout and a sting, the pattern that every Kara jump
            // step below repeats.
            PlayerProxy.cameraProxy.Whiteout();

            // _jumpTriggers is enabled here once and nowhere in this file disabled again.
            _jumpTriggers.SetActive(true);
            
            _kara.SetLocation(_kara1Position);
            _kara.SetAnimation(_kara1Animation);
            _kara1Trigger.SetActive(true);
        }

        // Kara Jumps 1
        public void KaraJump1()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D1/KaraJump1");

            s_instance.DoKaraJump1();
        }
        private static string DebugKaraJump1(params string[] args)
        {
            s_instance.KaraJump1();
            return "KaraJump1";
        }
        private void DoKaraJump1()
        {
            // SOUND
            Stings.Play(Sting.A3D1KaraJump);
            PlayerProxy.cameraProxy.Whiteout();


            // First hop: Kara moves to _kara2Position still using _kara1Animation, and
            // _kara2Trigger is armed; SetKaraJump1a then makes the second hop.
            _kara.SetLocation(_kara2Position);
            _kara.SetAnimation(_kara1Animation);
            _kara2Trigger.SetActive(true);

            StartCoroutine(SetKaraJump1a());
        }

        /// <summary>
        /// Waits about 0.33 s of game time, roughly 20 frames of 0.0167 s at 60 fps, then whiteouts
        /// and places Kara at _kara2aPosition with _kara2Animation.
        /// </summary>
        IEnumerator SetKaraJump1a()
        {
            float t = 0.0f;
            while (t < 0.33f)
            {
                yield return null;
                t += Time.deltaTime;
            }
            // SOUND
            Stings.Play(Sting.A3D1KaraJump);
            PlayerProxy.cameraProxy.Whiteout();
            _kara.SetLocation(_kara2aPosition);
            _kara.SetAnimation(_kara2Animation);
        }

        // Kara Jumps 2
        public void KaraJump2()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D1/KaraJump2");

            s_instance.DoKaraJump2();
        }
        private static string DebugKaraJump2(params string[] args)
        {
            s_instance.KaraJump2();
            return "KaraJump2";
        }
        /// <summary>
        /// Same two-hop pattern as jump 1, ending at the kara3 positions with _kara3Animation.
        /// </summary>
        private void DoKaraJump2()
        {
            // SOUND
            Stings.Play(Sting.A3D1KaraJump);
            PlayerProxy.cameraProxy.Whiteout();

            _kara.SetLocation(_kara3Position);
            _kara.SetAnimation(_kara1Animation);
            _kara3Trigger.SetActive(true);

            StartCoroutine(SetKaraJump2a());
        }
        /// <summary>
        /// Same 0.33 s wait as SetKaraJump1a, then the hop to _kara3aPosition with _kara3Animation.
        /// </summary>
        IEnumerator SetKaraJump2a()
        {
            float t = 0.0f;
            while (t < 0.33f)
            {
                yield return null;
                t += Time.deltaTime;
            }
            // SOUND
            Stings.Play(Sting.A3D1KaraJump);
            PlayerProxy.cameraProxy.Whiteout();
            _kara.SetLocation(_kara3aPosition);
            _kara.SetAnimation(_kara3Animation);
        }

        // Kara jumps 3
        public void KaraJump3()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D1/KaraJump3");

            s_instance.DoKaraJump3();
        }
        private static string DebugKaraJump3(params string[] args)
        {
            s_instance.KaraJump3();
            return "KaraJump3";
        }
        private void DoKaraJump3()
        {
            // SOUND
            Stings.Play(Sting.A3D1KaraJump);
            PlayerProxy.cameraProxy.Whiteout();

            // Unlike jumps 1 and 2, this step makes a single hop, straight to _kara4Position with
            // _kara4Animation.
            _kara.SetLocation(_kara4Position);
            _kara.SetAnimation(_kara4Animation);
            _kara4Trigger.SetActive(true);

            // Set villa conversation
            _kara.SetConversation(_karaVillaConversation);

            // Kara's conversation is already switched to the villa one before the player follows
            // her.
            StartCoroutine(DelayPlayerVillaJump());
        }
        /// <summary>
        /// Runs the player's follow jump in three phases. It waits _villaJumpDelay, then teleports
        /// to _villaJumpTarget. After a 0.33 s hold it slides the player for 0.15 s onto
        /// _secondVillaJump while the lens distortion fades out.
        /// </summary>
        IEnumerator DelayPlayerVillaJump()
        {
            // Pause the beat
            float t = 0.0f;
            while (t < _villaJumpDelay)
            {
                yield return null;
                t += Time.deltaTime;
            }

            // Transition
            PlayerProxy.cameraProxy.Whiteout();

            PlayerProxy.motor.SetLocation(_villaJumpTarget);

            // SOUND
            Stings.Play(Sting.A3D1EnterVillas);

            // Start of the slide is 2 units behind _secondVillaJump along its forward vector; for
            // example, a position of (0,0,10) facing +Z gives (0,0,8).
            Vector3 startPoint = _secondVillaJump.position + _secondVillaJump.forward * (-2.0f);

            // Shudder
            PlayerProxy.cameraProxy.Whiteout();
            // Distortion is switched on at full effect before the hold; the slide loop below
            // lowers its weight.
            PlayerProxy.cameraProxy._shudderLensDistortion.enabled = true;
            PlayerProxy.motor.SetRotation(_secondVillaJump.rotation);
            t = 0;
            while(t < 0.33f)
            {
                yield return null;
                t += Time.deltaTime;
            }

            t = 0.0f;
            while(t < 1.0f)
            {
                PlayerProxy.motor.SetLocation(Vector3.Lerp(startPoint, _secondVillaJump.position, t));
                // t advances by deltaTime/0.15, so the slide lasts about 0.15 s. At 60 fps t goes
                // 0, 0.11, 0.22 and so on, while the weight falls 1, 0.89, 0.78.
                PlayerProxy.cameraProxy._shudderLensDistortion.weight = 1.0f - t;
                yield return null;
                t += (Time.deltaTime / 0.15f);
            }

            // The loop exits before applying t = 1, so the weight, the distortion and the position
            // are set to their end values explicitly.
            PlayerProxy.cameraProxy._shudderLensDistortion.weight = 0.0f;
            PlayerProxy.cameraProxy._shudderLensDistortion.enabled = false;
            PlayerProxy.motor.SetLocation(_secondVillaJump.position);
        }


        // Start conversation
        public void StartConversation()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A3/D1/StartConversation");

            s_instance.DoStartConversation();
        }
        private static string DebugStartConversation(params string[] args)
        {
            s_instance.StartConversation();
            return "StartConversation";
        }
        private void DoStartConversation()
        {
            // Starts Kara's dialogue through RemoteInteract on her dialogue trigger rather than
            // through a player interaction.
            _kara._dialogueTrigger.RemoteInteract();
        }


        /// <summary>
        /// Runs at load, before any day instance exists, so the commands only work once this day
        /// has initialized.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void RegisterDebug ()
        {
            // Each command name maps to a static Debug method that runs the step on s_instance and
            // returns the step name as text.
            ConsoleCommandsRepository repo = ConsoleCommandsRepository.Instance;
            repo.RegisterCommand("Day.A3D1.PrimeKaraAppearance", DebugPrimeKaraAppearance);
            repo.RegisterCommand("Day.A3D1.ShowKara", DebugShowKara);
            repo.RegisterCommand("Day.A3D1.KaraGoesToUmbillical", DebugKaraGoesToUmbillical);
            repo.RegisterCommand("Day.A3D1.KaraJump1", DebugKaraJump1);
            repo.RegisterCommand("Day.A3D1.KaraJump2", DebugKaraJump2);
            repo.RegisterCommand("Day.A3D1.KaraJump3", DebugKaraJump3);
            repo.RegisterCommand("Day.A3D1.StartConversation", DebugStartConversation);
            repo.RegisterCommand("Day.A3D1.EndDay", DebugEndDay);
        }
    }
}
