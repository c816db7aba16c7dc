/*
 * Widens the camera field of view as the character runs forward. While grounded, ProgressBehaviour
 * moves an animation position toward a target built from speed and heading. HardReset decays it
 * back to 0, and Animate sets the field of view to the stored base FOV plus the curve value times
 * _Range.
 */
using UnityEngine;

namespace EVVENEX.Internal
{
	[System.Serializable]
	//Adjustment to field of view based on movement speed
	public class FovKick : CharacterBehaviour
	{
		[Tooltip("Fov animation curve")]
		public AnimationCurve _Curve;
		[Tooltip("Maximum field of view increase")]
		public float _Range = 6f;
		[Tooltip("Fraction of forward speed that we hit max FoV increase (Use this to offset strafe speed reduction)")]
		[Range(0f, 1f)]
		public float _SpeedThreshold = 0.75f;

		[Tooltip("Time in seconds to hit max speed")]
		public float _IncreaseSpeed = 0.75f;
		[Tooltip("Time in seconds to reset Fov")]
		public float _DecreaseSpeed = 0.45f;

		private float m_animPos = 0f;

		#region Interface

		protected override BehaviourUpdateMode updateMode
		{
			get { return BehaviourUpdateMode.Post; }
		}

		public override void Init(J23Control parent)
		{
			base.Init(parent);
		}

		public override void Update()
		{
			base.Update();
			if (_Curve == null)
			{
				Debug.LogError("No FovKick curve found!");
				return;
			}

			if (properties.locomotion.grounded)
			ProgressBehaviour();
		}
		#endregion

		#region Behaviour

		protected override void HardReset()
		{
			base.HardReset();

			m_animPos = Mathf.MoveTowards(m_animPos, 0f, Time.deltaTime / _DecreaseSpeed);
		}

		protected override void ProgressBehaviour()
		{
			base.ProgressBehaviour();

			//Check if we are moving forward or not
			float angle = Vector3.Angle(m_parent.transform.forward, properties.locomotion.moveDirection);
			// Headings within 47 degrees of forward count fully. Past that the factor falls
			// linearly, so 90 degrees gives 1 - 43/133, about 0.68, and 180 gives 0.
			angle = Mathf.Max(0f, angle - 47f);
			angle = angle == 0 ? 1f : 1f - (angle / (180 - 47f));

			// With runSpeed 10 and threshold 0.75, a speed of 7.5 straight ahead gives progress 1.
			float progress = (properties.locomotion.moveDirection.magnitude / (properties.movement.runSpeed * _SpeedThreshold)) * angle;

			// The target is 0 when not running. It rises at the increase time and falls at the
			// decrease time.
			m_animPos = Mathf.MoveTowards(m_animPos, properties.locomotion.isRunning ? progress : 0f, Time.deltaTime / (progress > m_animPos ? _IncreaseSpeed : _DecreaseSpeed));
			m_animPos = Mathf.Clamp01(m_animPos);
		}

		protected override void Animate()
		{
			base.Animate();

			// Recomputed from the base FOV each frame rather than added, so the kick never
			// accumulates.
			properties.character.camera.fieldOfView = properties.cameraAnim.FOV + _Curve.Evaluate(m_animPos) * _Range;
		}

		#endregion
	}
}
