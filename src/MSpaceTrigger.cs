/*
 * Darkens a blackout post effect as the player nears this sphere's centre. Past a threshold it
 * fades to full black, teleports the player to _target, holds them frozen briefly and fades back
 * in. The static inTransition flag halts distance checks on every instance during that sequence,
 * and the component disables itself afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MSpaceTrigger : MonoBehaviour
{
	public Transform _target;
	public SphereCollider _collider;
	public float distance;
	public static bool inTransition { get; set; }

	bool m_isActive;
	const float ANIM_OUT_TIME = 1.0f;
	const float ANIM_IN_TIME = 1.0f;

	void Update()
	{
		if (inTransition) return;
		MeasureDistance();
	}

	public void DoEnable() {
		PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = true;
	}

	public void DoDisable() {
		if (inTransition) return;
		PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = false;
		enabled = false;
	}

	void MeasureDistance()
	{
		// distance is the player's offset as a fraction of the scaled radius: radius 5 at scale 2
		// with the player 8 away gives 0.8, a ramp of 0.5 and a weight of 0.3.
		distance = Mathf.Clamp01(Mathf.InverseLerp(0.0f, _collider.radius * transform.localScale.x, Vector3.Distance(transform.position, PlayerProxy.motor.transform.position)));
		float fx_ramp = Mathf.InverseLerp(0.6f, 1.0f, distance);
		float fx_val = Mathf.SmoothStep(0.6f, 0.0f, fx_ramp);
		// Below 0.6 the ramp clamps to 0, so the transition starts at weight 0.6, matching the
		// edge of the gradual zone.
		if (distance >= 0.6f) {
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = fx_val;
		} else {
			DoTransition(fx_val);
		}
	}

	void DoTransition(float fxWeight)
	{
		inTransition = true;
		StartCoroutine(AnimateTransitionOut(fxWeight));
	}

	IEnumerator AnimateTransitionOut(float fxWeight)
	{
		for (float t = 0.0f; t < ANIM_OUT_TIME; t += Time.deltaTime / ANIM_OUT_TIME) {
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = Mathf.Lerp(fxWeight, 1.0f, t);
			yield return null;
		}
		PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = 1.0f;

		PlayerProxy.motor.transform.position = this._target.position;
		PlayerProxy.motor.transform.rotation = this._target.rotation;
		EVVENEX.Internal.MouseLook.ForceRotation();
		PlayerProxy.motor.freeze = true;
		// Holds the motor frozen for a quarter second after the teleport.
		for (float t = 0.0f; t < 0.25f; t += Time.deltaTime)
			yield return null;
		PlayerProxy.motor.freeze = false;
		StartCoroutine(AnimateTransitionIn());
	}

	IEnumerator AnimateTransitionIn()
	{
		for (float t = 0.0f; t < ANIM_IN_TIME; t += Time.deltaTime / ANIM_IN_TIME) {
			PlayerProxy.cameraProxy._mspaceBlackoutPostFx.weight = Mathf.SmoothStep(1.0f, 0.0f, t);
			yield return null;
		}
		PlayerProxy.cameraProxy._mspaceBlackoutPostFx.enabled = false;

		inTransition = false;
		this.enabled = false;
	}
}
