/*
 * Static slots for the player motor, camera, camera proxy and audio listener, set in
 * J23Control.Awake.
 */
using UnityEngine;

public class PlayerProxy : MonoBehaviour
{
	public static EVVENEX.J23Control motor { get; set; }
	public static Camera camera { get; set; }
	public static CameraProxy cameraProxy { get; set; }
	public static FMODUnity.StudioListener studioListener { get; set; }
}
