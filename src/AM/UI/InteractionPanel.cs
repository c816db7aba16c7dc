using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using AM.Audio;
using AM.GameManagement.InputManagement;

namespace AM.UI
{
    /// <summary>
    /// The interaction panel: a title and one row per option. Menu up/down (or W/S) moves the
    /// highlight, interact or a click on a row chooses; choosing hides the panel and runs the
    /// option's callback once.
    /// It updates after the player, so a message or option that gives the player back cannot have
    /// its interact press taken by the player's interaction as a new one.
    /// </summary>
    [DefaultExecutionOrder(100)]
    public class InteractionPanel : MonoBehaviour
    {
        public static InteractionPanel instance { get; private set; }

        /// <summary>
        /// True while WaitForAnimation runs; input is ignored meanwhile.
        /// </summary>
        public static bool onAnimation { get; private set; }

        public GameObject _display;
        public TextMeshProUGUI _title;
        public GameObject _exitPrompt;
        public Button[] _rows;
        public Animator _animator;

        InteractionOption[] m_options = new InteractionOption[0];
        int m_selected;
        bool m_shown;
        // The interact press that opened the panel must not choose an option.
        bool m_waitForRelease;

        void Awake()
        {
            instance = this;
            onAnimation = false;

            for (int i = 0; i < _rows.Length; i++)
            {
                int row = i;
                _rows[i].onClick.AddListener(() => Choose(row));
            }
        }

        /// <summary>
        /// Fills the rows while hidden; ShowDisplay shows them. noExit hides the exit prompt.
        /// </summary>
        public static void SetOptions(string title, bool noExit, InteractionOption[] options)
        {
            if (instance != null)
                instance.DoSetOptions(title, noExit, options);
        }

        public static void ShowDisplay()
        {
            if (instance != null)
                instance.DoShowDisplay();
        }

        /// <summary>
        /// Runs on every end of an interaction, so it does nothing when the panel is hidden.
        /// </summary>
        public static void HideDisplay()
        {
            if (instance != null)
                instance.DoHideDisplay();
        }

        void DoSetOptions(string title, bool noExit, InteractionOption[] options)
        {
            m_options = options;
            m_selected = 0;

            _title.text = title;
            if (_exitPrompt != null)
                _exitPrompt.SetActive(!noExit);

            for (int i = 0; i < _rows.Length; i++)
            {
                _rows[i].gameObject.SetActive(i < options.Length);
                if (i < options.Length)
                    _rows[i].GetComponentsInChildren<TextMeshProUGUI>(true)[0].text = options[i].text;
            }
        }

        void DoShowDisplay()
        {
            m_shown = true;
            m_waitForRelease = GlobalInput.interactDown;
            _display.SetActive(true);
            Highlight(m_selected);
        }

        void DoHideDisplay()
        {
            if (!m_shown)
                return;

            m_shown = false;
            _display.SetActive(false);
        }

        void Update()
        {
            if (!m_shown || onAnimation || m_options.Length == 0)
                return;

            if (m_waitForRelease)
            {
                m_waitForRelease = GlobalInput.interactDown;
                return;
            }

            if (GlobalInput.menuUp || Input.GetKeyDown(KeyCode.W))
                Highlight(m_selected - 1);
            else if (GlobalInput.menuDown || Input.GetKeyDown(KeyCode.S))
                Highlight(m_selected + 1);
            else if (GlobalInput.interactDown)
                Choose(m_selected);
        }

        void Highlight(int row)
        {
            if (m_options.Length == 0)
                return;

            m_selected = Mathf.Clamp(row, 0, m_options.Length - 1);
            if (m_selected < _rows.Length)
                _rows[m_selected].Select();
        }

        void Choose(int row)
        {
            if (!m_shown || onAnimation || row >= m_options.Length)
                return;

            InteractionOption option = m_options[row];
            Stings.Play(Sting.InteractSelect);
            DoHideDisplay();
            if (option.callback != null)
                option.callback();
        }

        /// <summary>
        /// Sets the trigger, waits for its state to play through, then calls back. onAnimation is
        /// set meanwhile, so a second cancel cannot start another close.
        /// </summary>
        public IEnumerator WaitForAnimation(string trigger, Action callback)
        {
            onAnimation = true;

            if (_animator != null)
            {
                _animator.SetTrigger(trigger);
                yield return null;

                while (_animator.GetCurrentAnimatorStateInfo(0).IsName(trigger) && _animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
                    yield return null;
            }

            onAnimation = false;
            callback();
        }
    }
}
