/*
 * Moves and sways the camera in a loop driven by horizontal speed, and publishes stepCycle for
 * other behaviours such as Footsteps. While grounded and moving, CycleAnimation advances a phase
 * wrapped to 0 to 2 and ProgressBehaviour evaluates the curves. HardReset eases the phase toward
 * 0.5 and re-evaluates. Animate adds the results as camera offsets.
 */
using UnityEngine;
using AM.GameManagement;

namespace EVVENEX.Internal
{
	[System.Serializable]
	//Camera translation to create the sensitiona of walking
	public class Headbob : CharacterBehaviour
	{
		[Tooltip("Horizontal animation loop")]
		public AnimationCurve _XCurve = new AnimationCurve();
		[Tooltip("Horizontal animation range")]
		public float _XRange = 0.05f;
		[Tooltip("Vertical animation loop")]
		public AnimationCurve _YCurve = new AnimationCurve();
		[Tooltip("Vertical animation range")]
		public float _YRange = 0.035f;
		[Tooltip("Side to side rotation sway animation loop")]
		public AnimationCurve _SwingCurve = new AnimationCurve();
		[Tooltip("Side to side rotation sway range")]
		public float _SwingRange = 0.125f;
		[Tooltip("Speed of animation cycle")]
		public float _WalkRate = 0.5f;
		[Tooltip("Speed of animation cycle")]
		public float _RunRate = 0.85f;

		private float m_animPos;

		private float m_xPos;
		private float m_yPos;
		private float m_swingPos;

		private float m_noiseClock = 0f;

		private float m_lastAngleSmooth;

		private float m_yRangeMod;

		#region Lifecycle

		protected override BehaviourUpdateMode updateMode
		{
			get { return BehaviourUpdateMode.Post; }
		}

		public override void Update()
		{
			base.Update();

			Vector3 horzMove = properties.locomotion.moveDirection;
			horzMove.y = 0f;
			if (_XCurve == null || _YCurve == null || _SwingCurve == null)
			{
				Debug.LogError("HeadBob is missing a curve!");
				return;
			}

			float magFinal = horzMove.magnitude * properties.locomotion.slopeBobModifier;

			if (properties.locomotion.grounded && magFinal > 0f)
			{
				float mod = m_parent.transform.InverseTransformDirection(horzMove).normalized.z;
				// Forward component of the local move direction, stretched: straight ahead gives
				// 1, sideways or backward gives 0, and 0.6 gives about 0.34.
				mod = Mathf.Clamp01(1f - (1.66f * (1f - mod)));

				// 0 at walk speed and 1 at run speed, so the cycle rate blends from 0.5 to 0.85
				// and the phase advances at speed divided by that rate.
				float runBlend = Mathf.InverseLerp(properties.movement.walkSpeed, properties.movement.runSpeed, magFinal);
				
				CycleAnimation(magFinal / Mathf.Lerp(_WalkRate, _RunRate, runBlend), mod);
				ProgressBehaviour();
			}
		}

		protected override void HardReset()
		{
			base.HardReset();

			m_animPos = Mathf.MoveTowards(m_animPos, 0.5f, Time.deltaTime / 0.2f);
			ProgressBehaviour();
		}

		#endregion

		#region Progression

		private void CycleAnimation(float speed, float angleSmooth)
		{
			// Any factor below 1, meaning any heading not straight ahead, runs the cycle
			// backwards.
			if(angleSmooth < 1)
			{
				speed *= -1f;
				angleSmooth = Mathf.Abs(angleSmooth);
			}
			m_lastAngleSmooth = Mathf.MoveTowards(m_lastAngleSmooth, angleSmooth, Time.deltaTime / 0.125f);

			m_noiseClock += Time.deltaTime;
			// Perlin noise varies the cycle speed to roughly 0.7 to 1 of its nominal value.
			float noise = 0.7f + (Mathf.PerlinNoise(m_noiseClock, 0) * 0.3f);

			m_animPos += speed * Time.deltaTime * noise;
			// Wraps the phase into 0 to 2, the range the curves are evaluated over.
			m_animPos = Mathf.Repeat(m_animPos, 2f);
		}

		protected override void ProgressBehaviour()
		{
			base.ProgressBehaviour();

			float slopeBobModifier = properties.locomotion.slopeBobModifier;
			if (!Mathf.Approximately(slopeBobModifier, 1f))
			{
				// Doubles the slope value for the vertical range only; the shared value stays as
				// Slopes set it.
				slopeBobModifier *= 2f;
			}
			// Eases toward the slope factor over 0.25 s so vertical bob changes smoothly.
			m_yRangeMod = Mathf.MoveTowards(m_yRangeMod, slopeBobModifier, Time.deltaTime / 0.25f);

			// Shared so other behaviours can time footsteps from the vertical curve.
			properties.locomotion.stepCycle = _YCurve.Evaluate(m_animPos);
			m_xPos = _XCurve.Evaluate(m_animPos) * _XRange * m_lastAngleSmooth;
			m_yPos = properties.locomotion.stepCycle * _YRange * m_yRangeMod;
			m_swingPos = _SwingCurve.Evaluate(m_animPos) * _SwingRange;
		}
		#endregion

		protected override void Animate()
		{
			base.Animate();

			properties.cameraAnim.AddPositionOffset(m_xPos, m_yPos, 0f);

			properties.cameraAnim.AddRotationOffset(0f, 0f, m_swingPos);
		}
	}
}
