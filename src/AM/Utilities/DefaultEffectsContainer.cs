/*
 * Holds the scene's baseline fog, ambient and _aura settings and can reapply them.
 * LocalEffectsTrigger reads the static properties as the neutral state it blends from and back to.
 * They read the instance stored in Start, so they throw NullReferenceException until some
 * instance's Start has run.
 */
using UnityEngine;

namespace AM.Utilities
{
	public class DefaultEffectsContainer : MonoBehaviour
	{
		public static DefaultEffectsContainer instance;
		
		public Color _fogColor;
		public float _fogStart;
		public float _fogEnd;

		[Space]
		public Color _ambientColor;

		[Space]
		public float _auraDensity;
		public float _auraAnisotropy;
		public Color _auraColor;
		public float _auraAmbientStrength;


		public static Color fogColor { get { return instance._fogColor; }}
		public static float fogStart { get { return instance._fogStart; }}
		public static float fogEnd { get { return instance._fogEnd; }}

		public static Color ambientColor { get { return instance._ambientColor; }}
		public static float auraDensity { get { return instance._auraDensity; }}
		public static float auraAnisotropy { get { return instance._auraAnisotropy; }}
		public static Color auraColor { get { return instance._auraColor; }}
		public static float auraAmbientStrength { get { return instance._auraAmbientStrength; }}


		// Careful Awake isn't called as the player spawns
		private void Start()
		{
			instance = this;
		}


		/// <summary>
		/// Writes the stored values straight to RenderSettings and the camera proxy's _aura frustum
		/// settings with no blending; fog is forced to Linear so the start and end distances take
		/// effect.
		/// </summary>
		public void ResetEffects()
		{
			RenderSettings.fogMode = FogMode.Linear;
			RenderSettings.fogColor = _fogColor;
			RenderSettings.fogStartDistance = _fogStart;
			RenderSettings.fogEndDistance = _fogEnd;

			RenderSettings.ambientMode = UnityEngine.Rendering.AmbientMode.Trilight;
			RenderSettings.ambientLight = _ambientColor;

			PlayerProxy.cameraProxy._aura.frustum.settings.density = _auraDensity;
			PlayerProxy.cameraProxy._aura.frustum.settings.anisotropy = _auraAnisotropy;
			PlayerProxy.cameraProxy._aura.frustum.settings.color = _auraColor;
			PlayerProxy.cameraProxy._aura.frustum.settings.colorStrength = _auraAmbientStrength;
		}
	}
}
