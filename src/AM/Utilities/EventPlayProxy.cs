/*
 * Forwards trigger enter and exit events from any collider to an EventPlayManager. A play request
 * waits for the end of the frame, but a stop is sent at once, so an exit in the same frame reaches
 * the manager first.
 */
using UnityEngine;
using FMODUnity;
using System.Collections;
using System.Collections.Generic;


namespace AM.Utilities
{
    public class EventPlayProxy : MonoBehaviour
    {
        public EventPlayManager _eventPlayManager;


        void OnTriggerEnter(Collider other)
        {
            StartCoroutine(DelayPlayRequest());
        }


        IEnumerator DelayPlayRequest()
        {
            yield return new WaitForEndOfFrame();
            _eventPlayManager.RequestPlay();
        }


        void OnTriggerExit(Collider other)
        {
            _eventPlayManager.RequestStop();
        }
    }
}
