/*
 * Shows the end credits through a static instance set in Awake. ShowCredits freezes the player,
 * plays the credits sting, shows the holder and scrolls the text from y -850 to 4400 over
 * _creditsTime seconds, then quits the application.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AM.UI {

    public class Credits : MonoBehaviour {

        /// <summary>
        /// Whichever Credits ran Awake last is the one used; calling ShowCredits before any Awake
        /// finds it null.
        /// </summary>
        static Credits instance;

        public GameObject _creditsHolder;
        public RectTransform _creditsText;
        public float _creditsTime = 90.0f;

        void Awake () {
            instance = this;
        }

        public static void ShowCredits () {
            instance.DoShowCredits();
        }

        void DoShowCredits () {
            PlayerProxy.motor.freeze = true;
            StartCoroutine(OnShowCredits());
        }

        IEnumerator OnShowCredits () {
            Audio.Stings.Play(Audio.Sting.Credits);
            _creditsHolder.SetActive(true);
            for (float t = 0.0f; t < 1.0f; t += Time.deltaTime / _creditsTime) {
                // The scroll is linear over 5250 units, e.g. with 90 seconds it moves about 58
                // units per second, at a fixed x of -540.
                _creditsText.anchoredPosition = Vector3.Lerp(new Vector3(-540, -850, 0.0f), new Vector3(-540, 4400, 0.0f), t);
                yield return null;
            }
            Application.Quit();
        }
    }
}
