/*
 * Switches a lamp between lit and unlit. It activates or deactivates the GameObject of each listed
 * Light, optionally plays the matching FMOD emitter, and swaps one material slot on the listed
 * renderers. On and Off differ only in the emitter, active flag and material they use.
 */
using UnityEngine;
using FMODUnity;

namespace AM.Bespoke
{
	public class DynamicLight : MonoBehaviour 
	{
		public Renderer[] _lightRenderers; // All elements using light material
		public int _materialIndex; // Index in materials array

		public Light[] _lights;

		[Space]
		public Material _onMaterial;
		public Material _offMaterial;

		[Space]
		public StudioEventEmitter _onAudio;
		public StudioEventEmitter _offAudio;


		public void SetActive(bool isActive, bool hasAudio = false)
		{
			if (isActive)
			{
				On(hasAudio);
			}
			else
			{
				Off(hasAudio);
			}
		}


		private void On(bool hasAudio)
		{
			if (hasAudio && _onAudio != null)
			{
				_onAudio.Play();
			}

			for (int l = 0; l < _lights.Length; l++)
			{
				_lights[l].gameObject.SetActive(true);
			}

			// Every renderer receives the first renderer's material list with slot _materialIndex
			// replaced, so the renderers must share that layout; an empty _lightRenderers or an
			// out-of-range index throws.
			Material[] startMaterials = _lightRenderers[0].sharedMaterials;
			startMaterials[_materialIndex] = _onMaterial;

			for (int l = 0; l < _lightRenderers.Length; l++)
			{
				_lightRenderers[l].sharedMaterials = startMaterials;
			}
		}


		private void Off(bool hasAudio)
		{
			if (hasAudio && _offAudio != null)
			{
				_offAudio.Play();
			}

			for (int l = 0; l < _lights.Length; l++)
			{
				_lights[l].gameObject.SetActive(false);
			}

			Material[] startMaterials = _lightRenderers[0].sharedMaterials;
			startMaterials[_materialIndex] = _offMaterial;

			for (int l = 0; l < _lightRenderers.Length; l++)
			{
				_lightRenderers[l].sharedMaterials = startMaterials;
			}
		}
	}
}
