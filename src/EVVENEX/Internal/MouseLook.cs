using System;
using UnityEngine;
using AM.GameManagement;
using InputManagement = AM.GameManagement.InputManagement;
using UnityEngine.Events;

namespace EVVENEX.Internal {
    /// <summary>
    /// Yaw turns the body (motor) and pitch turns only the camera, so the character never tilts.
    /// </summary>
    [Serializable]
    public class MouseLook : CharacterBehaviour {
        #region Variables

        /// <summary>
        /// The last instance to run Init wins. ForceRotation before any Init throws
        /// NullReferenceException.
        /// </summary>
        private static MouseLook instance;

        public float _xSensitivity = 2f;
        public float _ySensitivity = 2f;
        public bool _clampVerticalRotation = true;
        public float _minimumX = -90F;
        public float _maximumX = 90F;
        public bool _smooth = true;
        public float _smoothTime = 30;
        public bool _lockCursor = true;
        public bool _escapeUnlocks = true;
        private bool m_cursorIsLocked = true;

        private Quaternion m_motorTargetRot;
        private Quaternion m_cameraTargetRot;
        private Transform m_motor;

        public float _XRange = 25f;
        private Vector3 m_clampTarget;
        private Vector3 m_clampPos;
        public float _YRange = 25f;
        private Vector3 m_clampStart;
        private float m_lockPos;

        public float _smoothSnap = 0.01f;

        private float m_motorInput;
        private float m_camInput;

        #endregion

        #region Private Methods

        // This behaviour runs in the override pass
        protected override BehaviourUpdateMode updateMode {
            get { return BehaviourUpdateMode.Override; }
        }

        // Initialize this class, and forward the parent class to accessible here
        public override void Init (J23Control parent) {
            // Initialize
            base.Init(parent);
            instance = this;
            // We'll motor the player's body forwards and backwards while facing the camera
            m_motor = parent.transform;
            // Store the starting rotations of the motor and camera
            m_motorTargetRot = m_motor.localRotation;
            // Needs a main camera at Init, because Character.camera falls back to Camera.main.
            m_cameraTargetRot = properties.character.camera.transform.localRotation;
        }

        // Calculate and apply rotation to the motor and camera
        public override void Update () {
            // Define base
            base.Update();
            // Lock the cursor within the window
            UpdateCursorLock();

            // if we're active, typical and free range camera rotation
            if (active)
                LookRotation();
            else
                LockedRotation();

            // Applied every frame, even when locked, so stored targets always overwrite other
            // rotations.
            ApplyRotation();
        }

        private void LockedRotation () {

            // While locked, yaw follows whatever turned the body, so looking resumes from there;
            // pitch is kept.
            m_motorTargetRot = Quaternion.Euler(0, m_motor.eulerAngles.y, 0);
        }

        // Simple Mouselook
        private void LookRotation () {
            float horizontalInput = InputManagement.GlobalInput.lookHorizontal * _xSensitivity;
            // Inverted because a positive x euler tilts the camera down.
            float verticalInput = InputManagement.GlobalInput.lookVertical * _ySensitivity * -1;

            // Snap speed back within a range to avoid subpixel movement
            if (!_smooth || Mathf.Abs(m_motorInput - horizontalInput) < _smoothSnap)
                m_motorInput = horizontalInput;
            else
                // Return a value between previous mouse movement and current where the step is after smooth time when the step is multiplied to the interpreted Time.deltaTime
                m_motorInput = Mathf.SmoothStep(m_motorInput, horizontalInput, _smoothTime * Time.deltaTime);

            if (!_smooth || Mathf.Abs(m_camInput - verticalInput) < _smoothSnap)
                m_camInput = verticalInput;
            else
                // Return a value between previous mouse movement and current where the step is after smooth time when the step is multiplied to the interpreted Time.deltaTime
                m_camInput = Mathf.SmoothStep(m_camInput, verticalInput, _smoothTime * Time.deltaTime);

            // clamp vertical rotation
            if (_clampVerticalRotation) {
                float camEuler = properties.character.camera.transform.localEulerAngles.x;

                // localEulerAngles is 0..360, so it is mapped to -180..180: 350 becomes -10.
                if (camEuler >= 180)
                    camEuler -= 360;
                else if (camEuler <= -180)
                    camEuler += 360;

                // Trims the step so pitch stops at _minimumX and _maximumX (±90 by default). At 85
                // with input 10, the 5 over is removed and the step is 5.
                if (m_camInput > 0 && m_camInput + camEuler >= _maximumX)
                    m_camInput -= (m_camInput + camEuler) - _maximumX;
                else if (m_camInput < 0 && m_camInput + camEuler <= _minimumX)
                    m_camInput -= (m_camInput + camEuler) - _minimumX;
            }

            // Targets accumulate by multiplication, so per-frame input adds to the existing
            // rotation.
            m_motorTargetRot *= Quaternion.Euler(0, m_motorInput, 0);
            m_cameraTargetRot *= Quaternion.Euler(m_camInput, 0, 0);
        }

        // Update the motor and camera
        private void ApplyRotation () {
            // Body (X)
            m_motor.localRotation = m_motorTargetRot;
            // Eye (Up & Down)
            properties.character.camera.transform.localRotation = m_cameraTargetRot;
            // Weapon view camera
            PlayerProxy.cameraProxy._flareCamera.transform.rotation = properties.character.camera.transform.rotation;
        }

        #endregion

        #region Public Methods

        // Lock cursor within application. If this doesn't fire it will be assumed that locked Properties happened externally
        private void UpdateCursorLock () {
            if (_lockCursor)
                InternalLockUpdate();
        }

        // Internal locking
        private void InternalLockUpdate () {
            // Lock it
            if (_escapeUnlocks && InputManagement.GlobalInput.pauseDown && GameManager.gamePaused)
                m_cursorIsLocked = false;
            else if (InputManagement.GlobalInput.interactDown)
                m_cursorIsLocked = true;

            // Update Cursor state
            if (m_cursorIsLocked && Cursor.lockState != CursorLockMode.Locked) {
                // Only written when the state differs, avoiding repeated cursor state changes
                // every frame.
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
            else if (!m_cursorIsLocked && Cursor.lockState != CursorLockMode.Confined) {
                Cursor.lockState = CursorLockMode.Confined;
                Cursor.visible = true;
            }
        }

        /// <summary>
        /// Force script to take opportunity to skip mouse look, and return to default rotation
        /// </summary>
        private void DoForceRotation () {
            m_motorTargetRot = m_motor.localRotation;
            m_cameraTargetRot = Quaternion.identity;
            properties.character.camera.transform.localRotation = Quaternion.identity;
        }

        public static void ForceRotation () { instance.DoForceRotation(); }

        #endregion
    }
}
