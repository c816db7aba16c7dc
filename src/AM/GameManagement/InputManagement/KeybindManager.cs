/*
 * Maps game actions to keyboard keys or mouse buttons and answers per-frame input queries for
 * them. The static keybinds table holds the bindings: IsInput and IsInputDown look an action up
 * with GetAssignment, then ask Unity's Input class about that key or button. Rebinding runs
 * through DetectInput, which takes the last GUI event captured by OnGUI, and Identify, which
 * writes the pressed key or mouse button into the caller's AssignedInput and, for keys, swaps any
 * other binding off that key. OverrideInput marks an action as held, and the mark counts for
 * IsInput until this component's next LateUpdate.
 */
using System.Collections.Generic;
using UnityEngine;

namespace AM.GameManagement.InputManagement
{
    public class KeybindManager : MonoBehaviour
    {
        /// <summary>
        /// Latest GUI event, copied in OnGUI and read by GetEvent during rebinding; GetEvent sets
        /// it to null when a key event carries no key code.
        /// </summary>
        static Event currentEvent;
        
        /// <summary>
        /// Scene instance cached by the instance getter on first use.
        /// </summary>
        static KeybindManager s_instance;

        /// <summary>
        /// Actions forced on by OverrideInput. IsInput reports these as held, and LateUpdate
        /// empties the list.
        /// </summary>
        List<ActionKey> m_heldKeys = new List<ActionKey>();
        public int SmoothMin = 3;
        public int SmoothDelta = 250;

        // Mouse smoothing.
        static List<float> smoothListX = new List<float>();
        static List<float> smoothListY = new List<float>();
        static float smoothFrames = 20;
        static float smoothAvg = 0f;

        public AnimationCurve _mouseCurve;

        /// <summary>
        /// Finds the KeybindManager in the scene on first use and caches it. IsInput and
        /// OverrideInput both go through this, so one must exist in the loaded scene.
        /// </summary>
        public static KeybindManager instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<KeybindManager>();
                }

                return s_instance;
            }
            set
            {
                if (s_instance == null)
                {
                    s_instance = FindObjectOfType<KeybindManager>();
                }

                s_instance = value;
            }
        }

        /// <summary>
        /// Default bindings. The keyboard entries use the KeyCode constructor and keep isMouse at
        /// -1. Interact and Cancel use the int constructor, so they are mouse buttons 0 and 1 with
        /// key left at KeyCode.None. Rebinding edits these AssignedInput objects in place.
        /// </summary>
        public static KeyBind[] keybinds = new KeyBind[]
        {
            new KeyBind(ActionKey.Forward, KeyCode.W),
            new KeyBind(ActionKey.Back, KeyCode.S),
            new KeyBind(ActionKey.Left, KeyCode.A),
            new KeyBind(ActionKey.Right, KeyCode.D),
            new KeyBind(ActionKey.Run, KeyCode.LeftShift),
            new KeyBind(ActionKey.Crouch, KeyCode.LeftControl),
            new KeyBind(ActionKey.Interact, 0),
            new KeyBind(ActionKey.Cancel, 1)
        };

        /// <summary>
        /// Unity can call OnGUI several times a frame, once for each GUI event, so the field keeps
        /// whichever event came last.
        /// </summary>
        void OnGUI()
        {
            currentEvent = Event.current;
        }

        /// <summary>
        /// Overrides are cleared after Update has run, so an override reads as held in IsInput only
        /// until this point in the frame.
        /// </summary>
        void LateUpdate()
        {
            if (m_heldKeys.Count == 0)
                return;

            m_heldKeys.Clear();
        }

        #region Input Detection

        /// <summary>
        /// Checks overrides first and then the binding. An isMouse of -1 means a keyboard key
        /// polled with Input.GetKey, and any other value is a mouse button index passed to
        /// Input.GetMouseButton. A key binding left at KeyCode.None never counts as held.
        /// </summary>
        public static bool IsInput(ActionKey ak)
        {
            if (instance.m_heldKeys.Contains(ak))
            {
                return true;
            }

            AssignedInput ai = GetAssignment(ak);

            if (ai.isMouse == -1)
            {
                if (ai.key == KeyCode.None)
                    return false;

                return Input.GetKey(ai.key);
            }
            else
            {
                return Input.GetMouseButton(ai.isMouse);
            }
        }

        ///<summary>
        /// Returns true if input down 
        ///</summary>
        public static bool IsInputDown(ActionKey ak)
        {
            // Decodes the binding the same way as IsInput but is true only on the frame of the
            // press. Overrides from OverrideInput are not consulted here.
            AssignedInput ai = GetAssignment(ak);

            if (ai.isMouse == -1)
            {
                if (ai.key == KeyCode.None)
                    return false;

                return Input.GetKeyDown(ai.key);
            }
            else
            {
                return Input.GetMouseButtonDown(ai.isMouse);
            }
        }
        #endregion

        /// <summary>
        /// Turns a GUI event or a mouse press into a binding, writing into the caller's
        /// AssignedInput object and returning true when something was recognized. The checks run in
        /// order: shift, then any key, then mouse buttons. A null event returns false before any
        /// mouse button is polled.
        /// </summary>
        public static bool Identify(Event e, ref AssignedInput assignedInput)
        {
            if (e == null)
                return false;

            /// Modifier key. Shift isn't recognized this way. Handle manually.
            if (e.shift)
            {
                // HandleDuplicates must run before the new key is written, because it hands this
                // binding's current key and isMouse to every other binding that holds the new key.
                // After the write it would hand over the new key itself.
                HandleDuplicates(KeyCode.LeftShift, ref assignedInput);
                assignedInput.key = KeyCode.LeftShift;
                assignedInput.isMouse = -1;
                return true;
            }

            /// Is a key
            if (e.isKey)
            {
                // Escape is rejected, so it can never be bound through Identify and the caller
                // gets false.
                if (e.keyCode == KeyCode.Escape)
                {
                    return false;
                }

                HandleDuplicates(e.keyCode, ref assignedInput);
                assignedInput.key = e.keyCode;
                assignedInput.isMouse = -1;
                return true;
            }

            // Mouse buttons are polled from Input rather than read from the event, lowest index
            // first, so pressing buttons 0 and 1 together binds 0. These branches skip
            // HandleDuplicates, so another action on the same button keeps it.
            if (Input.GetMouseButtonDown(0))
            {
                assignedInput.key = KeyCode.None;
                assignedInput.isMouse = 0;
                return true;
            }

            if (Input.GetMouseButtonDown(1))
            {
                assignedInput.key = KeyCode.None;
                assignedInput.isMouse = 1;
                return true;
            }

            if (Input.GetMouseButtonDown(2))
            {
                assignedInput.key = KeyCode.None;
                assignedInput.isMouse = 2;
                return true;
            }

            if (Input.GetMouseButtonDown(3))
            {
                assignedInput.key = KeyCode.None;
                assignedInput.isMouse = 3;
                return true;
            }

            if (Input.GetMouseButtonDown(4))
            {
                assignedInput.key = KeyCode.None;
                assignedInput.isMouse = 4;
                return true;
            }

            if (Input.GetMouseButtonDown(5))
            {
                assignedInput.key = KeyCode.None;
                assignedInput.isMouse = 5;
                return true;
            } 
            
            if (Input.GetMouseButtonDown(6))
            {
                assignedInput.key = KeyCode.None;
                assignedInput.isMouse = 6;
                return true;
            }

            else return false;
        }

        /// <summary>
        /// Swap on conflict: any other binding already on newKeyCode takes the old key or mouse
        /// button of the binding being changed. For example, rebinding Forward (W) to S moves Back
        /// from S to W. The reference check skips the binding being edited.
        /// </summary>
        static void HandleDuplicates(KeyCode newKeyCode, ref AssignedInput assignedInput)
        {
            // Every binding that shares newKeyCode takes the old assignment, not only the first
            // one found.
            for (int i = 0; i < keybinds.Length; i++)
            {
                if (keybinds[i].assignedInput == assignedInput)
                    continue;

                if (keybinds[i].assignedInput.key == newKeyCode)
                {
                    keybinds[i].assignedInput.key = assignedInput.key;
                    keybinds[i].assignedInput.isMouse = assignedInput.isMouse;
                }
            }
        }

        #region External Input Methods

        /// <summary>
        /// Returns the input from player.
        /// </summary>
        public static bool DetectInput(ref AssignedInput assignedInput)
        {
            // GetEvent may rewrite the key code of a shift event or drop a keyless key event
            // before Identify sees it.
            Event e = GetEvent();
            
            return Identify(e, ref assignedInput);
        }

        #region Find Assignments

        /// <summary>
        /// Linear search of keybinds in which the first entry for the action wins. An action with
        /// no entry logs an error and yields null, so each ActionKey passed in needs an entry.
        /// </summary>
        public static AssignedInput GetAssignment(ActionKey actionKey)
        {
            for (int i = 0; i < keybinds.Length; i++)
            {
                if (keybinds[i].actionKey == actionKey)
                {
                    return keybinds[i].assignedInput;
                }
            }

            Debug.LogError("No assignment found for " + actionKey.ToString());

            return null;
        }
        #endregion
        
        #endregion


        #region Name Loaders
        /// <summary>
        /// Prepares the stored event for Identify. With shift held, the event's keyCode becomes
        /// LeftShift. A key event whose keyCode is None, as typed-character events have, is
        /// discarded by nulling the stored field, which then stays null until the next OnGUI.
        /// </summary>
        static Event GetEvent()
        {
            if (currentEvent != null && currentEvent.shift)
            {
                currentEvent.keyCode = KeyCode.LeftShift;
            }
            else if (currentEvent != null && currentEvent.isKey && currentEvent.keyCode == KeyCode.None)
            {
                currentEvent = null;
            }

            return currentEvent;
        }

        public static string GetName(ActionKey key)
        {
            return GetName(GetAssignment(key));
        }

        /// <summary>
        /// A keyboard key takes precedence. Otherwise mouse buttons 0 to 6 get fixed labels, and
        /// any other value, including -1 with no key, gives an empty string.
        /// </summary>
        public static string GetName(AssignedInput ai)
        {
            if (ai.key != KeyCode.None)
            {
                return GetName(ai.key);
            }
            else if (ai.isMouse >= 0)
            {
                switch (ai.isMouse)
                {
                    case 0:
                        return "L Mouse";

                    case 1:
                        return "R Mouse";

                    case 2:
                        return "M Mouse";

                    case 3:
                        return "Mouse3";

                    case 4:
                        return "Mouse4";

                    case 5:
                        return "Mouse5";
                    
                    case 6:
                        return "Mouse6";

                    default:
                        return string.Empty;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Only listed keys get a custom label. The default returns the KeyCode member name, so
        /// KeyCode.Q gives "Q".
        /// </summary>
        public static string GetName(KeyCode kc)
        {
            switch (kc)
            {
                case KeyCode.Tab:
                    return "Tab";

                case KeyCode.Backspace:
                    return "Backspace";

                case KeyCode.CapsLock:
                    return "Capslock";

                case KeyCode.LeftShift:
                    return "L shift";

                case KeyCode.LeftAlt:
                    return "L Alt";

                case KeyCode.LeftControl:
                    return "L ctrl";

                case KeyCode.Space:
                    return "Space";

                case KeyCode.AltGr:
                    return "AltGr";

                case KeyCode.RightAlt:
                    return "R alt";

                case KeyCode.RightShift:
                    return "R shift";

                case KeyCode.RightControl:
                    return "R ctrl";

                case KeyCode.UpArrow:
                    return "Up";
                
                case KeyCode.DownArrow:
                    return "Down";
                
                case KeyCode.LeftArrow:
                    return "Left";
                
                case KeyCode.RightArrow:
                    return "Right";

                case KeyCode.Delete:
                    return "Delete";

                case KeyCode.Home:
                    return "Home";

                case KeyCode.End:
                    return "End";

                case KeyCode.Return:
                    return "Return";

                case KeyCode.ScrollLock:
                    return "Scroll lock";

                case KeyCode.PageUp:
                    return "Page Up";

                case KeyCode.PageDown:
                    return "Page Down";

                // Numpad
                case KeyCode.KeypadDivide:
                    return "Pad divide";

                case KeyCode.KeypadEnter:
                    return "Pad enter";

                case KeyCode.KeypadEquals:
                    return "Pad equals";

                case KeyCode.KeypadMinus:
                    return "Pad minus";

                case KeyCode.KeypadMultiply:
                    return "Pad multiply";

                case KeyCode.KeypadPeriod:
                    return "Pad period";

                case KeyCode.Keypad0:
                    return "Pad 0";

                case KeyCode.Keypad1:
                    return "Pad 1";

                case KeyCode.Keypad2:
                    return "Pad 2";

                case KeyCode.Keypad3:
                    return "Pad 3";

                case KeyCode.Keypad4:
                    return "Pad 4";

                case KeyCode.Keypad5:
                    return "Pad 5";

                case KeyCode.Keypad6:
                    return "Pad 6";

                case KeyCode.Keypad7:
                    return "Pad 7";

                case KeyCode.Keypad8:
                    return "Pad 8";

                case KeyCode.Keypad9:
                    return "Pad 9";

                // Function keys
                case KeyCode.F1:
                    return "F1";

                case KeyCode.F2:
                    return "F2";

                case KeyCode.F3:
                    return "F3";

                case KeyCode.F4:
                    return "F4";

                case KeyCode.F5:
                    return "F5";

                case KeyCode.F6:
                    return "F6";

                case KeyCode.F7:
                    return "F7";

                case KeyCode.F8:
                    return "F8";

                case KeyCode.F9:
                    return "F9";

                case KeyCode.F10:
                    return "F10";

                case KeyCode.F11:
                    return "F11";

                case KeyCode.F12:
                    return "F12";

                case KeyCode.F13:
                    return "F13";

                case KeyCode.F14:
                    return "F14";

                case KeyCode.F15:
                    return "F15";

                default:
                    {
                        if (kc.ToString() == string.Empty)
                            return string.Empty;
                        else
                            return kc.ToString();
                    }
            }
        }
        #endregion

        /// <summary>
        /// The forced action stays held for IsInput until the next LateUpdate of this component.
        /// </summary>
        public static void OverrideInput(ActionKey key)
        {
            instance.m_heldKeys.Add(key);
        }
    }

    /// <summary>
    /// One binding target. It is either a KeyCode with isMouse at -1 for a keyboard key, or a mouse
    /// button index with key at KeyCode.None. Each constructor sets only one of the two fields, so
    /// the other keeps its default.
    /// </summary>
    [System.Serializable]
    public class AssignedInput
    {
        public KeyCode key;
        public int isMouse = -1;

        public AssignedInput(KeyCode key)
        {
            this.key = key;
        }

        public AssignedInput(int mouse)
        {
            isMouse = mouse;
        }
    }

    /// <summary>
    /// Pairs an action with its AssignedInput. The int constructor treats the number as a mouse
    /// button index.
    /// </summary>
    public class KeyBind
    {
        public ActionKey actionKey;
        public AssignedInput assignedInput;

        public KeyBind(ActionKey actionKey, KeyCode keyCode)
        {
            this.actionKey = actionKey;
            this.assignedInput = new AssignedInput(keyCode);
        }

        public KeyBind(ActionKey actionKey, int mouseCode)
        {
            this.actionKey = actionKey;
            this.assignedInput = new AssignedInput(mouseCode);
        }
    }
}
