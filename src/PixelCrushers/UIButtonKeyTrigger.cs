/*
 * Lets a Selectable's dialogue option be triggered by one of four global dialogue inputs, chosen
 * by optionID. Each frame Update checks the shared animator lock, reads the mapped input, and on
 * the first press records the option ID on the animator, submits the Selectable and plays the
 * select sound. m_hadInput latches after that press and is cleared only in OnEnable, so the
 * trigger fires at most once per enable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

using AM.UI;
using AM.GameManagement.InputManagement;

namespace PixelCrushers
{

    [AddComponentMenu("")]
    [RequireComponent(typeof(Selectable))]
    public class UIButtonKeyTrigger : MonoBehaviour
    {
        /// <summary>
        /// Only values 1 to 4 map to an input; any other value leaves optionInput false, so nothing
        /// ever fires.
        /// </summary>
        public int optionID;

        [Tooltip("Trigger the selectable when this input button is pressed.")]
        public string buttonName = string.Empty;

        [Space]
        public Animator _animator;

        public MenuAnimatorLock _animatorLock;

        public ConversationAudioProxy _audioProxy;

        private Selectable m_selectable = null;

        private bool m_hadInput = false;

        private void Awake()
        {
            m_selectable = GetComponent<Selectable>();

            if (m_selectable == null)
            {
                // Turning the component off stops Update from running without a Selectable to
                // submit.
                enabled = false;
            }
        }

        void OnEnable()
        {
            m_hadInput = false;
        }


        void Update()
        {
            // While the menu animator is locked, presses are ignored rather than queued.
            if (_animatorLock.isLocked)
            {
                return;
            }

            bool optionInput = false;

            switch (optionID)
            {
                case 1:
                    optionInput = GlobalInput.dialogue1;
                    break;
                case 2:
                    optionInput = GlobalInput.dialogue2;
                    break;
                case 3:
                    optionInput = GlobalInput.dialogue3;
                    break;
                case 4:
                    optionInput = GlobalInput.dialogue4;
                    break;
            }

            if (optionInput && !m_hadInput)
            {
                m_hadInput = true;

                // Set before the submit, so the animator already holds which option was chosen
                // when the submit runs.
                _animator.SetInteger("Input ID", optionID);

                // Sends a submit event to the Selectable's GameObject through the current
                // EventSystem.
                ExecuteEvents.Execute(m_selectable.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.submitHandler);

                if(_audioProxy._selectResponse != null)
                {
                    _audioProxy._selectResponse.Play();
                }
            }
        }

    }

}
