/*
 * Copies the player camera's world rotation onto this object every frame.
 */
using UnityEngine;

public class SunflareCamera: MonoBehaviour 
{

	private void Update()
	{
		transform.rotation = PlayerProxy.camera.transform.rotation;
	}
}
