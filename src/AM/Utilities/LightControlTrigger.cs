/*
 * Fades a set of lights in or out when any collider enters or leaves this trigger, and
 * _enterIsHide chooses which direction entering means. Each light's intensity is scaled from a
 * captured baseline, while an optional fake light object and material alpha cover the unlit state.
 * A four-value state machine keeps fades from overlapping: a request that arrives mid-fade is
 * stored in m_wantState, and a single waiting coroutine applies it once the fade ends. Every
 * instance registers in the static all list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AM.Utilities
{
	public class LightControlTrigger: MonoBehaviour 
	{
		public static List<LightControlTrigger> all { get; set; }

		public Light[] _lights;

		[Space]
		public float _hideTime = 2f;
		public float _showTime = 2f;

		public Material _fakeLightMaterial;
		public GameObject _fakeLight;

		[Space]
		public bool _fetchLightsOnReset;
		public bool _enterIsHide;


		private enum ShowState
		{
			Shown,
			Showing,
			Hidden,
			Hiding
		}

		private ShowState m_showState;
		private ShowState m_wantState;

		/// <summary>
		/// Baseline intensity per light, index-aligned with _lights; SetLightsIntensity multiplies
		/// these values, so they must be captured before any fade runs.
		/// </summary>
		private float[] m_intensities;
		private float m_sunIntensity;
		private bool m_waiting;


		private void Awake()
		{
			if (all == null)
			{
				all = new List<LightControlTrigger>();
			}
			all.Add(this);

			// Without _fetchLightsOnReset the baseline is read once here, while the lights still
			// hold their authored intensity; otherwise each ResetLights reads it again.
			if (!_fetchLightsOnReset)
			{
				GetLightsIntensity();
			}

			ResetLights();
		}


		private void OnDestroy()
		{
			all.Remove(this);
		}


		public void ResetLights()
		{
			// Dropping running fades and any queued request lets the resting state below be set
			// instantly.
			StopAllCoroutines();
			m_waiting = false;

			if (_fetchLightsOnReset)
			{
				GetLightsIntensity();
			}

			m_showState = _enterIsHide ? ShowState.Hidden : ShowState.Shown;

			// When entering hides, the resting state is lit at full baseline intensity; otherwise
			// the lights are deactivated and the fake light is shown.
			if (_enterIsHide)
			{
				m_showState = ShowState.Shown;
				SetLightsEnabled(true);
				SetLightsIntensity(1f);

				if (_fakeLight != null)
				{
					_fakeLight.SetActive(false);
				}
			}
			else
			{
				m_showState = ShowState.Hidden;
				SetLightsEnabled(false);

				if (_fakeLight != null)
				{
					_fakeLight.SetActive(true);
				}
			}
		}


		private void OnTriggerEnter(Collider other)
		{
			if (_enterIsHide)
			{
				WantToHide();
			}
			else
			{
				WantToShow();
			}
		}


		private void OnTriggerExit(Collider other)
		{
			if (_enterIsHide)
			{
				WantToShow();
			}
			else
			{
				WantToHide();
			}
		}


		private void WantToShow()
		{
			// From Hidden a fade starts at once; during Showing or Hiding the request is queued,
			// and from Shown nothing happens.
			if (m_showState == ShowState.Hidden)
			{
				StartCoroutine(ShowLights());
			}
			else if (m_showState != ShowState.Shown)
			{
				m_wantState = ShowState.Shown;

				if (!m_waiting)
				{
					StartCoroutine(WaitingForStateChange());
				}
			}
		}


		private void WantToHide()
		{
			if (m_showState == ShowState.Shown)
			{
				StartCoroutine(HideLights());
			}
			else if (m_showState != ShowState.Hidden)
			{
				m_wantState = ShowState.Hidden;

				if (!m_waiting)
				{
					StartCoroutine(WaitingForStateChange());
				}
			}
		}


		private IEnumerator ShowLights()
		{
			m_showState = ShowState.Showing;

			SetLightsEnabled(true);

			AnimateLight(0f);
			float t = 0f;
			while (t < 1f)
			{
				AnimateLight(t);
				yield return null;
				t += Time.deltaTime / _showTime;
			}
			AnimateLight(1f);

			m_showState = ShowState.Shown;

			if (_fakeLight != null)
			{
				_fakeLight.gameObject.SetActive(false);
			}
		}


		private IEnumerator HideLights()
		{
			m_showState = ShowState.Hiding;

			// The fake light turns on before the fade starts, and ShowLights turns it off only
			// after its fade ends, so it stays visible whenever the real lights are dimmed.
			if (_fakeLight != null)
			{
				_fakeLight.gameObject.SetActive(true);
			}

			AnimateLight(1f);
			float t = 1f;
			while (t > 0f)
			{
				AnimateLight(t);
				yield return null;
				t -= Time.deltaTime / _hideTime;
			}
			AnimateLight(0f);

			m_showState = ShowState.Hidden;

			SetLightsEnabled(false);
		}


		// Waits for the showing/hiding animation to finish
		// Then shows/hides the effects, completing the transition.
		private IEnumerator WaitingForStateChange()
		{
			m_waiting = true;

			while (m_showState == ShowState.Showing || m_showState == ShowState.Hiding)
			{
				yield return null;
			}

			// Only the latest m_wantState counts: a show request followed by a hide request during
			// one fade ends in a single hide, and nothing starts if the state already matches.
			if (m_wantState == ShowState.Hidden && m_showState != ShowState.Hidden)
			{
				StartCoroutine(HideLights());
			}

			else if (m_wantState == ShowState.Shown && m_showState != ShowState.Shown)
			{
				StartCoroutine(ShowLights());
			}

			m_waiting = false;
		}


		private void AnimateLight(float t)
		{
			// SmoothStep eases the linear progress, and the fake material's alpha moves the
			// opposite way; at t 0.25 the intensity is 0.15625 of baseline and the alpha is
			// 0.84375.
			t = Mathf.SmoothStep(0f, 1f, t);

			SetLightsIntensity(t);

			if (_fakeLightMaterial != null)
			{
				Color startColour = _fakeLightMaterial.color;
				startColour.a = 1f - t;
				_fakeLightMaterial.color = startColour;
			}
		}


		private void GetLightsIntensity()
		{
			m_intensities = new float[_lights.Length];
			for (int l = 0; l < _lights.Length; l++)
			{
				m_intensities[l] = _lights[l].intensity;
			}
		}


		private void SetLightsEnabled(bool isEnabled)
		{
			for (int l = 0; l < _lights.Length; l++)
			{
				_lights[l].gameObject.SetActive(isEnabled);
			}
		}


		private void SetLightsIntensity(float intensity)
		{
			for (int l = 0; l < _lights.Length; l++)
			{
				_lights[l].intensity = m_intensities[l] * intensity;
			}
		}
	}
}
