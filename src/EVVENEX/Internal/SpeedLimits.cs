/*
 * Per-direction multipliers that ApplySpeedLimits applies to local input before speed scaling;
 * with enabled false the input is returned unchanged.
 */
using System;
using UnityEngine;

namespace EVVENEX.Internal {
    [Serializable]
    public class SpeedLimits {

        #region Variables

        [TooltipAttribute("Multiplier for reducing speed while running")]
        [Range(0f, 1f)]
        public float runStrafe = 0.8f;

        /// <summary>
        /// Applied only when local z is zero or negative, so forward input keeps full speed; full
        /// backward running input of −1 becomes −0.65.
        /// </summary>
        [TooltipAttribute("Multiplier for reducing speed while running")]
        [Range(0f, 1f)]
        public float runBack = 0.65f;

        [TooltipAttribute("Multiplier for reducing speed while walking")]
        [Range(0f, 1f)]
        public float walkStrafe = 1f;

        [TooltipAttribute("Multiplier for reducing speed while walking")]
        [Range(0f, 1f)]
        public float walkBack = 0.5f;

        public bool enabled = true;

        #endregion

    }
}
