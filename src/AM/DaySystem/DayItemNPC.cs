/*
 * An NPC that is reset each day, with a dialogue trigger, an animator and a head-look control. The
 * reset clears its conversation, head look and focus override and sends an idle animation trigger.
 * Set then activates it, places it, gives it a conversation and fires an animation for the current
 * day.
 */
using UnityEngine;
using AM.GameManagement;
using PixelCrushers.DialogueSystem;
using AM.Character;

namespace AM.DaySystem
{
    public class DayItemNPC : DayItem
    {
        public InteractiveDialogueTrigger _dialogueTrigger;
        public Animator _animator;
        public HeadlookControl _headLook;

        [Space]
        public Transform _defaultConversationFocus;
        /// <summary>
        /// Optional override of the conversation focus. While it is null, conversationFocus returns
        /// the default transform, and assigning null restores that default.
        /// </summary>
        Transform m_overrideConversationFocus;
        public Transform conversationFocus
        {
            get
            {
                return m_overrideConversationFocus == null ? _defaultConversationFocus : m_overrideConversationFocus;
            }
            set
            {
                m_overrideConversationFocus = value;
            }
        }


        /// <summary>
        /// When set, the daily reset keeps whatever conversation the trigger already holds.
        /// </summary>
        public bool _forceConversation;



        protected override void DoSetDefaults()
        {
            if (!_forceConversation)
                SetConversation(string.Empty);

            if (_headLook != null)
                _headLook.SetDefaults();

            conversationFocus = null;
            // Sends the animator a trigger named exactly Idle A.
            SetAnimation("Idle A");
        }


        public void Set(Transform location, string conversation, string animation)
        {
            // Activates the GameObject directly rather than through the virtual SetActive.
            gameObject.SetActive(true);

            SetLocation(location);
            SetConversation(conversation);
            SetAnimation(animation);
        }


        public void SetLocation(Transform location)
        {
            // Copies the world position and rotation of the given transform.
            transform.position = location.position;
            transform.rotation = location.rotation;
        }


        public void SetConversation(string conversation)
        {
            _dialogueTrigger.conversation = conversation;
        }


        public void SetAnimation(string animation)
        {
            // Does nothing when no animator is assigned.
            if (_animator != null) _animator.SetTrigger(animation);
        }


        public void SetHeadlook(float bodyWeight, float headWeight, float eyesWeight, float clampWeight)
        {
            // Copies the four weights straight onto the head-look component, and ignores the call
            // when none is assigned.
            if (_headLook == null)
                return;

            _headLook._bodyWeight = bodyWeight;
            _headLook._headWeight = headWeight;
            _headLook._eyesWeight = eyesWeight;
            _headLook._clampWeight = clampWeight;
        }
    }
}
