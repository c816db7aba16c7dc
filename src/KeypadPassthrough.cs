/*
 * Mirrors three public bools onto keypad lights and an error sound. Each frame Update compares
 * _activate, _error and _errorAudio against what was last applied and runs the matching On or End
 * method when one differs. The m_on flags record the applied state, so each transition runs once
 * per change.
 */
using UnityEngine;
using FMODUnity;

public class KeypadPassthrough : MonoBehaviour
{
	public bool _activate;
	public bool _error;
	public bool _errorAudio;

	[Space]
	public StudioEventEmitter _errorEmitter;

	[Space]
	public Renderer _activateLight;
	public Renderer _errorLight;

	[Space]
	public Material _baseMaterial;
	public Material _activateMaterial;
	public Material _errorMaterial;

	private bool m_onActivate;
	private bool m_onError;
	private bool m_onErrorAudio;

	private void Update()
	{
		// Activate and error share one else-if chain, so only one of those four transitions is
		// handled per frame. If both turn on together, activate is applied this frame and error on
		// the next.
		if(!m_onActivate && _activate == true)
		{
			OnActivate();
		}
		else if(m_onActivate == true && _activate == false)
		{
			EndActivate();
		}
		else if(!m_onError && _error == true)
		{
			OnError();
		}
		else if(m_onError == true && _error == false)
		{
			EndError();
		}

		if(!m_onErrorAudio && _errorAudio == true)
		{
			OnErrorAudio();
		}
		else if(m_onErrorAudio == true && _errorAudio == false)
		{
			EndErrorAudio();
		}
	}

	private void OnActivate()
	{
		m_onActivate = true;

		// Assigning sharedMaterial swaps the material asset on the renderer without creating a
		// per-renderer instance.
		_activateLight.sharedMaterial = _activateMaterial;
	}

	private void EndActivate()
	{
		m_onActivate = false;

		_activateLight.sharedMaterial = _baseMaterial;
	}

	private void OnError()
	{
		m_onError = true;

		if(_errorEmitter != null)
		{
			// The error sound plays only when _error turns on, not while it stays true.
			_errorEmitter.Play();
		}

		_errorLight.sharedMaterial = _errorMaterial;
	}

	private void EndError()
	{
		m_onError = false;

		_errorLight.sharedMaterial = _baseMaterial;
	}

	private void OnErrorAudio()
	{
		m_onErrorAudio = true;
	}

	private void EndErrorAudio()
	{
		m_onErrorAudio = false;
	}
}
