using UnityEngine;

/// <summary>
/// Pushes the rigidbody back and forth along world Z each physics step, reversing when its Z
/// position passes zHigh or zLow.
/// </summary>
public class PlatformMove : MonoBehaviour
{

	public float zHigh;
	public float zLow;
	public float speed;
	private bool goingForwards = true;

	Rigidbody m_Rigidbody;

	void Start() {
		//Fetch the Rigidbody from the GameObject with this script attached
		m_Rigidbody = gameObject.GetComponent<Rigidbody>();

	}

	void FixedUpdate() {
		m_Rigidbody.AddForce(Vector3.back * speed * Time.deltaTime * (goingForwards ? -1 : 1), ForceMode.Impulse);
		if(goingForwards) {
			if( transform.position.z >= zHigh ) {
				goingForwards = false;
			}
		}
		else {
			if(transform.position.z <= zLow ) {
				goingForwards = true;
			}
		}
	}
}
