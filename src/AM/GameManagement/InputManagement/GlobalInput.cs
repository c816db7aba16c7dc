/*
 * Merges keyboard/mouse and InControl gamepad input into static fields that other code reads each
 * frame. It also tracks which of the two the player used last. Update fetches the active device,
 * then runs the look, movement, interact, dialogue and interface steps in that order. Each step
 * writes its static outputs and may flip s_settingUsingGamepad when the other kind of input
 * crosses a threshold. Held buttons become one-frame "Down" flags through a private latch per
 * button. After all steps, onControlSwitch fires when settingUsingGamepad differs from its value
 * at the start of the frame.
 */
using System;
using UnityEngine;
using InControl;


namespace AM.GameManagement.InputManagement
{
    public class GlobalInput : MonoBehaviour
    {
        /// <summary>
        /// Raised at most once per frame, from Update, when the reported input mode changes;
        /// listeners read settingUsingGamepad to see the new mode.
        /// </summary>
        public static Action onControlSwitch;


        /// <summary>
        /// These curves reshape a stick's magnitude before its sign is put back: _lookFilter for
        /// the right stick, _moveFilter for the left.
        /// </summary>
        public AnimationCurve _lookFilter = new AnimationCurve();
        public AnimationCurve _moveFilter = new AnimationCurve();


        /// <summary>
        /// Last input mode detected: true after gamepad input past a threshold, false after
        /// keyboard or mouse input. Only the private update steps below flip it.
        /// </summary>
        private static bool s_settingUsingGamepad;
        /// <summary>
        /// Reports gamepad mode only while SettingManager.useGamepad is on. With it off this is
        /// false whatever mode was detected, so no switch event fires.
        /// </summary>
        public static bool settingUsingGamepad
        {
            get
            {
                return (SettingManager.useGamepad) ? s_settingUsingGamepad : false;
            }
        }
        /// <summary>
        /// Set by SettingManager.Apply; flips the sign of vertical look.
        /// </summary>
        public static bool settingInvert
        {
            get;
            set;
        }
        /// <summary>
        /// Set by SettingManager.Apply; scales both look axes.
        /// </summary>
        public static float settingMouseSensitivity
        {
            get;
            set;
        }


        /// <summary>
        /// One-frame flags, true only in the frame a dialogue choice is pressed: 1 from d-pad up or
        /// key 1, 2 from right or key 2, 3 from down or key 3, 4 from left or key 4.
        /// </summary>
        public static bool dialogue1;
        public static bool dialogue2;
        public static bool dialogue3;
        public static bool dialogue4;



        /// <summary>
        /// run and crouch are true while held; the Down variants are true only on the first frame
        /// of a hold.
        /// </summary>
        public static bool run;
        public static bool runDown;
        public static bool crouch;
        public static bool crouchDown;
        public static bool interact;
        public static bool interactDown;
        public static bool cancelDown;
        public static bool pauseDown;

        /// <summary>
        /// Menu navigation flags, refreshed only while the game is paused or not playing; otherwise
        /// they keep their last value.
        /// </summary>
        public static bool menuUp;
        public static bool menuDown;
        public static bool menuConfirm;


        /// <summary>
        /// Move axes are clamped to [-1, 1]. Look axes are already multiplied by sensitivity, and
        /// the vertical one also by the invert sign.
        /// </summary>
        public static float moveHorizontal;
        public static float moveVertical;
        public static float lookHorizontal;
        public static float lookVertical;




        /// <summary>
        /// Latches for edge detection: each is true while its button has been held since its Down
        /// flag last fired.
        /// </summary>
        private bool m_isConvo1;
        private bool m_isConvo2;
        private bool m_isConvo3;
        private bool m_isConvo4;

        private bool m_isRunDown;
        private bool m_isInteractDown;
        private bool m_isCrouchDown;
        private bool m_isCancelDown;
        private bool m_isPauseDown;

        private bool m_isMenuUp;
        private bool m_isMenuDown;
        private bool m_isMenuConfirm;


        /// <summary>
        /// Set at the start of each Update; every pad property reads it, so they are only valid
        /// after that.
        /// </summary>
        private InputDevice m_input;


        private void Update()
        {
            // Read before any step runs, so the end of Update can compare the mode across the
            // whole frame.
            bool cachedUsingGamepad = settingUsingGamepad;


            // Must come before the steps below, since every pad property dereferences m_input.
            m_input = InputManager.ActiveDevice;


            LookUpdate();
            MovementUpdate();
            InteractUpdate();
            DpadUpdate();

            // Runs last, so its mode switch wins when steps disagree within one frame.
            InterfaceUpdate();

            // Compared through the public property, so a change in the hidden mode while
            // SettingManager.useGamepad is off reports nothing.
            if (cachedUsingGamepad != settingUsingGamepad && onControlSwitch != null)
            {
                onControlSwitch();
            }
        }




        /// <summary>
        /// Filtered right-stick X: the curve receives the magnitude and the original sign is put
        /// back, so one curve shapes both directions. For example, a stick at -0.5 and a curve that
        /// maps 0.5 to 0.25 give -0.25. Zero when gamepads are disabled.
        /// </summary>
        float padX
        {
            get
            {
                return (SettingManager.useGamepad) ? _lookFilter.Evaluate(Mathf.Abs(m_input.RightStickX)) * ((m_input.RightStickX < 0) ? -1 : 1) : 0;
            }
        }
        float padY
        {
            get
            {
                return (SettingManager.useGamepad) ? _lookFilter.Evaluate(Mathf.Abs(m_input.RightStickY)) * ((m_input.RightStickY < 0) ? -1 : 1) : 0;
            }
        }

        /// <summary>
        /// Same shaping as padX, but for the left stick through _moveFilter.
        /// </summary>
        float padVert
        {
            get
            {
                return (SettingManager.useGamepad) ? _moveFilter.Evaluate(Mathf.Abs(m_input.LeftStickY)) * ((m_input.LeftStickY < 0) ? -1 : 1) : 0;
            }
        }
        float padHoriz
        {
            get
            {
                return (SettingManager.useGamepad) ? _moveFilter.Evaluate(Mathf.Abs(m_input.LeftStickX)) * ((m_input.LeftStickX < 0) ? -1 : 1) : 0;
            }
        }

        /// <summary>
        /// Stick clicks, left for run and right for crouch; these are held states, not edges.
        /// </summary>
        bool padRun
        {
            get
            {
                return (SettingManager.useGamepad) ? m_input.LeftStickButton : false;
            }
        }
        bool padCrouch
        {
            get
            {
                return (SettingManager.useGamepad) ? m_input.RightStickButton : false;
            }
        }
        /// <summary>
        /// Held state of the first and second face buttons; the latches in InteractUpdate turn them
        /// into edges.
        /// </summary>
        bool padInteract
        {
            get
            {
                return (SettingManager.useGamepad) ? m_input.Action1.IsPressed : false;
            }
        }
        bool padCancel
        {
            get
            {
                return (SettingManager.useGamepad) ? m_input.Action2.IsPressed : false;
            }
        }
        /// <summary>
        /// WasPressed, so this is true only in the frame the third face button goes down.
        /// </summary>
        bool padReload
        {
            get
            {
                return (SettingManager.useGamepad) ? m_input.Action3.WasPressed : false;
            }
        }
        /// <summary>
        /// Edge from the device's menu button.
        /// </summary>
        bool padPause
        {
            get
            {
                return (SettingManager.useGamepad) ? m_input.MenuWasPressed : false;
            }
        }


        /// <summary>
        /// True when the left stick is pushed past 0.6 to the left or up, or when d-pad up or left
        /// was just pressed. Stick input stays true while held; d-pad input lasts only one frame.
        /// </summary>
        bool padMenuUp
        {
            get
            {
                return (SettingManager.useGamepad) ? m_input.LeftStickX < -0.6f || m_input.LeftStickY > 0.6f || dPadUp || dPadLeft : false;
            }
        }
        /// <summary>
        /// Mirror of padMenuUp: stick right or down past 0.6, or d-pad down or right.
        /// </summary>
        bool padMenuDown
        {
            get
            {
                return (SettingManager.useGamepad) ? m_input.LeftStickX > 0.6f || m_input.LeftStickY < -0.6f || dPadDown || dPadRight: false;
            }
        }
        /// <summary>
        /// Edge only, from the first face button.
        /// </summary>
        bool padMenuConfirm
        {
            get
            {
                return (SettingManager.useGamepad) ? m_input.Action1.WasPressed: false;
            }
        }



        /// <summary>
        /// One-frame d-pad presses, shared by dialogue choices and menu navigation.
        /// </summary>
        bool dPadUp
        {
            get
            {
                return (SettingManager.useGamepad) ? m_input.DPadUp.WasPressed : false;
            }
        }
        bool dPadDown
        {
            get
            {
                return (SettingManager.useGamepad) ? m_input.DPadDown.WasPressed : false;
            }
        }
        bool dPadLeft
        {
            get
            {
                return (SettingManager.useGamepad) ? m_input.DPadLeft.WasPressed : false;
            }
        }
        bool dPadRight
        {
            get
            {
                return (SettingManager.useGamepad) ? m_input.DPadRight.WasPressed : false;
            }
        }




        /// <summary>
        /// Adds the keyboard/mouse look axes to the filtered right stick before scaling, so both
        /// sources can act at once. The mode switch uses a 0.1 dead zone in each direction. In this
        /// step only right-stick input can enter gamepad mode, and only mouse look can leave it.
        /// </summary>
        void LookUpdate()
        {
            float kbX = Input.GetAxis("LookHorizontal");
            float kbY = Input.GetAxis("LookVertical");


            lookHorizontal = (kbX + padX) * settingMouseSensitivity;
            // Example: kbY 0.2, padY 0, invert on and sensitivity 2 give -0.4.
            lookVertical = (kbY + padY) * ((settingInvert) ? -1 : 1) * settingMouseSensitivity;


            
            if (!s_settingUsingGamepad)
            {
                if (padX > 0.1f || padX < -0.1f || padY > 0.1f || padY < -0.1f)
                {
                    s_settingUsingGamepad = true;
                }
            }
            else
            {
                if (kbX > 0.1f || kbX < -0.1f || kbY > 0.1f || kbY < -0.1f)
                {
                    s_settingUsingGamepad = false;
                }
            }

            
        }

        void MovementUpdate()
        {
            bool forward = KeybindManager.IsInput(ActionKey.Forward);
            bool reverse = KeybindManager.IsInput(ActionKey.Back);
            bool left = KeybindManager.IsInput(ActionKey.Left);
            bool right = KeybindManager.IsInput(ActionKey.Right);
            bool keyRun = KeybindManager.IsInput(ActionKey.Run);
            bool keyCrouch = KeybindManager.IsInput(ActionKey.Crouch);


            // bool.GetHashCode returns 1 for true and 0 for false, so the key part is -1, 0 or 1;
            // the stick is added and the sum is clamped. Example: forward held with the stick at
            // 0.5 gives 1.5, clamped to 1. Forward and back together cancel to 0, plus the stick.
            moveVertical = Mathf.Clamp(forward.GetHashCode() - reverse.GetHashCode() + padVert, -1, 1);
            moveHorizontal = Mathf.Clamp(right.GetHashCode() - left.GetHashCode() + padHoriz, -1, 1);

            run = keyRun || padRun;
            // Edge detection: runDown is true only in the first frame run is held. Trace: in frame
            // 1, held gives true and sets the latch. In frame 2, held finds the latch and gives
            // false. A released frame clears the latch, so the next press fires again.
            bool check = run;
            if (m_isRunDown && !run)
            {
                m_isRunDown = false;
            }
            else if (m_isRunDown && run)
            {
                check = false;
            }
            runDown = check;
            if (check)
            {
                m_isRunDown = true;
            }


            // Same latch pattern as run, applied to crouch.
            crouch = (keyCrouch || padCrouch);
            check = (keyCrouch || padCrouch);
            if (m_isCrouchDown && !check)
            {
                m_isCrouchDown = false;
            }
            else if (m_isCrouchDown && check)
            {
                check = false;
            }
            crouchDown = check;
            if (check)
            {
                m_isCrouchDown = true;
            }


            // Because of operator precedence, padRun alone sets gamepad mode, even when already in
            // it, and that also skips the keyboard check below for the frame. Stick movement
            // beyond 0.1 counts only when not yet in gamepad mode.
            if (!s_settingUsingGamepad && (padVert > 0.1f || padVert < -0.1f || padHoriz > 0.1f || padHoriz < -0.1f)
                || padRun)
            {
                s_settingUsingGamepad = true;
            }
            else if (s_settingUsingGamepad)
            {
                // Crouch keys are not part of this check, so pressing crouch alone keeps the
                // current mode.
                if (forward || reverse || left || right
                    || keyRun)
                {
                    s_settingUsingGamepad = false;
                }
            }
        }

        /// <summary>
        /// Turns held interact and cancel, from either source, into one-frame interactDown and
        /// cancelDown with the same latch pattern, and switches mode to whichever source was
        /// pressed.
        /// </summary>
        void InteractUpdate()
        {
            bool keyInteract = KeybindManager.IsInput(ActionKey.Interact);
            interact = padInteract || keyInteract;


            bool check = interact;
            if (m_isInteractDown && !check)
            {
                m_isInteractDown = false;
            }
            else if (m_isInteractDown && check)
            {
                check = false;
            }
            interactDown = check;
            if (check)
            {
                m_isInteractDown = true;
            }

            if (!s_settingUsingGamepad)
            {
                if (padInteract)
                {
                    s_settingUsingGamepad = true;
                }
            }
            else
            {
                if (keyInteract)
                {
                    s_settingUsingGamepad = false;
                }
            }



            // keyCancel and padCancel are held states, so the latch is what limits cancelDown to
            // one frame.
            bool keyCancel = KeybindManager.IsInput(ActionKey.Cancel);
            check = padCancel || keyCancel;
            if (m_isCancelDown && !check)
            {
                m_isCancelDown = false;
            }
            else if (m_isCancelDown && check)
            {
                check = false;
            }
            cancelDown = check;
            if (check)
            {
                m_isCancelDown = true;
            }

            if (!s_settingUsingGamepad)
            {
                if (padCancel)
                {
                    s_settingUsingGamepad = true;
                }
            }
            else
            {
                if (keyCancel)
                {
                    s_settingUsingGamepad = false;
                }
            }
        }

        /// <summary>
        /// Both sources here are already one-frame presses (WasPressed and GetKeyDown). The latches
        /// also drop a press that comes in the frame right after one that fired.
        /// </summary>
        void DpadUpdate()
        {
            bool keyConvo1 = Input.GetKeyDown(KeyCode.Alpha1);
            bool keyConvo2 = Input.GetKeyDown(KeyCode.Alpha2);
            bool keyConvo3 = Input.GetKeyDown(KeyCode.Alpha3);
            bool keyConvo4 = Input.GetKeyDown(KeyCode.Alpha4);


            bool check = dPadUp || keyConvo1;
            if (m_isConvo1 && !check)
            {
                m_isConvo1 = false;
            }
            else if (m_isConvo1 && check)
            {
                check = false;
            }
            dialogue1 = check;
            if (check)
            {
                m_isConvo1 = true;
            }


            check = dPadRight || keyConvo2;
            if (m_isConvo2 && !check)
            {
                m_isConvo2 = false;
            }
            else if (m_isConvo2 && check)
            {
                check = false;
            }
            dialogue2 = check;
            if (check)
            {
                m_isConvo2 = true;
            }


            check = dPadDown || keyConvo3;
            if (m_isConvo3 && !check)
            {
                m_isConvo3 = false;
            }
            else if (m_isConvo3 && check)
            {
                check = false;
            }
            dialogue3 = check;
            if (check)
            {
                m_isConvo3 = true;
            }


            check = dPadLeft || keyConvo4;
            if (m_isConvo4 && !check)
            {
                m_isConvo4 = false;
            }
            else if (m_isConvo4 && check)
            {
                check = false;
            }
            dialogue4 = check;
            if (check)
            {
                m_isConvo4 = true;
            }


            // Only the number keys switch back to keyboard mode in this step; the mouse alone does
            // not.
            if (!s_settingUsingGamepad)
            {
                if (dPadUp || dPadDown || dPadLeft || dPadRight)
                {
                    s_settingUsingGamepad = true;
                }
            }
            else
            {
                if (keyConvo1 || keyConvo2 || keyConvo3 || keyConvo4)
                {
                    s_settingUsingGamepad = false;
                }
            }
        }

        /// <summary>
        /// Escape is read with GetKey, a held state, so the latch turns it into a one-frame
        /// pauseDown; the device menu button is already an edge.
        /// </summary>
        void InterfaceUpdate()
        {
            bool keyPause = (Input.GetKey(KeyCode.Escape));


            bool check = keyPause || padPause;
            if (m_isPauseDown && !check)
            {
                m_isPauseDown = false;
            }
            else if (m_isPauseDown && check)
            {
                check = false;
            }
            pauseDown = check;
            if (check)
            {
                m_isPauseDown = true;
            }

            // Menu flags are recomputed only while paused or out of gameplay; during play they
            // keep the values from the last such frame.
            if (GameManager.gamePaused || !GameManager.gamePlaying)
            {
                // The latch makes a held stick fire menuUp once; the stick must come back inside
                // 0.6 before it fires again.
                check = padMenuUp;
                if (m_isMenuUp && !check)
                {
                    m_isMenuUp = false;
                }
                else if (m_isMenuUp && check)
                {
                    check = false;
                }
                menuUp = check;
                if (check)
                {
                    m_isMenuUp = true;
                }


                check = padMenuDown;
                if (m_isMenuDown && !check)
                {
                    m_isMenuDown = false;
                }
                else if (m_isMenuDown && check)
                {
                    check = false;
                }
                menuDown = check;
                if (check)
                {
                    m_isMenuDown = true;
                }

                check = padMenuConfirm;
                if (m_isMenuConfirm && !check)
                {
                    m_isMenuConfirm = false;
                }
                else if (m_isMenuConfirm && check)
                {
                    check = false;
                }
                menuConfirm = check;
                if (check)
                {
                    m_isMenuConfirm = true;
                }
            }



            if (!s_settingUsingGamepad)
            {
                if (padPause || padMenuUp || padMenuDown || padMenuConfirm)
                {
                    s_settingUsingGamepad = true;
                }
            }
            else
            {
                // Only Escape leaves gamepad mode in this step.
                if (keyPause)
                {
                    s_settingUsingGamepad = false;
                }
            }
        }
    }
}
