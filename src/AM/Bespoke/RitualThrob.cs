/*
 * Pulses each listed light by multiplying its starting intensity, captured in Awake, by _animCurve
 * sampled over a loop of _animTime seconds.
 */
using UnityEngine;

namespace AM.Bespoke
{
	public class RitualThrob : MonoBehaviour
	{
		public Light[] _lights;
		[Space]
		public AnimationCurve _animCurve;
		public float _animTime;

		float[] _intensities;

		float m_animPos = 0.0f;


		void Awake() {
			_intensities = new float[_lights.Length];
			for (int i = 0; i < _lights.Length; i++) {
				_intensities[i] = _lights[i].intensity;
			}
		}

		void Update() {
			m_animPos += Time.deltaTime / _animTime;
			// Subtracting one keeps the overshoot, so the loops don't drift.
			if (m_animPos >= 1.0f) m_animPos--;
			float a = _animCurve.Evaluate(m_animPos);
			for (int i = 0; i < _lights.Length; i++) {
				_lights[i].intensity = _intensities[i] * a;
			}
		}
	}
}
