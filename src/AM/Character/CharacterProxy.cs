/*
 * Holds a character's Animator and head-look component, plus a conversation focus that callers can
 * temporarily replace without losing the focus assigned in the inspector.
 */
using UnityEngine;

namespace AM.Character
{
    /// <summary>
    /// The override focus wins whenever set; assigning null returns to _conversationFocus.
    /// </summary>
    public class CharacterProxy : MonoBehaviour
    {
        public Animator _animator;
        public HeadlookControl _headLook;

        public Transform _conversationFocus;
        private Transform m_overrideFocus;

        public Transform conversationFocus
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed override transform as
                // unset, so the getter falls back to the inspector focus.
                if (m_overrideFocus == null)
                {
                    return _conversationFocus;
                }

                return m_overrideFocus;
            }
            set { m_overrideFocus = value; }
        }
    }
}
