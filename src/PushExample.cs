/*
 * Flips the renderer between the on and off materials on each ToggleMaterial call, starting off.
 */
using UnityEngine;

public class PushExample : MonoBehaviour
{
	public Material _OnMat;
	public Material _OffMat;


	private bool m_IsOn = false;
	private Renderer m_Renderer;


	void Awake()
	{
		m_Renderer = GetComponent<Renderer>();
	}


	public void ToggleMaterial()
	{
		m_IsOn = !m_IsOn;
		m_Renderer.material = (m_IsOn ? _OnMat : _OffMat);
	}
}
