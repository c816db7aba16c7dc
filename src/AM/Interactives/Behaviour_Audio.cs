/*
 * Plays one FMOD emitter on activation and another on deactivation; either emitter may be left
 * empty. With _forceSoloPlay, both emitters are stopped first, so a new sound cuts off whichever
 * one is still playing.
 */
using FMODUnity;
using UnityEngine;

namespace AM.Interactives
{
    [AddComponentMenu("AM/Interactives/Behaviour Audio")]
    public class Behaviour_Audio : BehaviourBase
    {
        public StudioEventEmitter _activationEmitter;
        public StudioEventEmitter _deactivationEmitter;

        [Space]
        public bool _forceSoloPlay;

        protected override void Init()
        {
            base.Init();

        }

        protected override void OnActivation()
        {
            // Because Stop comes before Play, solo mode also restarts the activation sound if it
            // is still running when activation repeats.
            if (_forceSoloPlay && _activationEmitter != null)
                _activationEmitter.Stop();

            if (_forceSoloPlay && _deactivationEmitter != null)
                _deactivationEmitter.Stop();

            if (_activationEmitter != null)
                _activationEmitter.Play();
        }

        protected override void OnDeactivation()
        {
            if (_forceSoloPlay && _activationEmitter != null)
                _activationEmitter.Stop();

            if (_forceSoloPlay && _deactivationEmitter != null)
                _deactivationEmitter.Stop();

            if (_deactivationEmitter != null)
                _deactivationEmitter.Play();
        }
    }
}
