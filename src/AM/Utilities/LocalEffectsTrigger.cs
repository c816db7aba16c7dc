/*
 * Blends fog, ambient light, the camera proxy's _aura frustum settings and a post-process volume
 * between the DefaultEffectsContainer baseline and this zone's own values as colliders enter and
 * leave its trigger. Only one zone is active at a time through the static activeTrigger: showing a
 * new zone cancels the old one and fades the old volume out while the new volume fades in. A show
 * blends from whatever the scene currently holds and a hide blends back to the defaults; requests
 * that arrive mid-fade are queued in m_wantState. In the frame after ResetEffects, trigger events
 * jump straight to the end state.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace AM.Utilities
{
	public class LocalEffectsTrigger: MonoBehaviour 
	{
		public static List<LocalEffectsTrigger> all { get; set; }
		/// <summary>
		/// The zone whose settings currently drive the scene; WantToHide ignores requests from any
		/// other zone, so an exit from a stale zone cannot pull the settings back to the defaults.
		/// </summary>
		private static LocalEffectsTrigger activeTrigger { get; set; }

		// FX
		public PostProcessVolume _postProcessVolume;

		public Color _fogColor;
		public float _fogStart;
		public float _fogEnd;

		[Space]
		[ColorUsage(false, true)]
		public Color _ambientColor;

		[Space]
		public float _auraDensity;
		public float _auraAnisotropy;
		public Color _auraColor;
		public float _auraAmbientStrength;

		[Space]
		public float _showTime = 2f;
		public float _hideTime = 2f;

		// Additional Settings
		[Space]
		public bool _enterIsHide;

		private enum ShowState
		{
			Shown,
			Showing,
			Hidden,
			Hiding
		}

		private ShowState m_showState;
		private ShowState m_wantState;
		private bool m_waiting;

		private int m_showFrame; // Don't hide target in the same frame as activated
		private int m_enterCount; // Only change states when count >= 1
		private bool m_onReset; // Set to true for a frame during reset

		private WaitForEndOfFrame m_yield = new WaitForEndOfFrame();


		private void Start()
		{
			if (all == null) {
				all = new List<LocalEffectsTrigger>();
			}
			all.Add(this);
		}


		private void OnDestroy()
		{
			// Added in Start, which a zone destroyed before its first frame never ran.
			if (all != null)
				all.Remove(this);
		}


		/// <summary>
		/// Snaps to the resting state with no fade. If entering hides, the zone's own values apply
		/// at full blend; otherwise the defaults apply and the volume is disabled. The enter count
		/// restarts at zero.
		/// </summary>
		public void ResetEffects()
		{
			StopAllCoroutines();
			m_waiting = false;
			m_enterCount = 0;

			m_showState = _enterIsHide ? ShowState.Hidden : ShowState.Shown;

			if (_enterIsHide)
			{
				m_showState = ShowState.Shown;
				ForceShow();
			}
			else
			{
				m_showState = ShowState.Hidden;
				ForceHide();
			}

			// m_onReset stays true for one frame through DelayedResetUnlock; enter or exit events
			// in that frame apply through the Force methods instead of fading.
			m_onReset = true;
			StartCoroutine(DelayedResetUnlock());
		}


		// If we're on reset, we should set the post fx to instant for the frame
		// after that, further logical decisions are made based on triggers in the volume
		private IEnumerator DelayedResetUnlock()
		{
			yield return null;
			m_onReset = false;
		}


		private void OnTriggerEnter(Collider other)
		{
			// Counts overlapping colliders. With two inside, the first exit leaves 1 and changes
			// nothing; only the exit that brings the count to 0 acts, and only the enter that
			// brings it to 1.
			m_enterCount++;
			if (m_enterCount != 1)
				return;

			if (m_onReset)
			{
				// Set default
				if (_enterIsHide)
				{
					ForceHide();
				}
				else
				{
					ForceShow();
				}
			}
			else
			{
				if (_enterIsHide)
				{
					WantToHide();
				}
				else
				{
					WantToShow();
				}
			}
		}


		private void OnTriggerExit(Collider other)
		{
			m_enterCount--;
			if (m_enterCount != 0)
				return;


			if (m_onReset)
			{
				// Set default
				if (_enterIsHide)
				{
					ForceShow();
				}
				else
				{
					ForceHide();
				}
			}
			else
			{
				if (_enterIsHide)
				{
					WantToShow();
				}
				else
				{
					WantToHide();
				}
			}
		}


		/// <summary>
		/// Marks this zone Hidden and stops its fades without touching its settings or volume
		/// weight; the zone that takes over fades that volume out through its oldVolume argument.
		/// </summary>
		private void CancelActive()
		{
			m_showState = ShowState.Hidden;
			StopAllCoroutines();
			m_waiting = false;
		}


		private void WantToShow()
		{
			// Recording the frame lets WantToHide ignore a hide in the same frame, such as an exit
			// event handled right after this enter.
			m_showFrame = Time.frameCount;

			PostProcessVolume oldVolume = null;
			// The previous zone is cancelled before this one claims activeTrigger. Its volume is
			// passed to the fade, so the two volume weights sum to 1 throughout the blend.
			if (activeTrigger != null && activeTrigger != this)
			{
				oldVolume = activeTrigger._postProcessVolume;
				activeTrigger.CancelActive();
			}
			activeTrigger = this;

			if (m_showState == ShowState.Hidden)
			{
				StartCoroutine(ShowEffects(oldVolume));
			}
			else if (m_showState != ShowState.Shown)
			{
				m_wantState = ShowState.Shown;

				if (!m_waiting)
				{
					StartCoroutine(WaitingForStateChange(oldVolume));
				}
			}
		}


		private void WantToHide()
		{
			if (m_showFrame == Time.frameCount)
				return;

			if (activeTrigger != null && activeTrigger != this)
				return;

			if (m_showState == ShowState.Shown)
			{
				StartCoroutine(HideEffects());
			}
			else if (m_showState != ShowState.Hidden)
			{
				m_wantState = ShowState.Hidden;

				if (!m_waiting)
				{
					StartCoroutine(WaitingForStateChange(null));
				}
			}
		}


		/// <summary>
		/// AnimateEffects at t 1 writes this zone's own values directly, so the default start
		/// values only matter at t 0, which ForceHide uses to restore the defaults and disable the
		/// volume.
		/// </summary>
		private void ForceShow()
		{
			m_showState = ShowState.Shown;

			Color fogColor = DefaultEffectsContainer.fogColor;
			float fogStart = DefaultEffectsContainer.fogStart;
			float fogEnd = DefaultEffectsContainer.fogEnd;

			Color ambientColor = DefaultEffectsContainer.ambientColor;

			float auraDensity = DefaultEffectsContainer.auraDensity;
			float auraAnisotropy = DefaultEffectsContainer.auraAnisotropy;
			Color auraColor = DefaultEffectsContainer.auraColor;
			float auraStrength = DefaultEffectsContainer.auraAmbientStrength;		
			AnimateEffects(fogColor, fogStart, fogEnd, ambientColor, auraDensity, auraAnisotropy, auraColor, auraStrength, null, 1f);
		}


		private void ForceHide()
		{
			m_showState = ShowState.Hidden;

			Color fogColor = DefaultEffectsContainer.fogColor;
			float fogStart = DefaultEffectsContainer.fogStart;
			float fogEnd = DefaultEffectsContainer.fogEnd;

			Color ambientColor = DefaultEffectsContainer.ambientColor;

			float auraDensity = DefaultEffectsContainer.auraDensity;
			float auraAnisotropy = DefaultEffectsContainer.auraAnisotropy;
			Color auraColor = DefaultEffectsContainer.auraColor;
			float auraStrength = DefaultEffectsContainer.auraAmbientStrength;		
			AnimateEffects(fogColor, fogStart, fogEnd, ambientColor, auraDensity, auraAnisotropy, auraColor, auraStrength, null, 0f);
		}


		// Lerp fog and ambient light over time and hide the old volume
		private IEnumerator ShowEffects(PostProcessVolume oldPostFX)
		{
			if (activeTrigger != null && activeTrigger != this)
			{
				activeTrigger.CancelActive();
			}

			m_showState = ShowState.Showing;

			// Start values are read from the live settings, so a show that interrupts another
			// zone's partial blend continues from where it stands without a jump.
			Color fogColor = RenderSettings.fogColor;
			float fogStart = RenderSettings.fogStartDistance;
			float fogEnd = RenderSettings.fogEndDistance;

			Color ambientColor = RenderSettings.ambientLight;

			float auraDensity = PlayerProxy.cameraProxy._aura.frustum.settings.density;
			float auraAnisotropy = PlayerProxy.cameraProxy._aura.frustum.settings.anisotropy;
			Color auraColor = PlayerProxy.cameraProxy._aura.frustum.settings.color;
			float auraStrength = PlayerProxy.cameraProxy._aura.frustum.settings.colorStrength;

			AnimateEffects(fogColor, fogStart, fogEnd, ambientColor, auraDensity, auraAnisotropy, auraColor, auraStrength, oldPostFX, 0f);
			float t = 0f;
			while (t < 1f)
			{
				AnimateEffects(fogColor, fogStart, fogEnd, ambientColor, auraDensity, auraAnisotropy, auraColor, auraStrength, oldPostFX, t);
				yield return null;
				t += Time.deltaTime / _showTime;
			}
			AnimateEffects(fogColor, fogStart, fogEnd, ambientColor, auraDensity, auraAnisotropy, auraColor, auraStrength, oldPostFX, 1f);

			m_showState = ShowState.Shown;
		}


		// Lerp effect's fog and ambient light strength to zero and hide the new post fx volume
		private IEnumerator HideEffects()
		{
			m_showState = ShowState.Hiding;
			// Claiming activeTrigger for the length of the hide makes hide requests from other
			// zones return early; the claim is released at the end only if no other zone has taken
			// over.
			activeTrigger = this;

			Color fogColor = DefaultEffectsContainer.fogColor;
			float fogStart = DefaultEffectsContainer.fogStart;
			float fogEnd = DefaultEffectsContainer.fogEnd;

			Color ambientColor = DefaultEffectsContainer.ambientColor;

			float auraDensity = DefaultEffectsContainer.auraDensity;
			float auraAnisotropy = DefaultEffectsContainer.auraAnisotropy;
			Color auraColor = DefaultEffectsContainer.auraColor;
			float auraStrength = DefaultEffectsContainer.auraAmbientStrength;

			// The hide runs t from 1 down to 0 on the default-to-zone lerp, so it always ends
			// exactly at the defaults, whatever the scene held before.
			AnimateEffects(fogColor, fogStart, fogEnd, ambientColor, auraDensity, auraAnisotropy, auraColor, auraStrength, null, 1f);
			float t = 1f;
			while (t > 0f)
			{
				AnimateEffects(fogColor, fogStart, fogEnd, ambientColor, auraDensity, auraAnisotropy, auraColor, auraStrength, null, t);
				yield return null;
				t -= Time.deltaTime / _hideTime;
			}
			AnimateEffects(fogColor, fogStart, fogEnd, ambientColor, auraDensity, auraAnisotropy, auraColor, auraStrength, null, 0f);

			m_showState = ShowState.Hidden;

			if (activeTrigger == this)
			{
				activeTrigger = null;
			}
		}


		// Waits for the showing/hiding animation to finish
		// Then shows/hides the effect, completing the transition.
		private IEnumerator WaitingForStateChange(PostProcessVolume oldPostFX)
		{
			// Keeps the old volume passed when the request was queued, so a queued show still
			// fades that volume out.
			m_waiting = true;

			while (m_showState == ShowState.Showing || m_showState == ShowState.Hiding)
			{
				yield return null;
			}

			if (m_wantState == ShowState.Hidden && m_showState != ShowState.Hidden)
			{
				StartCoroutine(HideEffects());
			}

			else if (m_wantState == ShowState.Shown && m_showState != ShowState.Shown)
			{
				StartCoroutine(ShowEffects(oldPostFX));
			}

			m_waiting = false;
		}


		// Lerp fog
		private void AnimateEffects(Color fogColor, float fogStartDistance, float fogEndDistance, Color ambientLight, float auraDensity, float auraAnisotropy, Color auraColor, float auraStrength, PostProcessVolume oldVolume, float t)
		{
			// At t 0.5 SmoothStep gives 0.5, so a default fog end of 100 and a zone fog end of 40
			// become 70, and the old and new volumes each get weight 0.5.
			t = Mathf.SmoothStep(0f, 1f, t);
			RenderSettings.fogColor = Color.Lerp(fogColor, _fogColor, t);
			RenderSettings.fogStartDistance = Mathf.Lerp(fogStartDistance, _fogStart, t);
			RenderSettings.fogEndDistance = Mathf.Lerp(fogEndDistance, _fogEnd, t);
			RenderSettings.ambientLight = Color.Lerp(ambientLight, _ambientColor, t);

			PlayerProxy.cameraProxy._aura.frustum.settings.density = Mathf.Lerp(auraDensity, _auraDensity, t);
			PlayerProxy.cameraProxy._aura.frustum.settings.anisotropy = Mathf.Lerp(auraAnisotropy, _auraAnisotropy, t);
			PlayerProxy.cameraProxy._aura.frustum.settings.color = Color.Lerp(auraColor, _auraColor, t);
			PlayerProxy.cameraProxy._aura.frustum.settings.colorStrength = Mathf.Lerp(auraStrength, _auraAmbientStrength, t);

			// Fade out old PP volume
			if (oldVolume != null)
			{
				oldVolume.weight = 1f - t;
			}

			// Fade in new PP volume
			_postProcessVolume.weight = t;

			// Enable volume while makes sense
			bool isEnabled = t != 0f;
			// The volume is disabled only at exactly t 0, which ForceHide and the last step of
			// HideEffects both reach; the check avoids writing the same enabled value on every
			// frame.
			if (_postProcessVolume.enabled != isEnabled)
			{
				_postProcessVolume.enabled = isEnabled;
			}
		}
	}
}
