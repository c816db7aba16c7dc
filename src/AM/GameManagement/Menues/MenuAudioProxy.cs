/*
 * Holds the FMOD Studio event emitters for the menu's open, close, music, click, mouseover and
 * submenu sounds, so other code can reach them through one component.
 */
using UnityEngine;
using FMODUnity;

namespace AM.GameManagement.Menues
{
    public class MenuAudioProxy : MonoBehaviour
    {
        public StudioEventEmitter _mainOpen;
        public StudioEventEmitter _mainClose;
        public StudioEventEmitter _mainMusic;
        public StudioEventEmitter _mainClick;
        public StudioEventEmitter _menuMouseover;
        public StudioEventEmitter _submenuOpen;
        public StudioEventEmitter _submenuClose;
        public StudioEventEmitter _submenuClick;
    }
}
