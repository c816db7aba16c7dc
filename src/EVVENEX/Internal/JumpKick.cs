/*
 * Pitches the camera forward while a jump is rising and eases it back afterwards. Each Update
 * either advances the pitch from the vertical speed, or, after landing, hitting something overhead
 * or starting to fall, returns it to zero. A new jump can drive the pitch only once it is back at
 * zero. Animate applies the value as an x rotation offset.
 */
using UnityEngine;

namespace EVVENEX.Internal
{
	[System.Serializable]
	public class JumpKick : CharacterBehaviour
	{
		[Tooltip("Forward rotation curve for jump kick animation")]
		public AnimationCurve _Curve;
		private float m_animPos;
		/// <summary>
		/// While true, Update only eases m_animPos to zero and ignores jumps; the flag clears when
		/// it reaches zero.
		/// </summary>
		private bool m_onReset = false;

		[Tooltip("Range of jump kick animation")]
		public float _Range = 2;

		protected override BehaviourUpdateMode updateMode { get { return BehaviourUpdateMode.Post; } }

		public override void Update()
		{
			base.Update();

			if(_Curve == null)
			{
				Debug.LogError("No JumpKick curve found!");
				return;
			}

			if(!m_onReset)
			{
				if(properties.signals.hasLanded || properties.signals.hasOverheadCollision)
				{
					m_onReset = true;
				}
			}

			if(m_onReset)
			{
				Reset();
			}
			else if(properties.jump.onJump)
			{
				ProgressBehaviour();
			}
		}

		protected override void HardReset()
		{
			base.HardReset();

			m_onReset = true;
			Reset();
		}

		protected override void ProgressBehaviour()
		{
			base.ProgressBehaviour();

			float yVel = properties.locomotion.moveDirection.y;

			if(yVel > 0)
			{
				// The curve input rises as vertical speed drops: with yVel 1 and jumpHeightActual
				// 4 the curve is sampled at 0.75.
				float percentPos = 1 - yVel / properties.jump.jumpHeightActual;
				m_animPos = _Curve.Evaluate(percentPos) * _Range;
			}
			else
			{
				m_onReset = true;
			}
		}

		private void Reset()
		{
			// Eases back at 3 per second when grounded and 1.5 per second in the air; from 2 this
			// takes about 0.67 s on the ground.
			m_animPos = Mathf.MoveTowards(m_animPos, 0, (properties.locomotion.grounded ? 3f : 1.5f) * Time.deltaTime);

			if(m_animPos == 0)
			{
				m_onReset = false;
			}
		}

		protected override void Animate()
		{
			base.Animate();

			properties.cameraAnim.AddRotationOffset(m_animPos, 0, 0);
		}
	}
}
