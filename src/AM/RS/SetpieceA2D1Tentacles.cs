/*
 * Drives the tentacle setpiece from a one-time Begin call and from public flags watched each
 * frame. Begin stores the callback and reposition target, plays a sting, shows the flare sun and
 * flare camera, clears the camera to a solid color, swaps in _flareSkyMaterial and enables camera
 * animation. Update acts on each flag's rising edge: _reposition moves the player once and
 * _endShudder undoes Begin's changes. Clearing a public flag resets its private twin, so the same
 * action can fire again. Begin must run before _endShudder is raised, since DoEndShudder calls
 * m_callback and restores m_originalSky.
 */
using System;
using UnityEngine;

namespace AM.RS {
    public class SetpieceA2D1Tentacles : MonoBehaviour {
        
        public float _timeShudder;
        public bool _reposition;
        public bool _endShudder;
        public bool _flareSky;
        [Space]
        public Material _flareSkyMaterial;
        public string _audioSting;
        [Space]
        public GameObject _flareSun;

        // PRIVATES ======================================

        System.Action m_callback;
        Transform m_repositionLocation;
        Material m_originalSky;
        /// <summary>
        /// Private copies of the public flags that record whether their action already ran, so each
        /// runs once per raise.
        /// </summary>
        bool m_reposition;
        bool m_endShudder;
        bool m_flareSky;

        public void Begin (Transform repositionLocation, System.Action callback) {
            PlayerProxy.cameraProxy.Whiteout();
            m_callback = callback;
            m_repositionLocation = repositionLocation;
            AM.Audio.Stings.Play(AM.Audio.Sting.A2D1Tentacles);
            _flareSun.SetActive(true);
            PlayerProxy.cameraProxy._flareCamera.gameObject.SetActive(true);
            PlayerProxy.camera.clearFlags = CameraClearFlags.SolidColor;
            // The skybox in use is saved before the swap so DoEndShudder can put it back.
            m_originalSky = RenderSettings.skybox;
            RenderSettings.skybox = _flareSkyMaterial;
            PlayerProxy.cameraProxy.EnableAnimation();
        }

        // MONO ========================================

        void Update () {
            // Fires only when _reposition is true and has not been handled; it fires again only
            // after _reposition has gone false.
            if (_reposition && !m_reposition) {
                DoReposition();
            }
            else if (!_reposition && m_reposition) {
                m_reposition = false;
            }

            // Unlike the other flags, m_flareSky is not cleared when _flareSky goes false; only
            // DoEndShudder resets it.
            if (_flareSky && !m_flareSky) {
                DoFlareSky();
            }

            if (_endShudder && !m_endShudder) {
                DoEndShudder();
            }
            else if (!_endShudder && m_endShudder) {
                m_endShudder = false;
            }
        }

        // FUNCTIONALITY ===============================

        void DoAnimateTimeShudder () {
            PlayerProxy.cameraProxy.AnimateA2D1(_timeShudder);
        }

        void DoReposition () {
            m_reposition = true;
            PlayerProxy.motor.SetLocation(m_repositionLocation);
        }

        void DoFlareSky () {
            m_flareSky = true;
        }

        void DoEndShudder () {
            PlayerProxy.camera.clearFlags = CameraClearFlags.Skybox;
            _flareSun.SetActive(false);
            PlayerProxy.cameraProxy._flareCamera.gameObject.SetActive(false);
            PlayerProxy.cameraProxy.ResetEffects();
            m_endShudder = true;
            // The callback runs before the original skybox is restored and before this object is
            // deactivated.
            m_callback();
            RenderSettings.skybox = m_originalSky;
            m_flareSky = false;
            // Deactivating the object stops Update, so no flag is checked after the end.
            gameObject.SetActive(false);
        }
    }
}
