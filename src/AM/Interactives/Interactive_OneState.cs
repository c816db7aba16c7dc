/*
 * Base interactive component. Start collects the ControlBase and BehaviourBase components on this
 * GameObject and registers Interact with an InteractiveDemo, falling back to this object's
 * Collider when none is assigned. The default Interact applies controls, activates behaviours and
 * ends the interaction; subclasses override it and call these steps themselves.
 */
using UnityEngine;
using cakeslice;

namespace AM.Interactives {

    [AddComponentMenu("AM/Interactives/Interactive One State")]
    public class Interactive_OneState : MonoBehaviour
    {
        public Collider _collider;
        public Outline[] _outlines;
        protected ControlBase[] m_controls;
        protected BehaviourBase[] m_behaviours;
        protected InteractiveDemo m_interactive = new InteractiveDemo();

        protected virtual void Start ()
        {
            if (_collider == null)
                _collider = GetComponent<Collider>();

            m_controls = GetComponents<ControlBase>();
            m_behaviours = GetComponents<BehaviourBase>();

            m_interactive.Init(Interact, _collider, this, _outlines);
        }

        protected virtual void OnDestroy ()
        {
            m_interactive.DestroyInteractive();
        }

        public void RemoteInteract ()
        {
            PlayerProxy.motor.freeze = false;
            PlayerProxy.motor.properties.interaction.ManualInteract(m_interactive);
        }

        public virtual void Interact ()
        {
            ApplyControls();
            Activate();
            m_interactive.EndInteract();
        }

        private void OnEnable ()
        {
            m_interactive.OnEnable();
        }

        protected void ApplyControls ()
        {
            for (int i = 0; i < m_controls.Length; i++)
                m_controls[i].ApplyControl();
        }

        protected virtual void Activate ()
        {
            // Only behaviours whose active flag is set are activated; both arrays are filled in
            // Start, so these helpers must not run before it.
            for (int i = 0; i < m_behaviours.Length; i++)
                if (m_behaviours[i].active) m_behaviours[i].Activate();
        }

        public InteractiveDemo interactive { get { return m_interactive; }}
    }
}
