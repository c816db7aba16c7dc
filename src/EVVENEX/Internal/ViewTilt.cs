/*
 * Rolls the camera toward the side the character moves, more while running. m_animPos runs from 0
 * to 1, with 0.5 meaning level. Sideways movement in local space pushes it outward along _Curve
 * and back toward center linearly. Weak sideways input springs it back to 0.5 with SmoothDamp.
 * Animate maps the value to a roll between −_Range and +_Range, scaled by the sprint modifier.
 */
using UnityEngine;

namespace EVVENEX.Internal
{
	[System.Serializable]
	public class ViewTilt : CharacterBehaviour
	{
		[Tooltip("Rotation animation curve")]
		public AnimationCurve _Curve;

		private float m_animPos = 0.5f;
		/// <summary>
		/// Eases toward 1 when walking and toward _SprintMultiplier when running, at twice
		/// _SprintMultiplier per second. Starting from 0 with the default 2, it reaches 1 in 0.25
		/// s.
		/// </summary>
		private float m_sprintModifier = 0;
		private float m_resetVelocity = 0;

		[Tooltip("Magnitude of max rotation")]
		public float _Range = 2.5f;

		[Tooltip("Multiplier for increasing rotation during sprint")]
		public float _SprintMultiplier = 2f;

		[Tooltip("Animation speed multiplier")]
		public float _Speed = 1f;

		[Tooltip("Animation reset time (in seconds)")]
		public float _ResetSpeed = .75f;

		protected override BehaviourUpdateMode updateMode { get { return BehaviourUpdateMode.Post; } }

		public override void Update()
		{
			base.Update();

			if(_Curve == null)
			{
				Debug.LogError("No ViewTilt curve found!");
				return;
			}

			ProgressBehaviour();
		}

		protected override void HardReset()
		{
			base.HardReset();

			// Moves only one step toward level, at 4 units per second.
			m_animPos = Mathf.MoveTowards(m_animPos, 0.5f, Time.deltaTime / 0.25f);
		}

		protected override void ProgressBehaviour()
		{
			base.ProgressBehaviour();

			float dirAnim = m_parent.transform.InverseTransformDirection(properties.locomotion.moveDirection).x;
			// Distance from level, 0 at center and 1 at either end; used as the curve input.
			float forwardDistancePercent = Mathf.Abs(m_animPos - 0.5f) * 2;

			dirAnim = Mathf.Clamp(dirAnim, -1, 1);

			// If we aren't moving sideways enough, reset to center
			if(Mathf.Abs(dirAnim) < 0.25f)
			{
				m_animPos = Mathf.SmoothDamp(m_animPos, 0.5f, ref m_resetVelocity, _ResetSpeed);

				// Snaps to center within 0.005 and clears the velocity, so SmoothDamp does not
				// keep approaching without arriving.
				if (m_animPos <= 0.505 && m_animPos >= 0.495)
				{
					m_animPos = 0.5f;
					m_resetVelocity = 0;
				}
			}
			else
			{
				// Scaled by the frame time so _Speed acts as a rate per second.
				dirAnim *= Time.deltaTime;
				// Clears the velocity so the next reset starts from rest.
				m_resetVelocity = 0;

				// If we are moving in the direction of the lean anim, run along the curve, otherwise move back linearly
				bool isForwardDir = (m_animPos >= 0.5f && dirAnim > 0.0f) || (m_animPos <= 0.5f && dirAnim < 0.0f);
				if (isForwardDir)
				{
					m_animPos = Mathf.Clamp01(m_animPos + _Curve.Evaluate(forwardDistancePercent) * dirAnim * _Speed);
				}
				else
				{
					m_animPos = Mathf.Clamp01(m_animPos + dirAnim * _Speed);
				}
			}

			m_sprintModifier = Mathf.MoveTowards(m_sprintModifier, properties.locomotion.isRunning ? _SprintMultiplier : 1, _SprintMultiplier * 2 * Time.deltaTime);
		}

		protected override void Animate()
		{
			base.Animate();

			// With _Range 2.5 and a modifier of 2, an m_animPos of 0.75 gives a roll of 2.5.
			float tiltAmount = Mathf.Lerp(-_Range * m_sprintModifier, _Range * m_sprintModifier, m_animPos);
			properties.cameraAnim.AddRotationOffset(0, 0, tiltAmount);
		}
	}
}
