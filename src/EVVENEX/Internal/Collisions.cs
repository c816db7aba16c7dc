/*
 * Holds the latest ground contact for the character. OnControllerColliderHit records the point,
 * normal and collider of upward-facing hits, and LocomotionControl reads groundNormal and
 * contactPoint to tilt ground velocity and to test for sliding.
 */
using System;
using UnityEngine;

namespace EVVENEX.Internal {
    [Serializable]
    public class Collisions {

        #region Variables

        // Collider this player is on top of
        private Collider m_currentSurface;

        private Vector3 _contactPoint;

        private Vector3 _groundNormal;

        /// <summary>
        /// A field rather than a property, so SlideCheck can pass it as an out argument to
        /// Physics.Raycast and then read its normal.
        /// </summary>
        public RaycastHit hit;

        // Raycast distance
        private float m_rayDistance;

        #endregion

        #region Properties

        public Collider currentSurface { get { return m_currentSurface; } set { m_currentSurface = value; } }

        public Vector3 contactPoint {
            get { return _contactPoint; }
            set { _contactPoint = value; }
        }

        public Vector3 groundNormal {
            get { return _groundNormal; }
            set { _groundNormal = value; }
        }

        public float rayDistance { get { return m_rayDistance; } set { m_rayDistance = value; } }

        #endregion

        #region Private Methods

        /// <summary>
        /// Only hits with a positive normal y count as ground; wall and ceiling hits leave the
        /// previous ground data in place.
        /// </summary>
        public void OnControllerColliderHit (ControllerColliderHit hit) {
            // This was a ground hit of some kind
            if (hit.normal.y > 0) {
                contactPoint = hit.point;
                groundNormal = hit.normal;
                currentSurface = hit.collider;
            }
        }

        #endregion
    }
}
