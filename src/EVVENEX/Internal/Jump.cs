/*
 * Shared jump state read and written by LocomotionControl: JumpInput buffers a press into
 * wantsJump, JumpHandler launches it when grounded, and JumpLanding clears onJump and starts the
 * bunny-hop delay.
 */
using System;
using UnityEngine;

namespace EVVENEX.Internal {
    [Serializable]
    public class Jump {

        #region Variables

        // Is this the default timer
        private float m_inputTime;

        /// <summary>
        /// Earliest time a new press is accepted while bunny hopping is disabled; each landing sets
        /// it to Time.time + 0.1.
        /// </summary>
        private float m_bunnyHopTime;

        // Derrived from jump height and gravity
        private float m_jumpHeightActual;
        private float m_jumpModifier;

        private bool m_wantsJump;
        private bool m_inputHeld;
        private bool m_onJump;
        private bool m_active = true;

        // How high can this character/controller jump?
        [TooltipAttribute("Jump height, gravity independent")]
        public float jumpHeight = 1.1f;

        /// <summary>
        /// With false, any press passes the gate; with true, a press also needs onJump cleared and
        /// bunnyHopTime passed.
        /// </summary>
        [TooltipAttribute("Force delay on land before play can jump again")]
        public bool disableBunnyhop = true;    // Cannot jump again, until at least a short timeout has occured since last jump

        public bool enabled = true;

        #endregion

        #region Properties

        /// <summary>
        /// Deadline for a buffered press: set to Time.time + 0.125 when accepted, after which
        /// JumpInput clears wantsJump.
        /// </summary>
        public float inputTime {
            get { return m_inputTime; }
            set { m_inputTime = value; }
        }

        public float bunnyHopTime {
            get { return m_bunnyHopTime; }
            set { m_bunnyHopTime = value; }
        }

        /// <summary>
        /// Upward speed added on launch, from GetActualJumpHeight: height 1.1 and gravity 12 give
        /// 1.41429 × √13.2 ≈ 5.14.
        /// </summary>
        public float jumpHeightActual {
            get { return m_jumpHeightActual; }
            set { m_jumpHeightActual = value; }
        }

        public float jumpModifier {
            get { return m_jumpModifier; }
            set { m_jumpModifier = value; }
        }

        public bool wantsJump {
            get { return m_wantsJump; }
            set { m_wantsJump = value; }
        }

        public bool inputHeld {
            get { return m_inputHeld; }
            set { m_inputHeld = value; }
        }

        public bool onJump {
            get { return m_onJump; }
            set { m_onJump = value; }
        }

        public bool active {
            get { return m_active; }
            set { m_active = value; }
        }

        #endregion

    }
}
