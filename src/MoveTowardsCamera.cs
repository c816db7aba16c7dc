using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Pulls this object toward the camera over MOVE_TIME seconds, then hides it and runs the
/// callback or event it was given.
/// </summary>
public class MoveTowardsCamera : MonoBehaviour
{
    public AM.EventBridge _eventBridge;

    private const float MOVE_TIME = 0.2f;

    private System.Action m_callback;
    private string m_eventCallback;

    public void MoveToCamera()
    {
        DoMoveToCamera(null, string.Empty);
    }

    public void MoveToCamera(System.Action callback)
    {
        DoMoveToCamera(callback, string.Empty);
    }

    public void MoveToCamera(string eventCallback)
    {
        DoMoveToCamera(null, eventCallback);
    }

    private void DoMoveToCamera(System.Action callback, string eventCallback)
    {
        m_callback = callback;
        m_eventCallback = eventCallback;

        StartCoroutine(OnMove());
    }

    /// <summary>
    /// The final DoMove uses t of 0, so the object is put back at its start position just before
    /// being deactivated.
    /// </summary>
    private IEnumerator OnMove()
    {
        Vector3 startPos = transform.position;

        float t = 0f;
        while (t < 1f)
        {
            DoMove(startPos, t);

            yield return null;
            t += Time.deltaTime / MOVE_TIME;
        }

        DoMove(startPos, 0f);
        gameObject.SetActive(false);
        Callbacks();
    }

    private void DoMove(Vector3 startPos, float t)
    {
        // Subtracting Vector3.down raises the end point 0.2 units above the camera.
        transform.position = Vector3.Lerp(startPos, PlayerProxy.camera.transform.position - Vector3.down * 0.2f, Mathf.SmoothStep(0f, 1f, t));
    }

    private void Callbacks()
    {
        if (m_callback != null)
        {
            m_callback();
        }

        // An empty event name means no event; only the string overloads pass one.
        if (m_eventCallback != string.Empty)
        {
            _eventBridge.CallBoltEvent(m_eventCallback);
        }
    }
}
