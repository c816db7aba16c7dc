using UnityEngine;

namespace EVVENEX.Internal {
    [System.Serializable]
    public class Character {

        #region Variables

        // Find the main camera, if null assume this is not a first-person controller object
        private Camera m_camera;

        // Identify this controller with physics only
        public CharacterController controller;
        [TooltipAttribute("This should match the physics matrix")]
        public LayerMask collisionLayers;

        #endregion

        #region Properties

        /// <summary>Return the main camera, cached on first access</summary>
        public Camera camera {
            get {
                // A destroyed camera compares equal to null in Unity, so Camera.main is looked up
                // again on the next access.
                if (m_camera == null)
                    m_camera = Camera.main;

                return m_camera;
            }
        }

        #endregion


    }
}
