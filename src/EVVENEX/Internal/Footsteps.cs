/*
 * Plays FMOD surface sounds for jumps, landings and footsteps. It picks the entry in _surfaceAudio
 * whose tag matches the current surface collider. A footstep is armed once stepCycle reaches 0.33
 * and plays when it falls below 0.135, so each bob cycle gives at most one step. Footsteps are
 * disarmed only when a surface matches.
 */
using UnityEngine;

namespace EVVENEX.Internal
{
	[System.Serializable]
	//Bares the responsibility of managing surface sound effects and playing footsteps
	public class Footsteps : CharacterBehaviour
	{
		[Tooltip("Surface types & attached audio clips")]
		public SurfaceAudio[] _surfaceAudio = new SurfaceAudio[0];

		private bool m_doneStep;
		private bool m_canStep;

		#region Interface

		protected override BehaviourUpdateMode updateMode
		{
			get { return BehaviourUpdateMode.Post; }
		}

		public override void Update()
		{
			base.Update();

			// A jump signal wins over a landing, and both win over footsteps in the same frame.
			if (properties.signals.hasJump)
			{
				PlaySound(properties.collisions.currentSurface, (int)SurfaceAudioType.Jump);
			}
			else if (properties.signals.hasLanded)
			{
				PlaySound(properties.collisions.currentSurface, (int)SurfaceAudioType.Landing);
			}
			else if (properties.locomotion.grounded)
			{
				if (properties.locomotion.stepCycle >= 0.33f)
				{
					m_canStep = true;
				}
				else if (m_canStep && properties.locomotion.stepCycle < 0.135f)
				{
					DoFootStepAudio();
					
				}
			}
		}

		#endregion

		#region Footsteps

		private void DoFootStepAudio()
		{
			int i = GetSurface(properties.collisions.currentSurface);
			// With no matching tag m_canStep stays set, so the step is tried again on each frame
			// below the threshold.
			if (i == -1) return;
			m_canStep = false;
			PlayFootStepAudio(i);
		}

		private void PlayFootStepAudio(int surfIndex)
		{
			//Play audio on surface
			FMODUnity.StudioEventEmitter emitter = _surfaceAudio[surfIndex].footstepEmitter;
			if (emitter != null) emitter.Play();
		}
		#endregion

		#region Surface Sounds

		private void PlaySound(Collider currentSurface, int id)
		{
			// A null surface plays nothing. GetSurface would otherwise call CompareTag on it.
			if (currentSurface == null) return;

			FMODUnity.StudioEventEmitter clip = null;
			int i = GetSurface(currentSurface);
			if (i != -1)
			{
				switch (id)
				{
					case (int)SurfaceAudioType.Landing:
						clip = _surfaceAudio[i].landingEmitter;
						break;
					case (int)SurfaceAudioType.Jump:
						clip = _surfaceAudio[i].jumpEmitter;
						break;
					// Any id other than landing or jump returns without playing.
					default:
						return;
				}
			}

			//Play audio on surface
			if (clip != null) clip.Play();
		}
		#endregion

		#region Utility

		public int GetSurface(Collider col)
		{
			return GetSolidSurface(col);
		}

		private int GetSolidSurface(Collider col)
		{
			for (int i = 0; i < _surfaceAudio.Length; i++)
			{
				// The first entry with a matching tag wins, so order decides between duplicate
				// tags.
				if (col.CompareTag(_surfaceAudio[i].m_tag)) return i;
			}
			return -1;
		}

		//Data to help organize surface attributes
		[System.Serializable] public class SurfaceAudio
		{
			[Tooltip("Object tag used for surface")]
			public string m_tag = string.Empty;
			[Tooltip("Surface sound on jump")]
			public FMODUnity.StudioEventEmitter jumpEmitter;
			[Tooltip("Surface sound on landing")]
			public FMODUnity.StudioEventEmitter landingEmitter;
			[Tooltip("Walking footstep sounds (randomized)")]
			public FMODUnity.StudioEventEmitter footstepEmitter; 
		}

		/// <summary>
		/// Values are passed as ints to PlaySound and compared back against these cases.
		/// </summary>
		private enum SurfaceAudioType
		{
			Landing,
			Jump
		}

		#endregion
	}
}
