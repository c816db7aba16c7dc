using UnityEngine;

public class PlatformRotation : MonoBehaviour
{
    /// <summary>
    /// Degrees per second around the local Y axis, applied every frame and scaled by frame time.
    /// </summary>
    public float _rotationSpeed;

	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
		//Rotate the GameObject around the Y axis
		transform.Rotate(Vector3.up * _rotationSpeed * Time.deltaTime);
	}
}
