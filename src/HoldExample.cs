/*
 * Rotates this object about world up toward 179.9 degrees while DoRotation is called each frame,
 * and eases it back to 0 over 0.5 s on DoResetRotation. m_RotationTimeline holds progress from 0
 * to 1, and the reset coroutine runs it down alongside the rotation. A DoRotation call during a
 * reset stops it and continues from where it stopped.
 */
using System.Collections;
using UnityEngine;

public class HoldExample : MonoBehaviour
{
    private Quaternion m_DefaultRotation;
    private Quaternion m_TargetRotation;
    bool m_OnReset;
    private float m_RotationTimeline;
    private Coroutine m_ResetCoroutine;

    private void Awake()
    {
        m_DefaultRotation = Quaternion.AngleAxis(0, Vector3.up);
        // At exactly 180 degrees both turning directions are equally short, so the interpolation
        // direction is not fixed; 179.9 settles it.
        m_TargetRotation = Quaternion.AngleAxis(179.9f, Vector3.up);
    }

    public void DoRotation()
    {
        if (m_OnReset)
        {
            CancelReset();
        }

        const float time = 1.25f;
        // Grows only by frame time, so a full turn takes 1.25 s of calls on consecutive frames;
        // the clamp holds it at 1 after that.
        m_RotationTimeline = Mathf.Clamp01(m_RotationTimeline += Time.deltaTime / time);
        transform.rotation = Quaternion.Lerp(m_DefaultRotation, m_TargetRotation, m_RotationTimeline);
    }

    public void DoResetRotation()
    {
        m_ResetCoroutine = StartCoroutine(ResetRotation());
    }

    private IEnumerator ResetRotation()
    {
        m_OnReset = true;

        const float time = 0.5f;

        Quaternion startRot = transform.rotation;
        // The timeline falls in step with the rotation, so a DoRotation that interrupts the reset
        // resumes from the matching angle.
        float startTimeline = m_RotationTimeline;
        
        float t = 0f;
        while (t < 1f)
        {
            transform.rotation = Quaternion.Slerp(startRot, m_DefaultRotation, t);
            m_RotationTimeline = Mathf.Lerp(startTimeline, 0f, t);
            
            yield return null;
            t += Time.deltaTime / time;
        }
        transform.rotation = m_DefaultRotation;
        m_RotationTimeline = 0f;

        m_OnReset = false;
    }

    private void CancelReset()
    {
        // Clears the flag even when no coroutine handle is held.
        m_OnReset = false;
        if (m_ResetCoroutine != null)
        {
            StopCoroutine(m_ResetCoroutine);
            m_ResetCoroutine = null;
        }
    }
}
#pragma warning restore 0649
