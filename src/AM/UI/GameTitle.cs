using System;
using System.Collections;
using UnityEngine;

namespace AM.UI
{
    /// <summary>
    /// The game's title reveal: _title shows for _showTime seconds, then onDone is called once.
    /// </summary>
    public class GameTitle : MonoBehaviour
    {
        static GameTitle instance;

        public GameObject _title;
        public float _showTime = 6.0f;

        void Awake()
        {
            instance = this;
        }

        /// <summary>
        /// With no title in the scenes, onDone is called at once, so the caller is never left
        /// waiting.
        /// </summary>
        public static void ShowTitle(Action onDone)
        {
            if (instance == null)
            {
                onDone();
                return;
            }

            instance.StartCoroutine(instance.OnShowTitle(onDone));
        }

        IEnumerator OnShowTitle(Action onDone)
        {
            _title.SetActive(true);
            for (float t = 0.0f; t < _showTime; t += Time.deltaTime)
            {
                yield return null;
            }
            _title.SetActive(false);

            onDone();
        }
    }
}
