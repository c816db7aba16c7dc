/*
 * Runs a scripted day as a chain of camera-driven stages, each started by a public method that
 * forwards to the static instance. Four "flit" shots each pin the camera to a mount until that
 * shot's animator finishes, then hand off to the Harold entry setpiece. The approach animation, a
 * whiteout and a timed black screen end the day from there. Separate entry points run a stumble
 * sequence that fades a blackout effect, and a standoff where the player's facing or position
 * picks which NPC camera pan plays first. A meal sequence reseats the player and re-triggers
 * Betty's dialogue with a new conversation at each step.
 */
using System;
using System.Collections;
using AM.Audio;
using AM.Interactives;
using AM.UI;
using UnityEngine;

namespace AM.DaySystem
{
    public class DayA4D2 : Day
    {
        /// <summary>
        /// WaitForTurn compares the LOOK values with the x part of the player motor's forward
        /// vector: above 0.6 picks Sylvia and below -0.6 picks Bunk. It compares the MOVE values
        /// with the motor's world x position: above 4.5 picks Sylvia and below 2.8 picks Bunk.
        /// </summary>
        const float LOOK_SYLVIA = 0.6f;
        const float LOOK_BUNK = -0.6f;
        const float MOVE_SYLVIA = 4.5f;
        const float MOVE_BUNK = 2.8f;
        /// <summary>
        /// Set in DoInitializeDay. Every public stage method and every console command calls
        /// through it, so they act on the initialized day; before that it is null and any stage
        /// call throws a NullReferenceException.
        /// </summary>
        static DayA4D2 s_instance;
        [Header("Overheads")]
        public Day _nextDay;
        public InteractiveMap _map;

        [Header("Flits")]
        public DayItem _flitSequence;
        public Animator _animator1;
        public Animator _animator2;
        public Animator _animator3;
        public Animator _animator4;

        public Transform _cameraMount1;
        public Transform _cameraMount2;
        public Transform _cameraMount3;
        public Transform _cameraMount4;
        public PostProcessingPassthrough _post1;
        public PostProcessingPassthrough _post2;
        public PostProcessingPassthrough _post3;
        public PostProcessingPassthrough _post4;
        public Transform _flit1Location;
        public Transform _flit2Location;
        public Transform _flit3Location;
        public float _flitTime = 5.0f;

        [Header("Harold Entry")]
        public Transform _playerHaroldEntrySpawn;
        public DayItem _haroldEntrySetpiece;
        
        
        public Animator _approachAnimator;
        public Transform _approachCameraMount;
        public Animator _entryAnimator;
        public Transform _entryCameraMount;
        
        [Header("HaroldStumble")]
        public float _stumbleTime;
        public float _stumbleFade;
        public DayItem _stumbleSetpiece;
        public Transform _stumblePoint1;
        public Transform _stumblePoint2;

        [Header("Standoff")]
        public Transform _playerStandoffSpawn;
        [Space]
        public DayItemNPC _sylvia;
        public Transform _sylviaStandoffSpawn;
        public string _sylviaStandoffConversation;
        public string _sylviaStandoffAnimation;
        [Space]
        public DayItemNPC _bunk;
        public Transform _bunkStandoffSpawn;
        public string _bunkStandoffAnimation;
        [Space]
        public float _standoffDelayTime;
        [Space]
        public DayItemNPC _betty;
        public DayItemNPC _kara;
        /// <summary>
        /// True when Bunk was picked first. StandoffLookAt reads it to order the two camera pans
        /// and to decide whose dialogue starts at the end.
        /// </summary>
        bool m_standoffBunk;
        public Transform _standoffSylviaCamStart;
        public Transform _standoffSylviaCamEnd;
        public Transform _standoffBunkCamStart;
        public Transform _standoffBunkCamEnd;
        /// <summary>
        /// Length in seconds of each standoff camera pan; each frame advances the pan by
        /// Time.deltaTime divided by this value.
        /// </summary>
        public float _standoffCameraTime;

        [Header("Meal Overheads")]
        public Transform _playerMealSpawn;
        public DayItem _mealSetpiece;
        [Space]
        public Transform _bettyMealSpawn;
        public string _bettyMealConversation;
        public string _bettyMealAnim;
        [Space]
        public Transform _bunkMealSpawn;
        public string _bunkMealConversation;
        public string _bunkMealAnim;
        [Space]
        public Transform _sylviaMealSpawn;
        public string _sylviaMealConversation;
        public string _sylviaMealAnim;
        
        [Header("Meal Sequence")]
        public Transform _mealSeat;
        public string _mealConvo;
        public string _standoff1Convo;
        public string _standoff2Convo;
        public string _standoff3Convo;
        [Space]
        public Transform _standoff1Bunk;
        public Transform _standoff1Sylvia;
        public Transform _standoff2Bunk;
        public Transform _standoff2Sylvia;
        public Transform _standoff3Kara;
        public string _standoffKaraAnimation;

        /// <summary>
        /// Must run before any stage method, because they all dereference s_instance, which is
        /// assigned here.
        /// </summary>
        protected override void DoInitializeDay()
        {
            DayManager.jumpDay = true;

            s_instance = this;
            PlayerProxy.motor.SetLocation(_playerSpawn);
            _map.Refresh();
        }

        protected override Day DoNextDay() => _nextDay;

        /// <summary>
        /// Starts the automatic chain: Flit1 through Flit4 each call the next one, and Flit4 ends
        /// by calling StartHaroldEntry.
        /// </summary>
        protected override void DoStartDay()
        {
            base.DoStartDay();
            Flit1();
        }

        public void Flit1()
        {
            if (DayManager.showDebug) Debug.Log($"Calling: A4/D2/Flit1");
            s_instance.DoFlit1();
        }
        /// <summary>
        /// Runs once when the game loads, before any day instance exists, so the registered
        /// commands only work after DoInitializeDay has set s_instance.
        /// </summary>
        [RuntimeInitializeOnLoadMethod]
        public static void RegisterDebug()
        {
            var consoleCommandRepository = ConsoleCommandsRepository.Instance;
            consoleCommandRepository.RegisterCommand("Day.A4D2.Flit1", DebugFlit1);
            consoleCommandRepository.RegisterCommand("Day.A4D2.Flit2", DebugFlit2);
            consoleCommandRepository.RegisterCommand("Day.A4D2.Flit3", DebugFlit3);
            consoleCommandRepository.RegisterCommand("Day.A4D2.Flit4", DebugFlit4);
            consoleCommandRepository.RegisterCommand("Day.A4D2.StartHaroldEntry", DebugStartHaroldEntry);
            consoleCommandRepository.RegisterCommand("Day.A4D2.EnterHarold", DebugEnterHarold);
            consoleCommandRepository.RegisterCommand("Day.A4D2.BecomeHarold", DebugBecomeHarold);
            consoleCommandRepository.RegisterCommand("Day.A4D2.HaroldStumble", DebugHaroldStumble);
            consoleCommandRepository.RegisterCommand("Day.A4D2.Standoff", DebugStandoff);
            consoleCommandRepository.RegisterCommand("Day.A4D2.GetShot", DebugGetShot);
            consoleCommandRepository.RegisterCommand("Day.A4D2.StartMeal", DebugStartMeal);
            consoleCommandRepository.RegisterCommand("Day.A4D2.EndDay", DebugEndDay);
        }
        /// <summary>
        /// Every debug handler ignores its arguments, runs its stage on s_instance and returns the
        /// stage name as the console reply.
        /// </summary>
        static string DebugFlit1(params string[] args)
        {
            s_instance.Flit1();
            return "Flit1";
        }
        void DoFlit1() => StartCoroutine(Flit1Delay());

        /// <summary>
        /// The camera is attached to the mount before and after each frame yield and on every loop
        /// frame, so it stays pinned there for the whole clip. The loop ends when layer 0's
        /// normalizedTime reaches 1, which is the end of the first pass of the current state; for
        /// example, a 3 second clip at normal speed ends after about 3 seconds. The player motor
        /// stays frozen until Flit4Delay releases it.
        /// </summary>
        IEnumerator Flit1Delay()
        {
            AttachCamera(_cameraMount1);
            yield return null;
            Crosshair.Hide();
            _flitSequence.SetActive(true);
            _animator1.enabled = true;
            Stings.Play(Sting.A4D2FlitsSequence);
            Stings.Play(Sting.A4D2Flit1);
            
            AttachCamera(_cameraMount1);

            PlayerProxy.motor.freeze = true;
            yield return null;
            PlayerProxy.motor.freeze = true;
            _post1.enabled = true;
            AttachCamera(_cameraMount1);
            while (_animator1.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                AttachCamera(_cameraMount1);
                yield return null;
            }
            Flit2();
        }

        public void Flit2()
        {
            if (DayManager.showDebug) Debug.Log($"Calling: A4/D2/Flit2");
            s_instance.DoFlit2();
        }

        static string DebugFlit2(params string[] args)
        {
            s_instance.Flit2();
            return "Flit2";
        }
        /// <summary>
        /// Enables this shot's animator and sting before the coroutine starts, so the clip begins
        /// on the same frame the camera moves.
        /// </summary>
        void DoFlit2()
        {
            _animator2.enabled = true;
            Stings.Play(Sting.A4D2Flit2);
            StartCoroutine(Flit2Delay());
        }

        /// <summary>
        /// After one frame, the post-processing passthrough switches from shot 1 to shot 2, so only
        /// one passthrough is on at a time.
        /// </summary>
        IEnumerator Flit2Delay()
        {
            AttachCamera(_cameraMount2);
            yield return null;
            _post1.enabled = false;
            _post2.enabled = true;

            while (_animator2.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                AttachCamera(_cameraMount2);
                yield return null;
            }
            
            Flit3();
        }

        public void Flit3()
        {
            if (DayManager.showDebug) Debug.Log($"Calling: A4/D2/Flit3");
            s_instance.DoFlit3();
        }

        static string DebugFlit3(params string[] args)
        {
            s_instance.Flit3();
            return "Flit3";
        }
        void DoFlit3()
        {
            _animator3.enabled = true;
            Stings.Play(Sting.A4D2Flit3);
            PlayerProxy.motor.freeze = true;
            StartCoroutine(Flit3Delay());
        }

        /// <summary>
        /// Same pattern as shot 2: the camera moves to mount 3, _post2 is swapped for _post3 after
        /// one frame, and the camera stays pinned until the clip finishes.
        /// </summary>
        IEnumerator Flit3Delay()
        {
            AttachCamera(_cameraMount3);
            yield return null;
            _post2.enabled = false;
            _post3.enabled = true;
            AttachCamera(_cameraMount3);
            while (_animator3.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                AttachCamera(_cameraMount3);
                yield return null;
            }
            Flit4();
        }

        public void Flit4()
        {
            if (DayManager.showDebug) Debug.Log($"Calling: A4/D2/Flit4");
            s_instance.DoFlit4();
        }

        static string DebugFlit4(params string[] args)
        {
            s_instance.Flit4();
            return "Flit4";
        }
        
        void DoFlit4()
        {
            _animator4.enabled = true;
            Stings.Play(Sting.A4D2Flit4);
            StartCoroutine(Flit4Delay());
        }

        /// <summary>
        /// When the last clip ends, this turns off the flit setpiece and the last passthrough and
        /// unfreezes the motor before moving on to the Harold entry.
        /// </summary>
        IEnumerator Flit4Delay()
        {
            AttachCamera(_cameraMount4);
            yield return null;
            _post3.enabled = false;
            _post4.enabled = true;
            
            while (_animator4.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                AttachCamera(_cameraMount4);
                yield return null;
            }

            _flitSequence.SetActive(false);
            _post4.enabled = false;
            PlayerProxy.motor.freeze = false;

            StartHaroldEntry();
        }

        public void StartHaroldEntry()
        {
            if (DayManager.showDebug) Debug.Log($"Calling: A4/D2/StartHaroldEntry");
            s_instance.DoStartHaroldEntry();
        }

        static string DebugStartHaroldEntry(params string[] args)
        {
            s_instance.StartHaroldEntry();
            return "StartHaroldEntry";
        }
        /// <summary>
        /// Stops the looping flit sting that Flit1Delay started and moves the player to the entry
        /// spawn. Unlike the flit stages, this stage does not call the next one itself; EnterHarold
        /// has to be invoked separately.
        /// </summary>
        void DoStartHaroldEntry()
        {
            Crosshair.Hide();
            Stings.Stop(Sting.A4D2FlitsSequence);
            Stings.Play(Sting.A4D2BeginHarold);
            
            PlayerProxy.motor.SetLocation(_playerHaroldEntrySpawn);
            _haroldEntrySetpiece.SetActive(true);
        }

        public void EnterHarold()
        {
            if (DayManager.showDebug) Debug.Log($"Calling: A4/D2/EnterHarold");
            s_instance.DoEnterHarold();
        }

        static string DebugEnterHarold(params string[] args)
        {
            s_instance.EnterHarold();
            return "EnterHarold";
        }
        /// <summary>
        /// Both animators are enabled, but only _approachAnimator is waited on, with the camera
        /// pinned to _approachCameraMount; when it finishes, WaitForAnimator calls BecomeHarold.
        /// </summary>
        void DoEnterHarold()
        {
            Stings.Stop(Sting.A4D2BeginHarold);
            Stings.Play(Sting.Jump);
            Stings.Play(Sting.A4D2ApproachHarold);
            
            PlayerProxy.motor.freeze = true;
            PlayerProxy.cameraProxy.Whiteout();
            _approachAnimator.enabled = true;
            _entryAnimator.enabled = true;
            StartCoroutine(WaitForAnimator(_approachAnimator, _approachCameraMount, BecomeHarold));
        }

        public void BecomeHarold()
        {
            if (DayManager.showDebug) Debug.Log($"Calling: A4/D2/BecomeHarold");
            s_instance.DoBecomeHarold();
        }

        static string DebugBecomeHarold(params string[] args)
        {
            s_instance.BecomeHarold();
            return "BecomeHarold";
        }
        /// <summary>
        /// From here, BlackScreen ends the day after its timed hold, so this path does not reach
        /// the stumble or standoff stages.
        /// </summary>
        void DoBecomeHarold()
        {
            Stings.Play(Sting.A4D2EnterHarold);
            PlayerProxy.cameraProxy.Whiteout();
            BlackScreen();
        }
        
        /// <summary>
        /// General form of the flit wait loop. It keeps the camera on attachPoint every frame until
        /// the animator's layer 0 normalizedTime reaches 1, then invokes the callback once.
        /// </summary>
        IEnumerator WaitForAnimator(Animator animator, Transform attachPoint, Action callback)
        {
            AttachCamera(attachPoint);
            yield return null;
            AttachCamera(attachPoint);
            while (animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                AttachCamera(attachPoint);
                yield return null;
            }
            callback();
        }

        /// <summary>
        /// Copies only the world position and rotation onto the camera; it does not reparent it, so
        /// each frame that should hold the shot has to call this again.
        /// </summary>
        void AttachCamera(Transform attachPoint)
        {
            PlayerProxy.camera.transform.position = attachPoint.position;
            PlayerProxy.camera.transform.rotation = attachPoint.rotation;
        }

        void BlackScreen()
        {
            Stings.Play(Sting.A4D2AfterHarold);
            PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = true;
            PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = 1f;
            StartCoroutine(DoBlackScreen());
        }

        /// <summary>
        /// Adds up scaled Time.deltaTime, so the day ends after at least 5 seconds of game time. If
        /// the time scale is 0, the loop never finishes.
        /// </summary>
        IEnumerator DoBlackScreen()
        {
            float t = 0f;
            while (t < 5f)
            {
                yield return null;
                t += Time.deltaTime;
            }
            
            EndDay();
        }

        public void HaroldStumble()
        {
            if (DayManager.showDebug) Debug.Log("A4/D2/HaroldStumble");
            s_instance.DoHaroldStumble();
        }

        static string DebugHaroldStumble(params string[] args)
        {
            s_instance.HaroldStumble();
            return "HaroldStumble";
        }

        void DoHaroldStumble()
        {
            _stumbleSetpiece.SetActive(true);
            Stings.Play(Sting.A4D2Stumble1);
            PlayerProxy.motor.freeze = true;
            StartCoroutine(AnimateHaroldStumble());
        }

        /// <summary>
        /// Starts at stumble point 1 with the blackout fully on, then lowers its weight as 1 - t
        /// over _stumbleFade seconds. For example, with _stumbleFade = 2 at 60 fps, t grows by
        /// about 0.0083 per frame, so the fade takes about 120 frames. Next come a hold of
        /// _stumbleTime, a cut to point 2 with the second sting, another hold, and a fade back up
        /// to black with weight = t.
        /// </summary>
        IEnumerator AnimateHaroldStumble()
        {
            PlayerProxy.camera.transform.position = _stumblePoint1.position;
            PlayerProxy.camera.transform.rotation = _stumblePoint1.rotation;
            PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = true;
            float t = 0f;
            while (t < 1f)
            {
                PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = 1f - t;
                yield return null;
                t += Time.deltaTime / _stumbleFade;
            }

            t = 0f;
            while (t < _stumbleTime)
            {
                yield return null;
                t += Time.deltaTime;
            }
            PlayerProxy.camera.transform.position = _stumblePoint2.position;
            PlayerProxy.camera.transform.rotation = _stumblePoint2.rotation;
            Stings.Play(Sting.A4D2Stumble2);
            t = 0f;
            while (t < _stumbleTime)
            {
                yield return null;
                t += Time.deltaTime;
            }
            
            t = 0f;
            while (t < 1f)
            {
                PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = t;
                yield return null;
                t += Time.deltaTime / _stumbleFade;
            }
            // The weight is reset to 0 and the effect turned off after the fade back up, so the
            // Standoff stage starts with no blackout on.
            PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = 0f;
            PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = false;
            Standoff();
        }

        public void Standoff()
        {
            if (DayManager.showDebug) Debug.Log($"Calling: A4/D2/Standoff");
            s_instance.DoStandoff();
        }

        static string DebugStandoff(params string[] args)
        {
            s_instance.Standoff();
            return "Standoff";
        }

        /// <summary>
        /// Earlier stages placed the camera directly in world space. Reparenting it under the motor
        /// at the local origin gives control of the view back to the player's body before the
        /// player is unfrozen.
        /// </summary>
        void DoStandoff()
        {
            PlayerProxy.camera.transform.SetParent(PlayerProxy.motor.transform);
            PlayerProxy.camera.transform.localPosition = Vector3.zero;
            PlayerProxy.camera.transform.localRotation = Quaternion.identity;
            PlayerProxy.motor.freeze = false;
            PlayerProxy.cameraProxy.Whiteout();

            Stings.Play(Sting.A4D2Standoff);

            PlayerProxy.motor.SetLocation(_playerStandoffSpawn);
            _sylvia.Set(_sylviaStandoffSpawn, _sylviaStandoffConversation, _sylviaStandoffAnimation);
            // Both NPCs are placed at their standoff spawns with their own animations. The polling
            // in WaitForTurn starts right after this.
            _bunk.Set(_bunkStandoffSpawn, _sylviaStandoffConversation, _bunkStandoffAnimation);
            
            StartCoroutine(WaitForTurn());
        }

        /// <summary>
        /// Polls once per frame. The facing checks run before the position checks, so if both apply
        /// in the same frame, facing wins. For example, forward.x = 0.7 picks Sylvia; forward.x = 0
        /// with position x = 5 picks Sylvia; position x = 2 picks Bunk. While x stays between 2.8
        /// and 4.5 and |forward.x| is at most 0.6, it keeps waiting.
        /// </summary>
        IEnumerator WaitForTurn()
        {
            while (true)
            {
                if (PlayerProxy.motor.transform.forward.x > LOOK_SYLVIA)
                {
                    Debug.LogError(PlayerProxy.motor.transform.forward);
                    StandoffSylvia();
                    break;
                }
                else if (PlayerProxy.motor.transform.forward.x < LOOK_BUNK)
                {
                    Debug.LogError(PlayerProxy.motor.transform.forward);
                    StandoffBunk();
                    break;
                }
                
                if (PlayerProxy.motor.transform.position.x > MOVE_SYLVIA)
                {
                    StandoffSylvia();
                    break;
                }
                else if (PlayerProxy.motor.transform.position.x < MOVE_BUNK)
                {
                    StandoffBunk();
                    break;
                }

                yield return null;
            }
        }
        
        public void StandoffBunk()
        {
            s_instance.DoStandoffBunk();
        }

        void DoStandoffBunk()
        {
            m_standoffBunk = true;
            StartCoroutine(StandoffLookAt());
        }

        public void StandoffSylvia()
        {
            s_instance.DoStandoffSylvia();
        }

        void DoStandoffSylvia()
        {
            m_standoffBunk = false;
            StartCoroutine(StandoffLookAt());
        }

        /// <summary>
        /// Freezes the player, pans the camera toward the first chosen NPC, holds for
        /// _standoffDelayTime, then does the same for the other NPC. Each pan starts with a
        /// whiteout and a sting.
        /// </summary>
        IEnumerator StandoffLookAt()
        {
            PlayerProxy.motor.freeze = true;
            PlayerProxy.cameraProxy.Whiteout();
            if (m_standoffBunk)
            {
                PlayerProxy.camera.transform.position = _standoffBunkCamStart.position;
                PlayerProxy.camera.transform.rotation = _standoffBunkCamStart.rotation;
            }
            else
            {
                PlayerProxy.camera.transform.position = _standoffSylviaCamStart.position;
                PlayerProxy.camera.transform.rotation = _standoffSylviaCamStart.rotation;
            }
            Stings.Play(Sting.A4D2StandoffLookAt);
            for (float t = 0f; t < 1f; t += Time.deltaTime / _standoffCameraTime)
            {
                if (m_standoffBunk)
                    LookAnimBunk(t);
                else
                    LookAnimSylvia(t);
                yield return null;
            }

            // The pan loop exits before applying t = 1 (for example, the last applied value may be
            // 0.95, with 1.02 never used), so this call snaps the camera exactly onto the end
            // mount.
            if (m_standoffBunk)
                LookAnimBunk(1f);
            else
                LookAnimSylvia(1f);

            for (float t = 0f; t < _standoffDelayTime; t += Time.deltaTime)
                yield return null;
            
            PlayerProxy.cameraProxy.Whiteout();
            // The condition is inverted, so this second pan always shows the NPC that was not
            // picked first.
            if (!m_standoffBunk)
            {
                PlayerProxy.camera.transform.position = _standoffBunkCamStart.position;
                PlayerProxy.camera.transform.rotation = _standoffBunkCamStart.rotation;
            }
            else
            {
                PlayerProxy.camera.transform.position = _standoffSylviaCamStart.position;
                PlayerProxy.camera.transform.rotation = _standoffSylviaCamStart.rotation;
            }
            Stings.Play(Sting.A4D2StandoffLookAt);
            for (float t = 0f; t < 1f; t += Time.deltaTime / _standoffCameraTime)
            {
                if (!m_standoffBunk)
                    LookAnimBunk(t);
                else
                    LookAnimSylvia(t);
                yield return null;
            }

            if (!m_standoffBunk)
                LookAnimBunk(1f);
            else
                LookAnimSylvia(1f);

            for (float t = 0f; t < _standoffDelayTime; t += Time.deltaTime)
                yield return null;
            
            PlayerProxy.cameraProxy.Whiteout();
            // The NPC shown in the second pan starts talking: if Bunk was first, Sylvia's dialogue
            // fires, and otherwise Bunk's does.
            if (m_standoffBunk)
                _sylvia._dialogueTrigger.RemoteInteract();
            else
                _bunk._dialogueTrigger.RemoteInteract();
        }

        /// <summary>
        /// Interpolates position linearly and rotation spherically between the Bunk start and end
        /// mounts; for example, t = 0.5 puts the camera halfway between them. LookAnimSylvia does
        /// the same with the Sylvia mounts.
        /// </summary>
        void LookAnimBunk(float t)
        {
            PlayerProxy.camera.transform.position = Vector3.Lerp(
                _standoffBunkCamStart.position,
                _standoffBunkCamEnd.position,
                t);
            
            PlayerProxy.camera.transform.rotation = Quaternion.Slerp(
                _standoffBunkCamStart.rotation,
                _standoffBunkCamEnd.rotation,
                t);
        }

        void LookAnimSylvia(float t)
        {
            PlayerProxy.camera.transform.position = Vector3.Lerp(
                _standoffSylviaCamStart.position,
                _standoffSylviaCamEnd.position,
                t);
            
            PlayerProxy.camera.transform.rotation = Quaternion.Slerp(
                _standoffSylviaCamStart.rotation,
                _standoffSylviaCamEnd.rotation,
                t);
        }

        public void GetShot()
        {
            if (DayManager.showDebug) Debug.Log($"Calling: A4/D2/GetShot");
            s_instance.DoGetShot();
        }

        static string DebugGetShot(params string[] args)
        {
            s_instance.GetShot();
            return "GetShot";
        }

        /// <summary>
        /// Stops the looping standoff sting that DoStandoff started, then ends the day through
        /// EndDay.
        /// </summary>
        void DoGetShot()
        {
            Stings.Play(Sting.A4D2GetShot);
            Stings.Stop(Sting.A4D2Standoff);
            EndDay();
        }

        public void EndDay()
        {
            if (DayManager.showDebug) Debug.Log($"Calling: A4/D2/EndDay");
            s_instance.DoEndDay();
        }

        static string DebugEndDay(params string[] args)
        {
            s_instance.EndDay();
            return "EndDay";
        }

        /// <summary>
        /// Ending the day is left entirely to DayManager; DoNextDay supplies _nextDay as the day
        /// that follows.
        /// </summary>
        void DoEndDay()
        {
            DayManager.EndDay();
        }

        // Meal
        
        public void StartMeal()
        {
            s_instance.DoStartMeal();
        }
        
        static string DebugStartMeal(params string[] args)
        {
            s_instance.StartMeal();
            return "StartMeal";
        }

        /// <summary>
        /// Whites out the view while the meal setpiece is turned on and Betty, Bunk and Sylvia are
        /// moved to their meal spawns with their meal conversations and animations, then places the
        /// player.
        /// </summary>
        void DoStartMeal()
        {
            PlayerProxy.cameraProxy.Whiteout();
            _mealSetpiece.SetActive(true);
            _betty.Set(_bettyMealSpawn, _bettyMealConversation, _bettyMealAnim);
            _bunk.Set(_bunkMealSpawn, _bunkMealConversation, _bunkMealAnim);
            _sylvia.Set(_sylviaMealSpawn, _sylviaMealConversation, _sylviaMealAnim);
            PlayerProxy.motor.SetLocation(_playerMealSpawn);
        }

        public void MealSitdown()
        {
            s_instance.DoMealSitdown();
        }

        void DoMealSitdown()
        {
            StartCoroutine(DelayMealSitdown());
        }

        /// <summary>
        /// Freezes the motor and pins the camera to the seat's world transform. Each meal step
        /// calls this again, so the view is reset to the seat every time.
        /// </summary>
        void SetMealPosition()
        {
            PlayerProxy.motor.freeze = true;
            PlayerProxy.camera.transform.position = _mealSeat.position;
            PlayerProxy.camera.transform.rotation = _mealSeat.rotation;
        }

        /// <summary>
        /// Betty's conversation is replaced with _mealConvo, and RemoteInteract starts it one frame
        /// later.
        /// </summary>
        IEnumerator DelayMealSitdown()
        {
            SetMealPosition();
            _betty.SetConversation(_mealConvo);
            yield return null;
            _betty._dialogueTrigger.RemoteInteract();
        }
        
        public void Standoff1Start()
        {
            s_instance.DoStandoff1Start();
        }

        void DoStandoff1Start()
        {
            StartCoroutine(DelayStandoff1());
        }

        /// <summary>
        /// Waits one frame before changing anything. It then reseats the camera, moves Bunk and
        /// Sylvia to their step-1 marks, and restarts Betty's dialogue with the step-1 conversation
        /// one frame after setting it. Steps 2 and 3 follow the same order.
        /// </summary>
        IEnumerator DelayStandoff1()
        {
            yield return null;

            SetMealPosition();
            _bunk.SetLocation(_standoff1Bunk);
            _sylvia.SetLocation(_standoff1Sylvia);
            _betty.SetConversation(_standoff1Convo);
            yield return null;
            _betty._dialogueTrigger.RemoteInteract();
        }
        
        public void Standoff2TargetPlayer()
        {
            s_instance.DoStandoff2TargetPlayer();
        }

        void DoStandoff2TargetPlayer()
        {
            StartCoroutine(DelayStandoff2());
        }

        IEnumerator DelayStandoff2()
        {
            yield return null;

            SetMealPosition();
            _bunk.SetLocation(_standoff2Bunk);
            _sylvia.SetLocation(_standoff2Sylvia);
            _betty.SetConversation(_standoff2Convo);
            yield return null;
            _betty._dialogueTrigger.RemoteInteract();
        }
        
        public void Standoff3Kara()
        {
            s_instance.DoStandoff3Kara();
        }

        void DoStandoff3Kara()
        {
            StartCoroutine(DelayStandoff3());
        }

        IEnumerator DelayStandoff3()
        {
            yield return null;

            SetMealPosition();
            // Kara is given _standoff3Convo as her own conversation, the same string that Betty
            // receives on the next line.
            _kara.Set(_standoff3Kara, _standoff3Convo, _standoffKaraAnimation);
            _betty.SetConversation(_standoff3Convo);
            yield return null;
            _betty._dialogueTrigger.RemoteInteract();
        }
        
        public void Standoff4Shoot()
        {
            s_instance.DoStandoff4Shoot();
        }

        /// <summary>
        /// Ends the day directly through DayManager, without going through EndDay, so no debug log
        /// line is written.
        /// </summary>
        void DoStandoff4Shoot()
        {
            DayManager.EndDay();
        }
    }
}
