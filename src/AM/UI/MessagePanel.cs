using System;
using UnityEngine;
using TMPro;
using AM.GameManagement.InputManagement;

namespace AM.UI
{
    /// <summary>
    /// A one-text message panel. A held message (ShowMessage(text, true)) stays up until its
    /// caller closes it with Exit or ForceExit; any other message also closes on the player's next
    /// interact press, and then calls its onClosed back.
    /// It updates after the player, so a message or option that gives the player back cannot have
    /// its interact press taken by the player's interaction as a new one.
    /// </summary>
    [DefaultExecutionOrder(100)]
    public class MessagePanel : MonoBehaviour
    {
        static MessagePanel instance;

        public GameObject _display;
        public TextMeshProUGUI _text;

        bool m_shown;
        bool m_hold;
        Action m_onClosed;
        // The interact press that led to the message must not close it.
        bool m_waitForRelease;

        void Awake()
        {
            instance = this;
        }

        public static void ShowMessage(string text)
        {
            ShowMessage(text, false);
        }

        public static void ShowMessage(string text, bool hold)
        {
            if (instance != null)
                instance.DoShowMessage(text, hold, null);
        }

        /// <summary>
        /// With no panel in the scenes, onClosed is called at once, so the caller is never left
        /// waiting.
        /// </summary>
        public static void ShowMessage(string text, Action onClosed)
        {
            if (instance != null)
                instance.DoShowMessage(text, false, onClosed);
            else if (onClosed != null)
                onClosed();
        }

        /// <summary>
        /// Closes the message without calling back; nothing happens when none shows.
        /// </summary>
        public static void Exit()
        {
            if (instance != null)
                instance.Close();
        }

        /// <summary>
        /// Closes at once, whatever the message, without calling back; nothing happens when none
        /// shows.
        /// </summary>
        public static void ForceExit()
        {
            if (instance != null)
                instance.Close();
        }

        void DoShowMessage(string text, bool hold, Action onClosed)
        {
            m_shown = true;
            m_hold = hold;
            m_onClosed = onClosed;
            m_waitForRelease = GlobalInput.interactDown;

            _text.text = text;
            _display.SetActive(true);
        }

        void Close()
        {
            m_shown = false;
            m_onClosed = null;
            _display.SetActive(false);
        }

        void Update()
        {
            if (!m_shown || m_hold)
                return;

            if (m_waitForRelease)
            {
                m_waitForRelease = GlobalInput.interactDown;
                return;
            }

            if (GlobalInput.interactDown)
            {
                Action onClosed = m_onClosed;
                Close();
                if (onClosed != null)
                    onClosed();
            }
        }
    }
}
