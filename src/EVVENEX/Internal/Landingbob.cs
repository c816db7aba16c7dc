/*
 * Dips the camera briefly after a landing, scaled by how far the character fell. A landing signal
 * computes a depth and a duration from fall height relative to jump height. ProgressOnLoop then
 * runs time forward to that duration and back below zero, sampling _Curve along the way. Animate
 * applies the negated result as a vertical position offset. A landing whose ratio is below the
 * controller's stepOffset starts no bob.
 */
using UnityEngine;

namespace EVVENEX.Internal
{
	[System.Serializable]
	public class Landingbob : CharacterBehaviour
	{
		private float m_calculatedAmount;
		private float m_actualDuration;
		private float m_animPos;
		private float m_currentAmount; 

		private bool m_doingBob = false;
		private bool m_isDown = false;

		[Tooltip("Vertical axis animation curve")]
		public AnimationCurve _Curve = new AnimationCurve();

		[Tooltip("Duration of animation")]
		public float _Duration = 0.1f;

		[Tooltip("Animation magnitude for gentle bumps")]
		public float _LowRange = 0.1f;

		[Tooltip("Animation magnitude for mid-falls & standard jump height")]
		public float _MidRange = 0.15f;

		[Tooltip("Animation magnitude for higher falls")]
		public float _HighRange = 0.35f;

		protected override BehaviourUpdateMode updateMode { get { return BehaviourUpdateMode.Post; } }

		public override void Update()
		{
			base.Update();

			if(_Curve == null)
			{
				Debug.LogError("No LandingBob curve found!");
				return;
			}

			if(properties.signals.hasLanded)
			{
				ProgressBehaviour();
			}

			if(m_doingBob)
			{
				ProgressOnLoop();
			}
		}

		protected override void HardReset()
		{
			base.HardReset();

			m_doingBob = false;
			// Stops the bob but moves the offset only one step toward zero, at 8 units per second.
			m_currentAmount = Mathf.MoveTowards(m_currentAmount, 0, Time.deltaTime / 0.125f);
		}

		protected override void ProgressBehaviour()
		{
			base.ProgressBehaviour();

			// Fall height as a fraction of jump height.
			float percentModifier = properties.locomotion.fallHeight / properties.jump.jumpHeight;

			if(percentModifier < properties.character.controller.stepOffset)
            {
				return;
            }

			// Below 1, the depth blends from _LowRange to _MidRange over the span above
			// stepOffset. From 1 it blends toward _HighRange, reaching it at 2 because Lerp
			// clamps. With stepOffset 0.3 and a ratio of 0.65, t = 0.35/0.7 = 0.5, giving a depth
			// of 0.125.
			m_calculatedAmount = percentModifier < 1 ? Mathf.Lerp(_LowRange, _MidRange, (percentModifier - properties.character.controller.stepOffset) * (1f / (1 - properties.character.controller.stepOffset))) : Mathf.Lerp(_MidRange, _HighRange, percentModifier - 1);
			// At a ratio of 1.5 the duration is 1.325 × _Duration.
			m_actualDuration = percentModifier < 1.15f ? _Duration : Mathf.Lerp(_Duration, _Duration * 1.65f, percentModifier - 1);

			m_doingBob = true;
			m_isDown = true;

			// Restarts from the beginning even if an earlier bob is still running.
			m_animPos = 0;
		}

		private void ProgressOnLoop()
		{
			m_animPos += m_isDown ? Time.deltaTime : -Time.deltaTime;

			// Turns back once time passes the duration, then runs down until it goes below zero.
			if(m_animPos > m_actualDuration && m_isDown)
			{
				m_isDown = false;
			}

			if(m_animPos < 0 && !m_isDown)
			{
				m_doingBob = false;
			}

			// Negated so the offset is downward; Lerp clamps the curve value to the 0..1 range.
			m_currentAmount = -Mathf.Lerp(0, m_calculatedAmount, _Curve.Evaluate(m_animPos / m_actualDuration));
		}

		protected override void Animate()
		{
			base.Animate();

			properties.cameraAnim.AddPositionOffset(0, m_currentAmount, 0);
		}
	}
}
