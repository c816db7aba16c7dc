/*
 * Only holds four FMOD event emitter references for the conversation panel sounds, with no logic
 * of its own.
 */
using UnityEngine;
using FMODUnity;

namespace AM.UI {
    public class ConversationAudioProxy : MonoBehaviour {
        
        public StudioEventEmitter _panelOpen;
        public StudioEventEmitter _panelClose;
        public StudioEventEmitter _showNPCText;
        public StudioEventEmitter _selectResponse;
    }
}
