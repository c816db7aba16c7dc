/*
 * Shows or hides the dialogue portrait each frame by whether a conversation is active, and jitters
 * it on request. The static calls reach the last instance to wake and do nothing before one
 * exists. ForceClose sets a flag that Update clears once no conversation runs, so the next
 * conversation shows the portrait again. Opacity lives in a static field, so a portrait that wakes
 * later picks it up in Awake.
 */
using System.Collections;
using UnityEngine;
using PixelCrushers.DialogueSystem;

namespace AM.UI
{
    /// <summary>
    /// The speaking character's portrait in the dialogue UI. It shows while a conversation is
    /// active; ForceClose hides it at once until that conversation ends. alpha is its opacity and
    /// holds across conversations.
    /// </summary>
    public class DialogueCharacterAvatar : MonoBehaviour
    {
        static DialogueCharacterAvatar instance;
        static float s_alpha = 1.0f;

        public GameObject _avatar;
        public CanvasGroup _canvasGroup;
        public float _shakeMagnitude1 = 4.0f;
        public float _shakeMagnitude2 = 12.0f;
        public float _shakeTime = 0.3f;

        bool m_closed;

        public static float alpha
        {
            set
            {
                s_alpha = value;
                if (instance != null)
                    instance._canvasGroup.alpha = value;
            }
        }

        void Awake()
        {
            instance = this;
            _canvasGroup.alpha = s_alpha;
        }

        public static void ForceClose()
        {
            if (instance != null)
            {
                instance.m_closed = true;
                instance._avatar.SetActive(false);
            }
        }

        public static void ShakeMagnitude1()
        {
            if (instance != null)
                instance.StartCoroutine(instance.OnShake(instance._shakeMagnitude1));
        }

        public static void ShakeMagnitude2()
        {
            if (instance != null)
                instance.StartCoroutine(instance.OnShake(instance._shakeMagnitude2));
        }

        void Update()
        {
            bool talking = DialogueManager.isConversationActive;
            if (!talking)
                m_closed = false;

            bool show = talking && !m_closed;
            // SetActive is called only when the state changes, not every frame.
            if (_avatar.activeSelf != show)
                _avatar.SetActive(show);
        }

        IEnumerator OnShake(float magnitude)
        {
            Transform target = _avatar.transform;
            Vector3 rest = target.localPosition;
            // Unscaled time keeps the shake running while time is stopped.
            for (float t = 0.0f; t < _shakeTime; t += Time.unscaledDeltaTime)
            {
                // X and y each move by a separate random value in [-magnitude, magnitude]; with
                // magnitude 4, up to 4 units either way, z unchanged.
                target.localPosition = rest + new Vector3(Random.Range(-magnitude, magnitude), Random.Range(-magnitude, magnitude), 0.0f);
                yield return null;
            }
            target.localPosition = rest;
        }
    }
}
