using System;
using System.Collections;
using UnityEngine;
using TMPro;

namespace AM.Bespoke
{
    /// <summary>
    /// The day's title card. GameManager activates it, calls ShowTitlecard while time is stopped,
    /// and deactivates it in the callback; so the card runs on unscaled time and calls back once.
    /// </summary>
    public class TitlecardDisplay : MonoBehaviour
    {
        public enum AlchemicalSymbol
        {
            None,
            Salt,
            Sulfur,
            Mercury
        }

        public TextMeshProUGUI _dayText;
        public TextMeshProUGUI _daysRemainingText;
        public TextMeshProUGUI _quoteText;
        /// <summary>
        /// One per AlchemicalSymbol after None, in order; only the card's symbol is shown.
        /// </summary>
        public GameObject[] _symbols;
        public float _showTime = 5.0f;

        /// <summary>
        /// A card shown again before the last one ended replaces it, and only the new callback
        /// runs.
        /// </summary>
        public void ShowTitlecard(int currentDay, string daysRemaining, string quote, AlchemicalSymbol symbol, Action onDone)
        {
            StopAllCoroutines();

            _dayText.text = currentDay.ToString();
            _daysRemainingText.text = daysRemaining;
            _quoteText.text = quote;
            for (int i = 0; i < _symbols.Length; i++)
                _symbols[i].SetActive(i + 1 == (int)symbol);

            StartCoroutine(OnShowTitlecard(onDone));
        }

        IEnumerator OnShowTitlecard(Action onDone)
        {
            for (float t = 0.0f; t < _showTime; t += Time.unscaledDeltaTime)
            {
                yield return null;
            }

            onDone();
        }
    }
}
