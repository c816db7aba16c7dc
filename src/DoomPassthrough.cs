/*
 * Each frame, in edit mode too, copies _sunColor and _sunSize into the current skybox material
 * while _isActive is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DoomPassthrough : MonoBehaviour
{
	public bool _isActive;
	public float _sunSize;
	public Color _sunColor;
	public Material _sunMaterial;

	public void Update()
	{
		if (!_isActive)
			return;
		
		RenderSettings.skybox.SetColor("_Night", _sunColor);
		RenderSettings.skybox.SetFloat("_SunSize", _sunSize);
	}
}
