/*
 * Tuning values that LocomotionControl reads each frame for speed, gravity and acceleration.
 */
using System;

using UnityEngine;

namespace EVVENEX.Internal {
    [Serializable]
    public class Movement {
        #region Serialzied Fields

        /// <summary>
        /// Chooses toggle running (runDown flips wantsRunning) or hold running.
        /// </summary>
        [TooltipAttribute("Do we toggle or hold to crouch?")]
        public bool runToggle= false;

        [TooltipAttribute("Forward speed m/sec")]
        public float walkSpeed = 1.5f;

        [TooltipAttribute("Run speed m/sec")]
        public float runSpeed = 2.85f;

        [TooltipAttribute("Gravity strentch (separate to physics)")]
        public float gravity = 12f;

        /// <summary>
        /// False replaces horizontal velocity outright; true moves it toward the target by at most
        /// the acceleration × deltaTime, e.g. 15 at 60 fps gives 0.25 per frame.
        /// </summary>
        [TooltipAttribute("Do we calculate velocity or move at a constant rate")]
        public bool useVelocity= true;

        [TooltipAttribute("Max ground velocity increase")]
        public float groundAcceleration = 15f;

        [TooltipAttribute("Max air velocity increase")]
        public float airAcceleration = 5f;

        [TooltipAttribute("Can the player run")]
        public bool enabled = true;
        #endregion
    }
}
