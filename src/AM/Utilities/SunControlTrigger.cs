/*
 * Fades the sun light out while a collider is inside this trigger and back in on exit, crossfading
 * it against a fake sun renderer whose material alpha is the inverse. ShowSun and HideSun move
 * m_showState through Showing and Hiding. A trigger event that arrives mid-fade is stored in
 * m_wantState, and a single WaitingForStateChange coroutine applies it once the fade ends. A
 * lazily found static instance lets Reset restore the lit state from elsewhere.
 */
using UnityEngine;
using System.Collections;

namespace AM.Utilities
{
	public class SunControlTrigger : MonoBehaviour
	{
		static SunControlTrigger s_instance;
		static SunControlTrigger instance {
			get {
				if (s_instance == null) {
					try {
						// If the lookup yields nothing, the exception is caught and logged, and
						// the getter returns null.
						s_instance = Utility.FindObjectsOfTypeAll<SunControlTrigger>()[0];
					} catch {
						Debug.LogError("No Sun trigger found.");
					}
				}
				return s_instance;
			}
		}


		enum ShowState
		{
			Shown,
			Showing,
			Hidden,
			Hiding
		}


		public Light _sunLight;
		public Renderer _fakeSun;
		public float _hideTime = 2f;
		public float _showTime = 2f;


		ShowState m_showState = ShowState.Shown;
		ShowState m_wantState = ShowState.Shown;
		float m_sunIntensity;
		bool m_waiting;

		
		void Awake() {
			m_sunIntensity = _sunLight.intensity;
			DoReset();
		}

		public static void Reset() {
			instance.DoReset();
		}

		void DoReset() {
			StopAllCoroutines();
			m_waiting = false;
			_sunLight.enabled = true;
			_sunLight.intensity = m_sunIntensity;
			_fakeSun.gameObject.SetActive(false);
			m_showState = ShowState.Shown;
		}

		void OnTriggerEnter(Collider other) {
			if (m_showState == ShowState.Shown)
				StartCoroutine(HideSun());
			else if (m_showState != ShowState.Hidden) {
				m_wantState = ShowState.Hidden;
				if (!m_waiting)
					StartCoroutine(WaitingForStateChange());
			}
		}

		void OnTriggerExit(Collider other) {
			if (m_showState == ShowState.Hidden)
				StartCoroutine(ShowSun());
			else if (m_showState != ShowState.Shown) {
				m_wantState = ShowState.Shown;
				if (!m_waiting)
					StartCoroutine(WaitingForStateChange());
			}
		}

		IEnumerator ShowSun() {
			m_showState = ShowState.Showing;
			_sunLight.enabled = true;
			for (float t = 0; t< 1.0f; t += Time.deltaTime/_showTime) {
				AnimateSun(t);
				yield return null;
			}
			AnimateSun(1.0f);
			m_showState = ShowState.Shown;

			_fakeSun.gameObject.SetActive(false);
		}

		IEnumerator HideSun() {
			m_showState = ShowState.Hiding;
			_fakeSun.gameObject.SetActive(true);
			// Recaptures the current intensity as the full value that AnimateSun scales and that
			// ShowSun later restores.
			m_sunIntensity = _sunLight.intensity;
			for (float t = 1.0f; t > 0; t -= Time.deltaTime/_hideTime) {
				AnimateSun(t);
				yield return null;
			}
			AnimateSun(0.0f);
			m_showState = ShowState.Hidden;
			_sunLight.enabled = false;
		}

		IEnumerator WaitingForStateChange() {
			m_waiting = true;
			while ((m_showState == ShowState.Showing) || (m_showState == ShowState.Hiding))
				yield return null;
			if ((m_wantState == ShowState.Hidden) && (m_showState != ShowState.Hidden))
				StartCoroutine(HideSun());
			else if ((m_wantState == ShowState.Shown) && (m_showState != ShowState.Shown))
				StartCoroutine(ShowSun());
			m_waiting = false;
		}

		/// <summary>
		/// t is 1 for full sun and 0 for hidden, and it is smoothstepped: 0.5 stays 0.5, while 0.25
		/// becomes about 0.16, with the fake sun's alpha its complement.
		/// </summary>
		void AnimateSun(float t) {
			t = Mathf.SmoothStep(0f, 1f, t);

			_sunLight.intensity = m_sunIntensity * t;
			Color c = _fakeSun.sharedMaterial.color;
			c.a = 1f - t;
			_fakeSun.sharedMaterial.color = c;
		}
	}
}
