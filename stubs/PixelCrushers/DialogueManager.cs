// Stand-in for the Dialogue System's DialogueManager and its DialogueSystemController component: conversations without lines (start, continue past the end, stop) and their start/end messages to the participants.
using UnityEngine;

namespace PixelCrushers.DialogueSystem
{
    public static class DialogueManager
    {
        static Transform s_actor;
        static Transform s_conversant;
        static int s_startFrame;

        static DialogueManager()
        {
            Engine.onReset.Add(Reset);
        }

        public static bool isConversationActive { get; private set; }

        public static string lastConversationStarted { get; private set; }

        /// <summary>
        /// Starts a conversation: sends "OnConversationStart" to the actor and the conversant, each with
        /// the other's Transform. It stays active until StopConversation or Continue.
        /// </summary>
        public static void StartConversation(string title, Transform actor, Transform conversant)
        {
            if (string.IsNullOrEmpty(title))
            {
                Debug.LogWarning("Dialogue System: Can't start a conversation with no title.");
                return;
            }
            if (isConversationActive)
            {
                Debug.LogWarning("Dialogue System: Another conversation is already active. Not starting '" + title + "'.");
                return;
            }
            isConversationActive = true;
            lastConversationStarted = title;
            s_actor = actor;
            s_conversant = conversant;
            s_startFrame = Time.frameCount;
            Inform("OnConversationStart");
        }

        /// <summary>Ends the active conversation: sends "OnConversationEnd" to the participants.</summary>
        public static void StopConversation()
        {
            if (!isConversationActive) return;
            isConversationActive = false;
            Inform("OnConversationEnd");
            s_actor = null;
            s_conversant = null;
        }

        /// <summary>
        /// Stand-in only: the player continues past the current line. A conversation here is one line,
        /// so this ends it.
        /// </summary>
        public static void Continue()
        {
            StopConversation();
        }

        public static void ShowAlert(string message)
        {
            Debug.Log("Dialogue System alert: " + message);
        }

        /// <summary>Whether the conversation began in an earlier frame (so its starting press can't end it).</summary>
        internal static bool startedBeforeThisFrame
        {
            get { return Time.frameCount > s_startFrame; }
        }

        static void Reset()
        {
            isConversationActive = false;
            lastConversationStarted = null;
            s_actor = null;
            s_conversant = null;
        }

        static void Inform(string message)
        {
            Transform actor = s_actor;
            Transform conversant = s_conversant;
            if (actor != null)
            {
                actor.gameObject.SendMessage(message, conversant != null ? conversant : actor, SendMessageOptions.DontRequireReceiver);
            }
            if (conversant != null && conversant != actor)
            {
                conversant.gameObject.SendMessage(message, actor != null ? actor : conversant, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    /// <summary>
    /// The Dialogue Manager's component: loads the dialogue database into Lua when it wakes, and ends
    /// the active conversation when the player presses Return, Space or the left mouse button.
    /// </summary>
    public class DialogueSystemController : MonoBehaviour
    {
        void Awake()
        {
            Lua.EnsureDatabase();
        }

        void LateUpdate()
        {
            if (!DialogueManager.isConversationActive || !DialogueManager.startedBeforeThisFrame) return;
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space) || Input.GetMouseButtonDown(0))
            {
                DialogueManager.Continue();
            }
        }
    }
}
