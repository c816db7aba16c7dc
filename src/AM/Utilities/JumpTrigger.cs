using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

using AM.Audio;
using AM.Interactives;

namespace AM.Utilities
{
	public class JumpTrigger: MonoBehaviour 
	{
		public float _jumpTime = 0.15f;	// Time the jump takes
		public float _distance = 2f; 	// Distance from the point to jump to

		public Transform _target; // Point to return to

		[Header("Additional Actions")]
		public Interactive_OneState _targetInteraction;
		public JumpTrigger _secondJump;
		public bool _setRotation; // Pitch and direction are set to target's

		public bool _fireOnExit;
		public TrackingTrigger _trackingTrigger; // Optional

		[Space]
		public UnityEvent _jumpEvent;

		private const float SECOND_JUMP_DELAY = 0.25f;

		/// <summary>
		/// Filled in Awake with every JumpTrigger's collider and never emptied.
		/// </summary>
		private static List<Collider> s_allTriggers = new List<Collider>();
		/// <summary>
		/// Shared by all jump triggers, so no trigger fires while any jump is running.
		/// </summary>
		private static bool s_onJump;


		private void Awake()
		{
			s_allTriggers.Add(GetComponent<Collider>());
		}


		// Grab the player and transport them to the other plane
		private void OnTriggerEnter(Collider other)
		{
			// Reacts to any collider; the tracking trigger, when set, must report the player
			// inside.
			if (!_fireOnExit && !s_onJump)
			{
				if (_trackingTrigger == null || _trackingTrigger.playerInside)
				{
					Jump();
				}
			}
		}


		private void OnTriggerExit(Collider other)
		{
			if (_fireOnExit && !s_onJump)
			{
				if (_trackingTrigger == null || !_trackingTrigger.playerInside)
				{
					Jump();
				}
			}
		}


		public void Jump()
		{
			Jump(null);
		}


		public void Jump(System.Action callback)
		{
			// Use the opposite of the player's direction (so we offset the position backwards)
			Vector3 travelDirection = PlayerProxy.motor.properties.locomotion.moveDirection;
			travelDirection.y = 0f;
			// Flattened and flipped into a point _distance behind the player's travel, for the start
			// of the lerp. If moveDirection is zero, Normalize gives zero and the start is the
			// target itself.
			travelDirection = Vector3.Normalize(travelDirection) * -_distance;

			PlayerProxy.motor.freeze = true;
			// With _setRotation the start is _distance behind the target's facing instead of behind
			// the player's movement.
			StartCoroutine(JumpAnimation(_setRotation ? _target.position + (_target.forward * -_distance) : _target.position + travelDirection, callback));

			Stings.Play(Sting.Jump);
		}


		// Animate the player onto the target
		private IEnumerator JumpAnimation(Vector3 startPoint, System.Action callback)
		{
			s_onJump = true;
			PlayerProxy.cameraProxy.Whiteout();


			// Do a shudder
			PlayerProxy.cameraProxy._shudderLensDistortion.enabled = true;

			if (_setRotation)
			{
				PlayerProxy.motor.SetRotation(_target.rotation);
			}


			// Animate out
			float t = 0f;
			while (t < 1f)
			{
				// Lerp the player out
				PlayerProxy.motor.SetLocation(Vector3.Lerp(startPoint, _target.position, t));
				PlayerProxy.cameraProxy._shudderLensDistortion.weight = 1f - t;

				yield return null;
				// Each frame moves t by deltaTime/_jumpTime; with 0.15 s at 60 fps that is about
				// 0.11, so about 9 frames.
				t += Time.deltaTime / _jumpTime;
			}


			// Get dressed
			PlayerProxy.cameraProxy._shudderLensDistortion.weight = 0f;
			PlayerProxy.cameraProxy._shudderLensDistortion.enabled = false;

			// Snaps exactly onto the target, since the loop ends before t reaches 1.
			PlayerProxy.motor.SetLocation(_target.position);
			_jumpEvent?.Invoke();


			// Additional Actions
			if (_targetInteraction != null)
			{
				_targetInteraction.RemoteInteract();
				s_onJump = false;
			}
			else if (_secondJump != null)
			{
				StartCoroutine(DelaySecondJump());
			}
			else
			{
				// Set movement and rotation back to normal
				if (_setRotation)
				{
					PlayerProxy.motor.properties.locomotion.moveDirection = _target.forward;
				}

				// The plain branch unfreezes and clears s_onJump; the second jump's own chain does it,
				// and in the remote interaction branch RemoteInteract unfreezes.
				PlayerProxy.motor.freeze = false;
				s_onJump = false;
			}

			// Runs before a delayed second jump starts, not after it.
			callback?.Invoke();

		}


		private IEnumerator DelaySecondJump()
		{
			// Let the player get their bearings for a moment
			float t = 0f;
			while (t < SECOND_JUMP_DELAY)
			{
				yield return null;
				t += Time.deltaTime;
			}

			// s_onJump is still true here, but calling Jump directly skips that check.
			_secondJump.Jump();
		}


		private void AllTriggerEnabled(bool isEnabled)
		{
			for (int t = 0; t < s_allTriggers.Count; t++)
			{
				s_allTriggers[t].enabled = isEnabled;
			}
		}


		// Debug: join the jump points
		private void OnDrawGizmos()
		{
			if (!_target)
				return;

			Gizmos.color = Color.green;
			Gizmos.DrawLine(transform.position, _target.position);
		}
	}
}
