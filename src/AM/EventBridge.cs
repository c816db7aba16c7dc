/*
 * Lets callers that can only pass strings or plain values reach scene events and Dialogue System
 * variables. CallBoltEvent splits a comma-separated command, finds the named GameObject and hands
 * the remaining parts to a DoSendEvent overload. The SetDialogue methods write a string, number or
 * bool into a dialogue variable that must already exist.
 */
using UnityEngine;
using AM.DaySystem;
using FMODUnity;
using PixelCrushers.DialogueSystem;

namespace AM
{
    public class EventBridge : MonoBehaviour
    {
        public EventBridge()
        {

        }


        /// <summary>
        /// When on, each DoSendEvent writes the event name as a warning.
        /// </summary>
        public static bool logEvents { get; set; }


        public void CallBoltEvent(string command)
        {
            // For example, "Door,Open,fast" gives three parts: object Door, event Open and
            // argument fast. Parts are not trimmed, so "Door, Open" yields " Open" with a leading
            // space.
            string[] words = command.Split(',');
            if (words.Length != 2 && words.Length != 3 && words.Length != 4)
                Debug.LogError("Cannot call bolt event. Command should be <object name> and <command name>, separated by a comma. Parsed " + command + "into " + words.Length + " words. ");
            else
            {
                try
                {
                    // GameObject.Find matches active objects by name only.
                    GameObject go = GameObject.Find(words[0]);
                    if (go != null)
                    {
                        if (words.Length == 2)
                            DoSendEvent(go, words[1]);
                        else if (words.Length == 3)
                            DoSendEvent(go, words[1], words[2]);
                        else if (words.Length == 4)
                            DoSendEvent(go, words[1], words[2], words[3]);
                    }
                    else
                    {
                        Debug.LogError("Unable to locate GameObject with name " + words[0]);
                    }
                }
                catch
                {
                    // Catches any exception from the lookup or the send. Reading words[1] is safe
                    // here because at least two parts were already checked.
                    Debug.LogError("Failed to call event " + words[1] + " on " + words[0]);
                }
            }
        }


        void DoSendEvent(GameObject target, string eventName)
        {
            // Writes the event name as a warning when logEvents is on, then logs an error.
            if (logEvents)
                Debug.LogWarning("Event Log: " + eventName);

            Debug.LogError("Redundant Bolt signal being called");
        }


        void DoSendEvent(GameObject target, string eventName, string arg)
        {
            if (logEvents)
                Debug.LogWarning("Event Log: " + eventName);

            Debug.LogError("Redundant Bolt signal being called");
        }


        void DoSendEvent(GameObject target, string eventName, string arg1, string arg2)
        {
            if (logEvents)
                Debug.LogWarning("Event Log: " + eventName);

            Debug.LogError("Redundant Bolt signal being called");
        }


        public void SetDialogueString(string variable, string value)
        {
            DoSetDialogueVariable(variable, value);
        }


        public void SetDialogueNumber(string variable, float value)
        {
            DoSetDialogueVariable(variable, value);
        }


        public void SetDialogueBool(string variable, bool value)
        {
            DoSetDialogueVariable(variable, value);
        }


        void DoSetDialogueVariable(string variable, object value)
        {
            // Only existing variables are written. An unknown name is reported and nothing is
            // created, so a misspelled name shows up as an error.
            if (!DialogueLua.DoesVariableExist(variable))
            {
                Debug.LogError("Variable " + variable + " not found in dialogue database");
                return;
            }

            DialogueLua.SetVariable(variable, value);
        }
    }
}
