/*
 * One-frame event flags raised by LocomotionControl (jump started, landed, hit a ceiling) plus
 * persistent control flags; Reset clears the event flags for the next cycle.
 */
using System;
using UnityEngine;

namespace EVVENEX.Internal {

    [Serializable]
    public class Signals {

        #region Variables

        // we should alwas lock them, sometimes we want freeze the state
        private bool m_lockControls;
        private bool m_freeze;

        // build list messages here, play with lifetime
        private bool m_hasLanded;

        private bool m_hasOverheadCollision;
        /// <summary>
        /// Set when a jump launches; while true, ApplyMovement skips the downward snap that keeps a
        /// grounded character on slopes.
        /// </summary>
        private bool m_hasJump;
        private bool m_hasCrouch;

        /// <summary>
        /// When set, the next landing skips raising hasLanded and clears this flag, so it
        /// suppresses one landing only.
        /// </summary>
        private bool m_skipNextLanded;

        #endregion

        #region Properties

        public bool lockControls { get { return m_lockControls; } set { m_lockControls = value; } }
        public bool freeze { get { return m_freeze; } set { m_freeze = value; } }

        public bool hasLanded { get { return m_hasLanded; } set { m_hasLanded = value; } }
        public bool hasOverheadCollision { get { return m_hasOverheadCollision; } set { m_hasOverheadCollision = value; } }
        public bool hasJump { get { return m_hasJump; } set { m_hasJump = value; } }
        public bool hasCrouch { get { return m_hasCrouch; } set { m_hasCrouch = value; } }

        public bool skipNextLandingCall { get { return m_skipNextLanded; } set { m_skipNextLanded = value; } }

        #endregion

        #region Public Methods

        // Begin state reset for the next cycle
        public void Reset () {
            // lockControls, freeze and skipNextLandingCall survive Reset.
            hasJump = false;
            hasLanded = false;
            hasOverheadCollision = false;
            hasCrouch = false;
        }

        #endregion
    }
}
