using UnityEngine;

namespace AM.Utilities
{
	// Simple screenshake effect for a camera.
	// To make use of it, just attach it to your camera.
	[ExecuteInEditMode]
	public class Screenshake: MonoBehaviour 
	{
		public float _shakeDelay 	= 0.05f; 	// The duration between position changes.
		public float _shakeRadius 	= 0.07f; 	// The maximum distance from the original position.
		public float _tiltRange 	= 4f; 		// The maximum tilt angle.

		public bool _isActive;

		public Transform _targetCamera;

		private Vector3 m_cameraPos; 	// The original position of the camera
		private float m_nextShakeTime; 	// The time to next position change


		void OnEnable () 
		{
			// Captured on enable so OnDisable can put the camera back; later moves to the camera's
			// base position are overwritten by shakes.
			m_cameraPos = _targetCamera.position;
			m_nextShakeTime = Time.time;
		}


		void OnDisable () 
		{
			_targetCamera.position = m_cameraPos;
		}


		public void Update () 
		{
			if (!_isActive)
			{
				return;
			}

			if (_targetCamera == null)
			{
				return;
			}

			if (Time.time >= m_nextShakeTime)
			{
				DoShake();
			}
		}


		void DoShake()
		{
			// Set the time of the next shake.
			m_nextShakeTime = Time.time + _shakeDelay;

			// Sample a point on a sphere of radius 1, scale to the specified shake radius, add to the original position.
			Vector3 randomPos = Random.onUnitSphere;
			// Offset is always exactly _shakeRadius from the base, since onUnitSphere has length
			// 1; e.g. 0.07 gives a 0.07 offset.
			_targetCamera.position = m_cameraPos + (randomPos * _shakeRadius);


			// Set a random angle ranging from -tiltRange to +tiltRange in the z-axis.
			Vector3 euler = _targetCamera.localEulerAngles;												// Retrive the existing euler angles.
			// Replaces the roll each shake, so with tiltRange 4 it lands between -4 and 4 degrees.
			euler.z = Random.Range (- _tiltRange, _tiltRange);											// Change the z value.
			_targetCamera.localEulerAngles = euler;														// Assign back to the transform
		}

	}
}
