/*
 * Handles crouching. Input is turned into a wanted stance, in toggle or hold mode. StanceUpdate
 * then changes the controller height and moves the body, and Animate pushes a camera offset that
 * eases between the two heights. Each Update derives the crouched height as 0.3 of standing from
 * the controller's current height. While crouched it scales the shared speed and jump values and
 * raises hasCrouch on the first crouched frame. ShiftUpdate, called with a camera position, checks
 * for overhead blocking, blends the camera shift between the two shift values and turns jump off
 * while blocked.
 */
using UnityEngine;
using AM.GameManagement;

namespace EVVENEX.Internal
{
	[System.Serializable]
	//Control for toggling between steps and crouching
	public class Crouch : CharacterBehaviour
	{
		[Tooltip("Speed reduction multiplier during crouch")]
		[Range(0f, 1f)]
		public float _SpeedModifier = 0.55f;
		[Tooltip("Jump height reduction multiplier during crouch")]
		[Range(0f, 1f)]
		public float _JumpModifier = 0.5f;
		[Tooltip("Time to complete crouch up/down animation")]
		public float _AnimTime = 0.275f;

		public AnimationCurve _ShiftCurve = new AnimationCurve();

		public float _TallShift = 0.5f;
		public float _ShortShift = 0.65f;

		private RaycastHit m_hit;
		private float m_animPos = 0f;

		private float m_crouchHeight = 0f;
		private float m_originalHeight = 0f;

		public bool crouchToggle { get; set; }
		public bool crouching { get; set; }

		private float m_currentShift;
		private float m_shiftPos = 0f;

		private bool m_wantsCrouch = false;

		#region Inteface

		protected override BehaviourUpdateMode updateMode
		{
			get { return BehaviourUpdateMode.Modify; }
		}

		public override void Update()
		{
			base.Update();

			// Both heights come from the current controller height, whatever the stance: standing
			// at 2 gives 0.6 crouched, and crouching at 0.6 gives 2 standing.
			m_crouchHeight = crouching ? properties.character.controller.height : properties.character.controller.height * 0.3f;
			m_originalHeight = crouching ? properties.character.controller.height / 0.3f : properties.character.controller.height;
			Vector3 defaultCamPos = Vector3.up * (m_originalHeight * 0.5f - 0.3f);

			// Toggle mode flips the wanted stance on each press. Hold mode flips it whenever it
			// disagrees with the held button.
			if (crouchToggle && AM.GameManagement.InputManagement.GlobalInput.crouchDown)
			{
				Toggle();
			}
			else if (!crouchToggle)
			{
				bool held = AM.GameManagement.InputManagement.GlobalInput.crouch;
				if (m_wantsCrouch && !held)
				{
					Toggle();
				}
				else if (!m_wantsCrouch && held)
				{
					Toggle();
				}
			}

			// Captured before StanceUpdate so hasCrouch is set only on the frame the crouch
			// starts.
			bool wasCrouching = crouching;

			StanceUpdate(defaultCamPos);

			if (crouching)
			{
				properties.locomotion.speed *= _SpeedModifier;
				properties.jump.jumpModifier *= _JumpModifier;
			}

			if (!wasCrouching && crouching)
			{
				properties.signals.hasCrouch = true;
			}

			// Tells the camera base height to divide by 0.3 while crouched, keeping the standing
			// reference.
			properties.cameraAnim.heightMod = crouching ? 0.3f : 1f;
		}

		/// <summary>
		/// Restores standing height without the CanStand check. When crouched it also lifts the
		/// body; with heights 2 and 0.6 and a shift of 0.5 the lift is 0.7 * 0.25 = 0.175.
		/// </summary>
		public void ForceStand()
		{
			properties.character.controller.height = m_originalHeight;
			if (crouching)
			{
				m_parent.transform.position += Vector3.up * (m_originalHeight - m_crouchHeight) * 0.5f * (m_currentShift * 0.5f);
			}
			crouching = false;
			m_wantsCrouch = false;
		}

		#endregion

		#region Behaviour

		private void StanceUpdate(Vector3 defaultCamPos)
		{
			// Standing up waits while CanStand fails; the wanted stance is kept, so it is retried
			// every frame.
			if (m_wantsCrouch == crouching) return;
			if (crouching && !CanStand()) return;

			crouching = !crouching;

			if (crouching) m_currentShift = _TallShift;

			properties.character.controller.height = crouching ? m_crouchHeight : m_originalHeight;

			if (properties.locomotion.grounded)                                //Only shift position on the ground
			{
				// On the ground the body moves by half the height difference (0.7 for 2 and 0.6):
				// down when crouching so the feet stay put, up when standing.
				m_parent.transform.position += Vector3.down * (m_originalHeight - m_crouchHeight) * 0.5f * (crouching ? 1 : -1);
			}
			else if (crouching)
			{
				m_parent.transform.position += Vector3.up * (m_originalHeight - m_crouchHeight) * 0.5f * (m_currentShift * 0.5f);
				// The camera animation starts fully offset so the view does not jump after the
				// body is raised in the air.
				m_animPos = 1f;
			}
			else   //Not crouching in the air
			{
				// Reach from the center to the standing feet, less the sphere radius the cast
				// already covers.
				float dist = m_originalHeight * 0.5f + properties.character.controller.skinWidth - properties.character.controller.radius;
				Ray ray = new Ray(m_parent.transform.position, Vector3.down);
				bool res = Physics.SphereCast(ray, properties.character.controller.radius, out m_hit, dist, properties.character.collisionLayers);
				//Ground is hit, register camera position transition
				if (res) //We need to know when we land on a surface.
				{
					//Move us onto the groudn
					Vector3 pos = m_parent.transform.position;
					pos.y = m_hit.point.y;
					pos.y += m_originalHeight * 0.5f + properties.character.controller.skinWidth;
					m_parent.transform.position = pos;


					//perform animation clamping to match the visual to the new height
					Vector3 camOffset = Vector3.up * (m_originalHeight - m_crouchHeight) * -1f * m_currentShift;
					// Starts the animation at the fraction matching where the camera is now,
					// between the standing base and the fully offset position.
					m_animPos = Mathf.InverseLerp((defaultCamPos + m_parent.transform.position).y, (defaultCamPos + m_parent.transform.position + camOffset).y, properties.character.camera.transform.position.y);
				}
				else //Nothing to hit, effectively standing up but with a different collider setup
				{
					//We still need to offset our position
					m_parent.transform.position -= Vector3.up * m_originalHeight * 0.25f * (m_currentShift * 0.25f);
					m_animPos = 0f;
				}
			}
		}
		private void Toggle()
		{
			m_wantsCrouch = !m_wantsCrouch;
		}

		protected override void Animate()
		{
			base.Animate();
			// Moves 1 / _AnimTime per second, a full transition in 0.275 s, toward 1 when crouched
			// and 0 when standing.
			m_animPos += Time.deltaTime / _AnimTime * (crouching ? 1 : -1);
			m_animPos = Mathf.Clamp01(m_animPos);
			if (m_animPos == 0f) return;
			// With heights 2 and 0.6 and a shift of 0.5: crouched at full animation gives 0.35 -
			// 0.35 = 0, while standing at full animation gives -0.35.
			float newPos = ((crouching ? (m_originalHeight - m_crouchHeight) * 0.5f : 0f) + Mathf.Lerp(0f, (m_originalHeight - m_crouchHeight) * -1f * m_currentShift, m_animPos));
			properties.cameraAnim.AddPositionOffset(Vector3.up * newPos);
		}

		public void ShiftUpdate(float camPos)
		{
			bool blocked = false;

			if (crouching)
			{
				float zPos = (m_originalHeight - m_crouchHeight) * 0.5f + (m_originalHeight - m_crouchHeight) * -1f * _TallShift + camPos;
				// Tests a sphere 1.3 radii wide just under the shifted head height for anything on
				// the collision layers.
				blocked = Physics.CheckSphere(m_parent.transform.position + Vector3.up * zPos - Vector3.up * properties.character.controller.radius, properties.character.controller.radius * 1.3f, properties.character.collisionLayers);
			}

			// Reaches blocked or clear over 0.25 s, and the curve then picks the shift.
			m_shiftPos = Mathf.MoveTowards(m_shiftPos, blocked ? 1 : 0, Time.deltaTime / 0.25f);
			m_currentShift = Mathf.Lerp(_TallShift, _ShortShift, _ShiftCurve.Evaluate(m_shiftPos));
			properties.jump.active = !blocked;
		}

		/// <summary>
		/// Casts upward from the bottom of the current controller across the standing height, so
		/// any hit means there is no room to stand.
		/// </summary>
		private bool CanStand()
		{
			return !Physics.SphereCast(m_parent.transform.position + Vector3.down * properties.character.controller.height * 0.5f,
				properties.character.controller.radius, Vector3.up, out m_hit, m_originalHeight - properties.character.controller.radius, properties.character.collisionLayers);
		}

		#endregion
	}
}
