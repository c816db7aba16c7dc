/*
 * Drives a boiler panel interaction. Interact primes a one-option panel and eases the player
 * camera to _cameraTarget. Choosing "Adjust Controls" cuts to the pressure view and lets Update
 * read input, where A and D step through four controls and interact plays that control's
 * animation. On day "3.3", boilerStage advances through pressure and heat stages. The last heat
 * stage leads into a mercury pickup, observe and collect sequence that marks the panel expired and
 * fires _completeEvent. m_onAdjustment gates input while the camera moves or animations play, and
 * Exit restores the camera pose saved when the look-at began.
 */
using AM.Audio;
using AM.DaySystem;
using FMODUnity;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using static FMODUnity.RuntimeManager;

namespace AM.Interactives
{
    public class Interactive_BoilerPanel : Interactive_OneState, iInteractive
    {
        /// <summary>
        /// Read only on day "3.3". Pressure goes Pressure1, Pressure2, Idle and heat goes Heat1,
        /// Heat2, Heat3. A control selected while boilerStage is outside its own stages plays that
        /// control's empty animation. The property starts at Pressure1, the first member.
        /// </summary>
        public enum BoilerStage { Pressure1, Pressure2, Heat1, Heat2, Heat3, Idle }
        public BoilerStage boilerStage { get; set; }

        /// <summary>
        /// Declared in left-to-right screen order. A and D move one step along it, and neither
        /// moves past Dial1 or Dial2.
        /// </summary>
        private enum CurrentTarget { Dial1, Heat, Pressure, Dial2 }
        [HeaderAttribute("Boiler")]
        public Animator _animator;
        public Transform _cameraTarget;
        public ParticleSystem _steamParticles;
        public UnityEvent _pressureCompleteEvent;
        [HeaderAttribute("Mercury Pickup")]
        public float _pickupTime;
        public Transform _item;
        public Transform _pickupTarget;
        public AnimationCurve _pickupAnim;
        public StudioEventEmitter _pickupAudio;
        [HeaderAttribute("MercuryObserve")]
        public Vector3 _observeRotation;
        [HeaderAttribute("Mercury Collect")]
        public float _collectTime;
        public StudioEventEmitter _collectAudio;
        public UnityEvent _completeEvent;

        [Space]
        public InteractiveItem _interactiveItem;

        /// <summary>
        /// Item pose saved in Pickup and restored in Complete, so the mercury returns to its
        /// resting place before it is hidden.
        /// </summary>
        Vector3 m_startingPosition;
        Quaternion m_startingRotation;
        Vector3 m_targetPosition;
        Quaternion m_targetRotation;
        /// <summary>
        /// Camera pose captured in LookAtBoiler, before any camera movement; Exit returns the
        /// camera here.
        /// </summary>
        Vector3 m_cameraStartingPosition;
        Quaternion m_cameraStartingRotation;
        /// <summary>
        /// Set by Complete. Once true, a later look-at skips the panel and runs OnExpired instead.
        /// </summary>
        bool m_expired;

        public float _lookAtTime = 0.25f;

        public string _expiredMessage = "Best to not touch this any more.";
        [Header("Pressure")]
        public string _adjustMessage = "Adjust Dial";
        public string _pressure1End = "Needs another turn...";
        public string _pressure2End = "That will do.";
        [Header("Heat")]
        public string _heat1End = "Needs another turn...";
        public string _heat2End = "One more time...";
        public string _heat3End = "Oh.";
        public string _collectMessage = "Collect Mercury";

        public Vector3 _collectOffset = new Vector3(0, -0.25f, 0);

        // Animator Triggers
        const string JUNKHEAT = "JunkHeat";
        const string JUNKPRESSURE = "JunkPressure";
        const string JUNKDIAL1 = "Junk1";
        const string JUNKDIAL2 = "Junk2";
        const string A3D3 = "A3D3";
        const string PRESSURE1 = "Pressure1";
        const string PRESSURE2 = "Pressure2";
        const string PRESSUREEMPTY = "PressureEmpty";
        const string HEAT1 = "Heat1";
        const string HEAT2 = "Heat2";
        const string HEAT3 = "Heat3";
        const string HEATEMPTY = "HeatEmpty";

        CurrentTarget m_currentTarget = CurrentTarget.Pressure;

        [Header("Adjustments")]
        public Transform _heatTarget;
        public Transform _pressureTarget;
        public Transform _dial1Target;
        public Transform _dial2Target;
        public float _adjustmentMoveTime = 0.25f;
        [Space]
        public AnimationCurve _cameraMoveCurve;

        /// <summary>
        /// True only while the player may steer the adjustment view. Cleared during camera moves
        /// and animations and set again by their completion callbacks, so presses in between are
        /// ignored.
        /// </summary>
        bool m_onAdjustment;

        InteractionPanelProxy m_panelProxy = new InteractionPanelProxy();

        public override void Interact()
        {
            // The panel is primed before the look-at starts, so it is ready when OnLookAt shows it
            // at the end of the move.
            PrimePanel();
            LookAtBoiler();
        }

        public void SetA3D3Default()
        {
            _animator.SetTrigger(A3D3);
        }

        // Second Interact
        void LookAtBoiler()
        {
            // The motor is frozen and the pose captured before OnLookAt starts moving the camera;
            // the captured values must be the pre-interaction pose for Exit to undo the move.
            PlayerProxy.motor.freeze = true;
            m_cameraStartingPosition = PlayerProxy.camera.transform.position;
            m_cameraStartingRotation = PlayerProxy.camera.transform.rotation;
            StartCoroutine(OnLookAt());
        }

        IEnumerator OnLookAt()
        {
            // t grows by deltaTime/_lookAtTime each frame, so 0.25 seconds at 60 fps takes about
            // 15 frames. The loop exits with the last applied t below 1, so the DoLookAt(1f) after
            // it snaps the camera exactly onto the target.
            for (float t = 0; t < 1f; t += Time.deltaTime / _lookAtTime)
            {
                DoLookAt(t);
                yield return null;
            }
            DoLookAt(1f);
            if (!m_expired)
            {
                m_panelProxy.Show();
            }
            else
            {
                // You shouldn't be here
                // But if you are
                StartCoroutine(OnExpired());
            }
        }

        // Rare occurence: Interract with examined mercury.
        // Show a message and wait for the interact button
        IEnumerator OnExpired()
        {
            // Show a message
            AM.UI.MessagePanel.ShowMessage(_expiredMessage, true);

            // Input polling starts on the following frame rather than the one in which the message
            // was shown.
            yield return null;
            while (true)
            {
                _item.transform.Rotate(_observeRotation * Time.deltaTime, Space.Self);
                // Wait for interact button press
                if (GameManagement.InputManagement.GlobalInput.interactDown)
                {
                    break;
                }
                yield return null;
            }
            // Hide message
            AM.UI.MessagePanel.Exit();

            // Exit, no collect
            Exit();
        }

        void DoLookAt(float t)
        {
            // SmoothStep eases both ends while keeping 0 and 1 fixed. For example, t = 0.25
            // becomes 3·0.0625 − 2·0.015625 = 0.15625, and t = 0.5 stays 0.5.
            t = Mathf.SmoothStep(0, 1, t);
            PlayerProxy.camera.transform.position = Vector3.Lerp(m_cameraStartingPosition, _cameraTarget.position, t);
            PlayerProxy.camera.transform.rotation = Quaternion.Slerp(m_cameraStartingRotation, _cameraTarget.rotation, t);
        }

        void EndInteract()
        {
            PlayerProxy.cameraProxy.Whiteout();
            PlayerProxy.camera.transform.position = m_cameraStartingPosition;
            PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;
            PlayerProxy.motor.freeze = false;
            ApplyControls();
            Activate();
            m_interactive.EndInteract();
        }

        void Update()
        {
            // Processing input while adjusting
            if (m_onAdjustment)
            {
                AdjustmentInputUpdate();
            }
        }

        // Start the adjustments
        void StartAdjustments()
        {
            // Teleport to default location
            PlayerProxy.cameraProxy.Whiteout();
            // The whiteout hides the jump, since the camera is placed on the pressure view at once
            // rather than interpolated. Every adjustment session starts on Pressure whatever the
            // previous target was.
            PlayerProxy.camera.transform.position = _pressureTarget.position;
            PlayerProxy.camera.transform.rotation = _pressureTarget.rotation;
            m_currentTarget = CurrentTarget.Pressure;
            m_onAdjustment = true;
            ShowMixingArrows();
        }

        // Update input during adjustments
        void AdjustmentInputUpdate()
        {
            // Move left
            if (Input.GetKeyDown(KeyCode.A) && m_currentTarget != CurrentTarget.Dial1)
            {
                // Logic for changing the current target
                if (m_currentTarget == CurrentTarget.Heat)
                {
                    m_currentTarget = CurrentTarget.Dial1;
                }
                else if (m_currentTarget == CurrentTarget.Pressure)
                {
                    m_currentTarget = CurrentTarget.Heat;
                }
                else if (m_currentTarget == CurrentTarget.Dial2)
                {
                    m_currentTarget = CurrentTarget.Pressure;
                }

                AM.UI.MixingArrows.Left();
                AdjustmentMoveCamera();
            }

            // Move right
            else if (Input.GetKeyDown(KeyCode.D) && m_currentTarget != CurrentTarget.Dial2)
            {
                // Logic for changing the current target
                if (m_currentTarget == CurrentTarget.Dial1)
                {
                    m_currentTarget = CurrentTarget.Heat;
                }
                else if (m_currentTarget == CurrentTarget.Heat)
                {
                    m_currentTarget = CurrentTarget.Pressure;
                }
                else if (m_currentTarget == CurrentTarget.Pressure)
                {
                    m_currentTarget = CurrentTarget.Dial2;
                }

                AM.UI.MixingArrows.Right();
                AdjustmentMoveCamera();
            }

            // Interact
            else if (AM.GameManagement.InputManagement.GlobalInput.interactDown)
            {
                AdjustmentSelect();
            }

            // Cancel
            else if (AM.GameManagement.InputManagement.GlobalInput.cancelDown)
            {
                AdjustmentCancel();
            }
        }

        void AdjustmentMoveCamera()
        {
            Audio.Stings.Play(Sting.BoilerMove);
            // Input is disabled until DoMoveCamera finishes. Because a press mid-move is dropped,
            // m_currentTarget can never change while a move toward it is in progress.
            m_onAdjustment = false;
            switch (m_currentTarget)
            {
                case CurrentTarget.Dial1:
                    StartCoroutine(DoMoveCamera(_dial1Target));
                    break;
                case CurrentTarget.Heat:
                    StartCoroutine(DoMoveCamera(_heatTarget));
                    break;
                case CurrentTarget.Pressure:
                    StartCoroutine(DoMoveCamera(_pressureTarget));
                    break;
                case CurrentTarget.Dial2:
                    StartCoroutine(DoMoveCamera(_dial2Target));
                    break;
            }
        }

        /// <summary>
        /// Starts from wherever the camera is now, not from the previous target, so a move is
        /// continuous even after a whiteout snap. Arrows are shown and input re-enabled only after
        /// the final exact placement.
        /// </summary>
        IEnumerator DoMoveCamera(Transform target)
        {
            Vector3 startPos = PlayerProxy.camera.transform.position;
            Quaternion startRot = PlayerProxy.camera.transform.rotation;

            for (float t = 0; t < 1f; t += Time.deltaTime / _adjustmentMoveTime)
            {
                var t2 = _cameraMoveCurve.Evaluate(t);
                PlayerProxy.camera.transform.position = Vector3.Lerp(startPos, target.position, t2);
                PlayerProxy.camera.transform.rotation = Quaternion.Slerp(startRot, target.rotation, t2);
                yield return null;
            }
            PlayerProxy.camera.transform.position = target.position;
            PlayerProxy.camera.transform.rotation = target.rotation;
            ShowMixingArrows();
            m_onAdjustment = true;
        }

        void AdjustmentSelect()
        {
            // Input stays off and the arrows hidden until WaitForAnimation runs its callback. In
            // most branches that is AfterAdjustment, which turns both back on.
            m_onAdjustment = false;
            AM.UI.MixingArrows.HideArrows();
            switch (m_currentTarget)
            {
                case CurrentTarget.Dial1:
                    Audio.Stings.Play(Sting.BoilerJunk1);
                    _animator.SetTrigger(JUNKDIAL1);
                    StartCoroutine(WaitForAnimation(AfterAdjustment));
                    break;
                case CurrentTarget.Heat:
                    // Only day "3.3" runs the staged heat and pressure logic. On every other day
                    // each control plays its junk animation and sting.
                    if (DayManager.currentDay == "3.3")
                    {
                        AdjustHeatA3D3();
                    }
                    else
                    {
                        Audio.Stings.Play(Sting.BoilerJunkHeat);
                        _animator.SetTrigger(JUNKHEAT);
                        StartCoroutine(WaitForAnimation(AfterAdjustment));
                        break;
                    }
                    break;
                case CurrentTarget.Pressure:
                    if (DayManager.currentDay == "3.3")
                    {
                        AdjustPressureA3D3();
                    }
                    else
                    {
                        Audio.Stings.Play(Sting.BoilerJunkPressure);
                        _animator.SetTrigger(JUNKPRESSURE);
                        StartCoroutine(WaitForAnimation(AfterAdjustment));
                    }
                    break;
                case CurrentTarget.Dial2:
                    Audio.Stings.Play(Sting.BoilerJunk2);
                    _animator.SetTrigger(JUNKDIAL2);
                    StartCoroutine(WaitForAnimation(AfterAdjustment));
                    break;
            }
        }

        void AdjustPressureA3D3()
        {
            switch (boilerStage)
            {
                // The first pressure turn advances to Pressure2, and the second fires
                // _pressureCompleteEvent and parks the stage at Idle. Further pressure turns then
                // fall to the empty branch. Heat stages also land in the default branch here.
                case BoilerStage.Pressure1:
                    _animator.SetTrigger(PRESSURE1);
                    Audio.Stings.Play(Sting.A3D3AdjustPressure);
                    boilerStage = BoilerStage.Pressure2;
                    StartCoroutine(WaitForAnimation(AfterAdjustment));
                    break;
                case BoilerStage.Pressure2:
                    _animator.SetTrigger(PRESSURE2);
                    Audio.Stings.Play(Sting.A3D3BoilerFixPressure);
                    _pressureCompleteEvent?.Invoke();
                    boilerStage = BoilerStage.Idle;
                    StartCoroutine(WaitForAnimation(AfterAdjustment));
                    break;
                default:
                    _animator.SetTrigger(PRESSUREEMPTY);
                    StartCoroutine(WaitForAnimation(AfterAdjustment));
                    Audio.Stings.Play(Sting.BoilerPressureEmpty);
                    break;
            }
        }

        void AdjustHeatA3D3()
        {
            switch (boilerStage)
            {
                // Heat1 and Heat2 each advance one stage and return to adjustment. Heat3 keeps
                // boilerStage unchanged and hands control to Pickup instead of AfterAdjustment, so
                // adjustment input stays off and the interaction ends through the collect
                // sequence.
                case BoilerStage.Heat1:
                    _animator.SetTrigger(HEAT1);
                    Audio.Stings.Play(Sting.A3D3BoilerAdjustHeat);
                    boilerStage = BoilerStage.Heat2;
                    StartCoroutine(WaitForAnimation(AfterAdjustment));
                    break;
                case BoilerStage.Heat2:
                    _animator.SetTrigger(HEAT2);
                    boilerStage = BoilerStage.Heat3;
                    Audio.Stings.Play(Sting.A3D3BoilerAdjustHeat);
                    StartCoroutine(WaitForAnimation(AfterAdjustment));
                    break;
                case BoilerStage.Heat3:
                    _animator.SetTrigger(HEAT3);
                    Audio.Stings.Play(Sting.A3D3BoilerBreakHeat);
                    StartCoroutine(WaitForAnimation(Pickup));
                    break;
                default:
                    _animator.SetTrigger(HEATEMPTY);
                    StartCoroutine(WaitForAnimation(AfterAdjustment));
                    Audio.Stings.Play(Sting.BoilerHeatEmpty);
                    break;
            }
        }

        /// <summary>
        /// The completion callback for an adjustment animation or camera move that returns control
        /// to the player. It shows arrows for the current target and re-enables input.
        /// </summary>
        void AfterAdjustment()
        {
            ShowMixingArrows();
            m_onAdjustment = true;
        }

        void AdjustmentCancel()
        {
            StartCoroutine(DelayAdjustmentCancel());
        }

        IEnumerator DelayAdjustmentCancel()
        {
            // The cancel is deferred one frame, so the panel is not shown in the same frame the
            // cancel press was read.
            yield return null;
            AM.UI.MixingArrows.HideArrows();
            m_onAdjustment = false;
            // Returns the camera to the look-at pose without easing and reopens the panel, where
            // the player can adjust again or close the panel to exit.
            PlayerProxy.camera.transform.position = _cameraTarget.position;
            PlayerProxy.camera.transform.rotation = _cameraTarget.rotation;
            m_panelProxy.Show();
        }

        void ShowMixingArrows()
        {
            // The first two arrow flags are always false. The third and fourth are false only at
            // the left and right ends, matching the A and D guards.
            AM.UI.MixingArrows.ShowArrows(false, false, m_currentTarget != CurrentTarget.Dial1,
                m_currentTarget != CurrentTarget.Dial2);
        }

        // Pickup event
        void Pickup()
        {
            // The start pose must be captured before OnPickup moves the item, because Complete
            // restores this pose. The collect message stays up until OnObserve reads an interact
            // press.
            _item.gameObject.SetActive(true);
            m_startingPosition = _item.transform.position;
            m_startingRotation = _item.transform.rotation;
            m_targetPosition = _pickupTarget.transform.position;
            m_targetRotation = _pickupTarget.transform.rotation;
            AM.UI.MessagePanel.ShowMessage(_collectMessage, true);
            if (_pickupAudio != null)
            {
                _pickupAudio.Play();
            }
            StartCoroutine(OnPickup());
        }

        IEnumerator OnPickup()
        {
            // The same time-step scheme as OnOnLookAt, with _pickupTime as the duration and a
            // final exact placement at t = 1.
            for (float t = 0; t < 1f; t += Time.deltaTime / _pickupTime)
            {
                DoPickup(t);
                yield return null;
            }
            DoPickup(1f);
            Observe();
        }

        void DoPickup(float t)
        {
            // One curve value drives both position and rotation so they arrive together. A curve
            // that overshoots 1 would carry the item past _pickupTarget.
            _item.position = Vector3.Lerp(m_startingPosition, m_targetPosition, _pickupAnim.Evaluate(t));
            _item.rotation = Quaternion.Lerp(m_startingRotation, m_targetRotation, _pickupAnim.Evaluate(t));
        }

        // Observe the item until collected
        void Observe()
        {
            StartCoroutine(OnObserve());
        }

        /// <summary>
        /// The item keeps spinning by _observeRotation degrees per second until an interact press,
        /// then the message is hidden and the collect sequence begins.
        /// </summary>
        IEnumerator OnObserve()
        {
            while (true)
            {
                _item.Rotate(_observeRotation * Time.deltaTime, Space.Self);
                // Wait for interact button press
                if (GameManagement.InputManagement.GlobalInput.interactDown)
                {
                    break;
                }
                yield return null;
            }
            // Hide message
            AM.UI.MessagePanel.Exit();
            Collect();
        }

        // Collect method
        void Collect()
        {
            if (_collectAudio != null)
            {
                _collectAudio.Play();
            }

            Audio.Stings.Play(Sting.A3D3BoilerGetMercury);

            StartCoroutine(OnCollect());
        }

        IEnumerator OnCollect()
        {
            // Only the start is fixed. DoCollect reads the camera position on every frame, so the
            // item follows the camera if it moves.
            var startPos = _item.position;
            // Logic for some darn animation thingimajig
            for (float t = 0; t < 1f; t += Time.deltaTime / _collectTime)
            {
                DoCollect(startPos, t);
                yield return null;
            }

            // Purely for the flash effect after graphical glitches
            PlayerProxy.cameraProxy.Whiteout();
            yield return null;
            Complete();
        }

        void DoCollect(Vector3 startPos, float t)
        {
            // The item ends at the camera plus _collectOffset. With the default (0, -0.25, 0) that
            // is a quarter unit below the camera, eased by SmoothStep.
            _item.position = Vector3.Lerp(startPos, PlayerProxy.camera.transform.position + _collectOffset, Mathf.SmoothStep(0, 1, t));
        }


        /// <summary>
        /// Resets the item to its pose from Pickup and hides it, then sets m_expired so later
        /// interactions show only the expired message. After invoking _completeEvent it leaves
        /// through Exit.
        /// </summary>
        void Complete()
        {
            Activate();
            _item.position = m_startingPosition;
            _item.rotation = m_startingRotation;
            _item.gameObject.SetActive(false);
            m_expired = true;
            // Event!!
            _completeEvent?.Invoke();

            Exit();
        }

        /// <summary>
        /// The shared teardown for panel close, the expired path and completion. It restores the
        /// camera from LookAtBoiler, unfreezes the motor and ends the interaction. Unlike Complete,
        /// it does not call Activate.
        /// </summary>
        void Exit()
        {
            // Hide prompts
            PlayerProxy.cameraProxy.Whiteout();
            AM.UI.MixingArrows.HideArrows();

            PlayerProxy.camera.transform.rotation = m_cameraStartingRotation;
            PlayerProxy.camera.transform.position = m_cameraStartingPosition;
            PlayerProxy.motor.freeze = false;
            ApplyControls();
            m_interactive.EndInteract();
        }

        // Invoke the callback once the animator is finished
        IEnumerator WaitForAnimation(Action callback)
        {
            // The first yield lets the animator process the trigger just set, so the state info
            // read below refers to the new state rather than the one before it.
            yield return null;
            // Layer 0 only. The wait ends once normalizedTime reaches 1, meaning one full play of
            // the current state.
            while (_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
            {
                yield return null;
            }
            callback();
        }

        #region iInteractive

        // Establish the monobehaviour reference
        public MonoBehaviour monoBehaviour { get { return this; } }

        // Establish the InteractiveItem reference
        public InteractiveItem interactiveItem { get { return _interactiveItem; } }

        private void PrimePanel()
        {
            // The panel offers a single option, which starts the adjustment view.
            m_panelProxy.Prime(this, new AM.UI.InteractionOption[] { new AM.UI.InteractionOption("Adjust Controls", StartAdjustments) });
        }

        // Panel events
        public void OnPanelIdle()
        {

        }

        public void OnPanelClose()
        {
            // Closing the panel ends the whole interaction and restores the camera.
            Exit();
        }

        #endregion
    }
}
