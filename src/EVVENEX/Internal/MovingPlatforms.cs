/*
 * Carries the grounded character along with the surface it stands on, moving and turning it by how
 * much that surface moved since the last update. NewPlatformPosition records a point near the
 * bottom of the controller, in world space and in platform-local space, along with the character's
 * rotation relative to the platform. Each grounded Update turns the local copies back into world
 * values, applies the difference, and records again. The per-frame movement is also stored as a
 * velocity, which is added to moveDirection on a jump signal.
 */
using UnityEngine;

namespace EVVENEX.Internal
{
	[System.Serializable]
	public class MovingPlatforms : CharacterBehaviour
	{
		private Transform m_activePlatform;
		private Quaternion m_activeLocalRotation;
		private Quaternion m_activeGlobalRotation;
		private Vector3 m_activeLocalPoint;
		private Vector3 m_activeGlobalPoint;
		private Vector3 m_platformVelocity;

		protected override BehaviourUpdateMode updateMode { get { return BehaviourUpdateMode.Modify; } }

		public override void Init(J23Control parent)
		{
			base.Init(parent);

			NewPlatformPosition();
		}

		public override void Update()
		{
			base.Update();
			
			// Re-anchors on a change of surface so the next difference is measured against the new
			// surface's transform.
			if(properties.collisions.currentSurface != null && m_activePlatform != properties.collisions.currentSurface.transform)
			{
				NewPlatformPosition();
			}

			if(MoveWithPlatform())
            {
				DoPlatformMove();
            }

			if(properties.signals.hasJump)
			{
				// Uses the velocity from the last DoPlatformMove, so a jump keeps the platform's
				// motion.
				properties.locomotion.moveDirection += m_platformVelocity;
			}
		}

		private void DoPlatformMove()
        {
            Vector3 moveDistance = Vector3.zero;
			Vector3 newGlobalPoint = m_activePlatform.TransformPoint(m_activeLocalPoint);
			moveDistance = newGlobalPoint - m_activeGlobalPoint;
			
			if(moveDistance != Vector3.zero)
			{
				properties.character.controller.Move(moveDistance);
			}

			m_activeGlobalPoint = newGlobalPoint;
			// Units per second: a 0.02 move in a 0.02 s frame gives 1.
			m_platformVelocity = moveDistance / Time.deltaTime;

			Quaternion newGlobalRotation = m_activePlatform.rotation * m_activeLocalRotation;
			Quaternion rotationDiff = newGlobalRotation * Quaternion.Inverse(m_activeGlobalRotation);
			
			m_activeGlobalRotation = newGlobalRotation;
			// Only the yaw of the platform's rotation change is applied to the character.
			float yRotation = rotationDiff.eulerAngles.y;
			
			if(yRotation != 0)
			{
				m_parent.transform.Rotate(0, yRotation, 0);
			}

			// Records again after moving, so the next difference starts from the new position.
			NewPlatformPosition();
		}

		private bool MoveWithPlatform()
        {
			return properties.locomotion.grounded && m_activePlatform != null;
        }

        public void NewPlatformPosition()
		{
			if(m_parent == null)
			{
				return;
			}
			
			if(properties.collisions.currentSurface == null)
			{
				return;
			}

			m_activePlatform = properties.collisions.currentSurface.transform;
			// The bottom sphere center of the CharacterController; with center.y 1, height 2 and
			// radius 0.5, it lies 0.5 above the transform.
			m_activeGlobalPoint = m_parent.transform.position + Vector3.up * (properties.character.controller.center.y - properties.character.controller.height * 0.5f + properties.character.controller.radius);
			m_activeLocalPoint = m_activePlatform.InverseTransformPoint(m_activeGlobalPoint);
			
			m_activeGlobalRotation = m_parent.transform.rotation;
			m_activeLocalRotation = Quaternion.Inverse(m_activePlatform.rotation) * m_activeGlobalRotation;
		}
	}
}
