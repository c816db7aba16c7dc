/*
 * Shows _messageText as a Dialogue System alert each time the behaviour is activated, after the
 * base activation runs.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;

namespace AM.Interactives
{
    public class Behaviour_AlertMessage : BehaviourBase
    {
        public string _messageText;

        protected override void OnActivation()
        {
            base.OnActivation();

            DialogueManager.ShowAlert(_messageText);
        }
    }
}
