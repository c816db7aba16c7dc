using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// Passes its enabled state through to a post-processing volume, so a day script can switch a
/// shot's effect on and off: enabling this enables _volume and disabling it disables _volume.
/// </summary>
public class PostProcessingPassthrough : MonoBehaviour
{
	public PostProcessVolume _volume;

	void OnEnable()
	{
		if (_volume != null)
			_volume.enabled = true;
	}

	void OnDisable()
	{
		if (_volume != null)
			_volume.enabled = false;
	}
}
