/*
 * Shows one rebindable action on a menu row: the action's enum name as the label and
 * KeybindManager's name for its current input as the value.
 */
using UnityEngine;
using AM.GameManagement.InputManagement;


namespace AM.GameManagement.Menues
{
    public class KeybindButton : MonoBehaviour
    {
        public MenuOptionPair _menuOptionPair;
        public ActionKey actionKey;

        /// <summary>
        /// Read from KeybindManager on each access, so it follows rebinding without a refresh.
        /// </summary>
        public AssignedInput assignedInput
        {
            get
            {
                return KeybindManager.GetAssignment(actionKey);
            }
        }
        

        public void UpdateText()
        {
            _menuOptionPair._label.text = actionKey.ToString();
            _menuOptionPair._value.text = KeybindManager.GetName(actionKey);
        }
    }
}
