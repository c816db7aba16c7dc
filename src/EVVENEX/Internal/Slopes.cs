/*
 * Scales ground speed by the slope of the movement direction, using an editor curve keyed by
 * angle, with a separately derived curve while running. It can also write a headbob multiplier
 * from the result. Init reads the first and last key values as the speed extremes and builds the
 * sprint curve; Update rebuilds that curve whenever _SprintMultiplier changes. Each grounded
 * Update turns the vertical part of moveDirection into an angle, evaluates the chosen curve into
 * slopeModifier, and multiplies speed by it.
 */
using UnityEngine;

namespace EVVENEX.Internal
{
	[System.Serializable]
	public class Slopes : CharacterBehaviour
	{
		/// <summary>
		/// Replaced in Init by the first key's value; HeadbobModify normalizes against it.
		/// </summary>
		private float m_ascendingMultiplier = 2f;
		/// <summary>
		/// Replaced in Init by the last key's value; HeadbobModify normalizes against it.
		/// </summary>
		private float m_descendingMultiplier = 0.5f;
		private float m_lastSprintMultiplier;
		private AnimationCurve m_sprintCurve = new AnimationCurve();

		[Tooltip("Y axis is speed multiplier, X axis is slope angle. ")]
		public AnimationCurve _SpeedCurve = new AnimationCurve();

		[Tooltip("Multiplier to reduce curve influence while sprinting")]
		[Range(0f, 1)]
		public float _SprintMultiplier = 0.58f;

		[Tooltip("Do slopes affect an additional modifier on headbob?")]
		public bool _AffectHeadbob = true;
		
		[Tooltip("Additional headbob modifier for ascending/descending slopes")]
		public float _AscendBobMultiplier = 0.3f;

		[Tooltip("Additional headbob modifier for ascending/descending slopes")]
		public float _DescendBobMultiplier = 0.25f;

		protected override BehaviourUpdateMode updateMode { get { return BehaviourUpdateMode.Modify; } }

		public override void Init(J23Control parent)
		{
			base.Init(parent);

			// Keys are read by index, so _SpeedCurve needs at least one key here.
			m_descendingMultiplier = _SpeedCurve.keys[_SpeedCurve.keys.Length - 1].value;
			m_ascendingMultiplier = _SpeedCurve.keys[0].value;
			UpdateCurve();
		}

		public override void Update()
		{
			base.Update();

			if(_SpeedCurve == null)
			{
				Debug.LogError("No Slopes curve found!");
				return;
			}

			// Rebuilds the sprint curve whenever the inspector value changes at runtime.
			if(_SprintMultiplier != m_lastSprintMultiplier)
            {
				UpdateCurve();
            }

			if(properties.locomotion.grounded)
			{
				ProgressBehaviour();

				if(_AffectHeadbob)
				{
					properties.locomotion.slopeBobModifier = HeadbobModify(properties.locomotion.isRunning, properties.locomotion.slopeModifier);
				}
			}
		}

		protected override void ProgressBehaviour()
		{
			base.ProgressBehaviour();

			// Angle in degrees above horizontal: a normalized y of 0.5 gives 30.
			properties.locomotion.slopeModifier = Mathf.Asin(properties.locomotion.moveDirection.normalized.y) * Mathf.Rad2Deg;
			properties.locomotion.slopeModifier = properties.locomotion.isRunning ? m_sprintCurve.Evaluate(properties.locomotion.slopeModifier) : _SpeedCurve.Evaluate(properties.locomotion.slopeModifier);
			// The speed already set this update is scaled, so this must run after speed is
			// computed.
			properties.locomotion.speed *= properties.locomotion.slopeModifier;
		}

		private void UpdateCurve()
		{
			m_lastSprintMultiplier = _SprintMultiplier;
			Keyframe[] keyframes = _SpeedCurve.keys;
            for (int i = 0; i < keyframes.Length; i++)
            {
				float t = keyframes[i].time;
				// Each key time t becomes 1 + (t - 1) × _SprintMultiplier, plus 1. With 0.5, 0
				// becomes 1.5 and 10 becomes 6.5. This shifts and compresses the curve used while
				// sprinting.
				t = 1 + (t - 1) * _SprintMultiplier;
				t += 1;
				keyframes[i].time = t;
            }
			m_sprintCurve.keys = keyframes;
        }

		private float HeadbobModify(bool isRunning, float slopeModifier)
		{
			float bobMod = 1;

			// Modifiers between 0.9 and 1.1 leave the multiplier at 1. With m_descendingMultiplier
			// 0.5, a modifier of 0.5 gives 1 + _AscendBobMultiplier, which is 1.3 at the default.
			if (slopeModifier < 0.9f)
			{
				float inversedModifier = 1 - (slopeModifier - m_descendingMultiplier) * (1f / m_descendingMultiplier);
				bobMod += _AscendBobMultiplier * Mathf.Pow(inversedModifier, 2) * (isRunning ? _SprintMultiplier : 1);
			}
			else if (slopeModifier > 1.1f)
			{
				// With m_ascendingMultiplier 2, a modifier of 2 gives normalizedModifier −1, so
				// the result is 1 + _DescendBobMultiplier, which is 1.25 at the default.
				float normalizedModifier = ((slopeModifier - m_ascendingMultiplier) * (1f / m_ascendingMultiplier)) - 1;
				bobMod += _DescendBobMultiplier * Mathf.Pow(normalizedModifier, 2) * (isRunning ? _SprintMultiplier : 1);
			}

			return bobMod;
		}
	}
}
