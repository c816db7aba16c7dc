/*
 * Turns two inspector booleans into one-shot sounds. Update watches _open and _close and plays the
 * matching emitter once when a flag goes from false to true. m_onOpen and m_onClose remember the
 * last seen state, so a flag must be cleared and set again to replay its sound.
 */
using FMODUnity;
using UnityEngine;

public class DoorPassthrough : MonoBehaviour
{
    public bool _open;
    public bool _close;

    [Space]
    public StudioEventEmitter _openEmitter;
    public StudioEventEmitter _closeEmitter;

    bool m_onOpen;
    bool m_onClose;

    void Update()
    {
        if (!m_onOpen && _open)
        {
            OnOpen();
        }
        else if (m_onOpen && !_open)
        {
            EndOpen();
        }

        if (!m_onClose && _close)
        {
            OnClose();
        }
        else if (m_onClose && !_close)
        {
            EndClose();
        }
    }

    void OnOpen()
    {
        m_onOpen = true;

        if (_openEmitter != null)
        {
            _openEmitter.Play();
        }
    }

    void EndOpen()
    {
        m_onOpen = false;
    }

    void OnClose()
    {
        m_onClose = true;

        if (_closeEmitter != null)
        {
            _closeEmitter.Play();
        }
    }

    void EndClose()
    {
        m_onClose = false;
    }
}
