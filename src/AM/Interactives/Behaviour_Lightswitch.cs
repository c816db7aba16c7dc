/*
 * Fades a Light between off and the intensity it had at Init over about ANIM_TIME seconds. Each
 * normal toggle stops any running fade and starts a new one from m_animPos, so a quick re-toggle
 * reverses from the current brightness. Forced changes set the end state at once. The Light is
 * enabled before fading up and is disabled only after fading to zero.
 */
using System.Collections;
using UnityEngine;

namespace AM.Interactives
{
    [AddComponentMenu("AM/Interactives/Behaviour Lightswitch")]
    public class Behaviour_Lightswitch : BehaviourBase
    {
        public Light _light;

        private float m_animPos;
        private float m_lightIntensity;
        private const float ANIM_TIME = .125f;

        protected override void Init()
        {
            base.Init();

            // The Light's intensity at Init becomes the full-on level, so _light must be assigned
            // by then.
            m_lightIntensity = _light.intensity;
        }

        protected override void OnActivation()
        {
            base.OnActivation();

            StopAllCoroutines();
            StartCoroutine(DoActivation());
        }

        protected override void OnDeactivation()
        {
            base.OnDeactivation();

            StopAllCoroutines();
            StartCoroutine(DoDeactivation());
        }

        protected override void OnForceActivation()
        {
            base.OnForceActivation();

            Animate(1f);

            _light.enabled = true;
        }

        protected override void OnForceDeactivation()
        {
            base.OnForceDeactivation();

            Animate(0f);

            _light.enabled = false;
        }

        IEnumerator DoActivation()
        {
            _light.enabled = true;

            for (float t = m_animPos; t < 1f; t += Time.deltaTime / ANIM_TIME)
            {
                Animate(t);
                yield return null;
            }

            Animate(1f);
        }

        IEnumerator DoDeactivation()
        {
            for (float t = m_animPos; t > 0f; t -= Time.deltaTime / ANIM_TIME)
            {
                Animate(t);
                yield return null;
            }

            Animate(0f);

            _light.enabled = false;
        }

        void Animate(float t)
        {
            m_animPos = t;

            // Intensity scales linearly: a light that starts at 2 is at 1 when m_animPos is 0.5.
            _light.intensity = m_lightIntensity * m_animPos;
        }
    }
}
