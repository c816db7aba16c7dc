using UnityEngine;

namespace AM.Interactives {

    [DisallowMultipleComponent]
    [AddComponentMenu("AM/Interactives/Interactive Remote")]
	public class Interactive_Remote : Interactive_OneState
    {
        /// <summary>
        /// Forwards the interaction to another interactive, so a separate collider can trigger it.
        /// </summary>
        public Interactive_OneState _target;

        public override void Interact ()
        {
            // Ends the remote's own interactive first, so the remote can be used again.
            m_interactive.EndInteract();
            _target.Interact();
        }
    }
}
