/*
 * Swings a door about its local Y axis between its starting rotation and a rotation _openAngle
 * degrees from it. Normal activation and deactivation run a coroutine of about ANIM_TIME seconds,
 * with both the interactive's input and the door collider disabled until the swing ends. Forced
 * changes jump straight to the end pose. m_animPos keeps the current progress from 0 to 1, so each
 * swing starts from where the door is.
 */
using System.Collections;
using UnityEngine;

namespace AM.Interactives
{
    [AddComponentMenu("AM/Interactives/Behaviour Door")]
    public class Behaviour_Door : BehaviourBase
    {
        public Collider _doorCollider;
        public float _openAngle;

        private float m_animPos;
        private const float ANIM_TIME = .33f;
        Quaternion m_closeRotation;

        protected override void Init()
        {
            base.Init();

            if (interactive.GetType() != typeof(Interactive_TwoState))
            {
                Debug.LogError("WARNING: Behaviour_Door requires a TwoState interactive to function.");
            }

            // The rotation at Init is taken as closed, so the door must start closed in the scene.
            m_closeRotation = transform.rotation;
        }

        protected override void OnActivation()
        {
            base.OnActivation();

            interactive.interactive.enabled = false;

            StartCoroutine(DoActivation());
        }

        protected override void OnDeactivation()
        {
            base.OnDeactivation();

            interactive.interactive.enabled = false;

            StartCoroutine(DoDeactivation());
        }

        protected override void OnForceActivation()
        {
            base.OnForceActivation();

            Animate(1f);
        }

        protected override void OnForceDeactivation()
        {
            base.OnForceDeactivation();

            Animate(0f);
        }

        IEnumerator DoActivation()
        {
            _doorCollider.enabled = false;

            // Starting at m_animPos resumes from the current position. At 60 fps each step adds
            // about 0.0167 / 0.33 ≈ 0.05, so a full swing takes roughly 20 frames.
            for (float t = m_animPos; t < 1f; t += Time.deltaTime / ANIM_TIME)
            {
                Animate(t);
                yield return null;
            }

            // The loop exits before t reaches 1, so the final pose is set explicitly.
            Animate(1f);

            _doorCollider.enabled = true;
            interactive.interactive.enabled = true;
        }

        IEnumerator DoDeactivation()
        {
            _doorCollider.enabled = false;

            for (float t = m_animPos; t > 0f; t -= Time.deltaTime / ANIM_TIME)
            {
                Animate(t);
                yield return null;
            }

            Animate(0f);

            _doorCollider.enabled = true;
            interactive.interactive.enabled = true;
        }

        void Animate(float t)
        {
            m_animPos = Mathf.Clamp01(t);
            // SmoothStep eases in and out. A t of 0.5 stays 0.5, and a t of 0.25 becomes about
            // 0.156.
            t = Mathf.SmoothStep(0f, 1f, t);

            transform.rotation = Quaternion.Slerp(m_closeRotation, m_closeRotation * Quaternion.Euler(0f, _openAngle, 0f), t);
        }
    }
}
