/*
 * Reads a Dialogue System variable as a string and compares it with _targetValue, ignoring case. A
 * match activates _whenTrueBehaviours and deactivates _whenFalseBehaviours, and a mismatch does
 * the reverse. Both paths log which branch ran.
 */
using PixelCrushers.DialogueSystem;
using UnityEngine;
using UnityEngine.Events;

namespace AM.Interactives
{
    public class Control_VariableToggle : ControlBase
    {
        public string _variable;
        [Space]
        public string _targetValue;

        public BehaviourBase[] _whenTrueBehaviours;
        public BehaviourBase[] _whenFalseBehaviours;

        public override void ApplyControl()
        {
            string value = DialogueLua.GetVariable(_variable).asString;
            
            // For example, the value "Open" matches a _targetValue of "open". ToLower with no
            // arguments uses the current culture.
            if (value.ToLower() == _targetValue.ToLower())
            {
                OnTrue();
            }
            else
            {
                OnFalse();
            }
        }

        void OnTrue()
        {
            Debug.LogError("True");
            
            for (int i = 0; i < _whenTrueBehaviours.Length; i++)
            {
                _whenTrueBehaviours[i].active = true;
            }

            for (int i = 0; i < _whenFalseBehaviours.Length; i++)
            {
                _whenFalseBehaviours[i].active = false;
            }
        }

        void OnFalse()
        {
            Debug.LogError("False");

            for (int i = 0; i < _whenTrueBehaviours.Length; i++)
            {
                _whenTrueBehaviours[i].active = false;
            }

            for (int i = 0; i < _whenFalseBehaviours.Length; i++)
            {
                _whenFalseBehaviours[i].active = true;
            }
        }
    }
}
