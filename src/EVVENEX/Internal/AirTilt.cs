/*
 * Adds a roll to cameraAnim while a jump is under way, on alternate sides from one jump to the
 * next because each landing flips m_onMirror. Update either advances the tilt during a jump or
 * eases it out after a landing or an overhead hit. Animate, reached through AnimationUpdate,
 * applies the tilt: in full, or blended toward zero while the ease-out runs.
 */
using UnityEngine;

namespace EVVENEX.Internal
{
	[System.Serializable]
	// Airborne animation adjustment
	public class AirTilt : CharacterBehaviour
	{
		[Tooltip("Tilt animation cycle while airbourne & ascending/descending")]
		public AnimationCurve _Curve = new AnimationCurve();
		[Tooltip("Magnitude of tilt")]
		public float _Range = 0.25f;

		private float m_animPos;
		private float m_tilt;

		private bool m_onMirror;
		private bool m_onReset;

		#region Inteface

		protected override BehaviourUpdateMode updateMode
		{
			get { return BehaviourUpdateMode.Post; }
		}

		public override void Update()
		{
			base.Update();
			if (_Curve == null)
			{
				Debug.LogError("No AirTilt curve found!");
				return;
			}

			if (properties.signals.hasLanded)
			{
				OnLanding();
			}
			if (properties.signals.hasOverheadCollision)
			{
				m_onReset = true;
			}

			if (properties.jump.onJump && !m_onReset)
			{
				ProgressBehaviour();
			}
			else
			{
				DoReset();
			}
		}
		#endregion

		#region Behaviour

		protected override void HardReset()
		{
			base.HardReset();

			m_onReset = true;
			DoReset();
		}

		private void OnLanding()
		{
			m_onMirror = !m_onMirror;
			m_onReset = true;
			m_animPos = 0f;
		}

		protected override void ProgressBehaviour()
		{
			base.ProgressBehaviour();
			// Vertical speed is measured against jumpHeightActual and mapped to 0..1: a speed
			// equal to it gives 1, zero gives 0.5, and its negative gives 0, with anything beyond
			// clamped.
			float targetPos = Mathf.Clamp01(0.5f + properties.locomotion.moveDirection.y / properties.jump.jumpHeightActual * 0.5f);
			m_animPos = Mathf.MoveTowards(m_animPos, targetPos, Time.deltaTime / 0.0125f);
			// Curve output in -1..1 becomes -_Range.._Range, so a curve value of 1 gives 0.25 at
			// the default range; the sign flips with m_onMirror.
			m_tilt = Mathf.Lerp(-_Range, _Range, _Curve.Evaluate(m_animPos) * 0.5f + 0.5f) * (m_onMirror ? 1 : -1);
		}

		private void DoReset()
		{
			if (!m_onReset) return;

			m_animPos += Time.deltaTime / 0.125f;

			if (m_animPos >= 1)
			{
				m_onReset = false;
			}
		}

		protected override void Animate()
		{
			base.Animate();
			if (!m_onReset)
			{
				properties.cameraAnim.AddRotationOffset(0f, 0f, m_tilt);
			}
			else
			{
				properties.cameraAnim.AddRotationOffset(Vector3.Lerp(new Vector3(0f, 0f, m_tilt), Vector3.zero, m_animPos));
			}
		}

		#endregion
	}
}
