// Stand-in for the Dialogue System's DialogueSystemTrigger: starts its conversation with this object as conversant.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public class DialogueSystemTrigger : MonoBehaviour
    {
        public string conversation;

        /// <summary>A const in the Dialogue System; a property here so a subclass can reach it through base.</summary>
        protected float MarginToAllowTriggerExit
        {
            get { return 0.2f; }
        }

        public virtual void Awake()
        {
        }

        public virtual void TryStart(Transform actor)
        {
            if (string.IsNullOrEmpty(conversation)) return;
            DialogueManager.StartConversation(conversation, actor, transform);
        }
    }
}
