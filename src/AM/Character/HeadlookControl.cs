/*
 * Drives the Animator's IK look-at from three 0 to 1 blend values that Update advances by frame
 * time. m_targetPos crossfades from the last target to the current one over 1.5 s. m_animPos fades
 * the overall look weight in or out over 0.35 s. m_playerPos eases toward the player camera over 4
 * s while the player is within 8 units. Update combines these into m_activeTargetPos, and
 * OnAnimatorIK then applies it with the current weights; nothing advances while the game isn't
 * playing.
 */
using UnityEngine;
using AM.GameManagement;

namespace AM.Character
{
    public class HeadlookControl : MonoBehaviour
    {
        public Animator _animator;
        /// <summary>
        /// When false, TestPlayer keeps m_lockedToPlayer at its last value and UpdatePlayerLook
        /// freezes m_playerPos where it is.
        /// </summary>
        public bool _canPlayerLook = true;

        [Space] 
        public float _bodyWeight = 0.5f;
        public float _headWeight = 0.5f;
        public float _eyesWeight = 0.5f;
        public float _clampWeight = 0.5f;
        private Transform m_currentTarget;
        private Transform m_lastTarget;

        /// <summary>
        /// Written in Update and read in OnAnimatorIK, so the IK pass uses the position computed in
        /// this frame's Update.
        /// </summary>
        private Vector3 m_activeTargetPos;

        private const float TARGET_TIME = 1.5f;
        private const float ANIM_TIME = 0.35f;
        private const float PLAYER_LOOK_TIME = 4f;
        private const float PLAYER_LOOK_DIST = 8f;

        private const float BODY_DEFAULT = 0.1f;
        private const float HEAD_DEFAULT = 0.65f;
        private const float EYES_DEFAULT = 0.35f;
        private const float CLAMP_DEFAULT = 0.5f;

        /// <summary>
        /// Overall look weight passed to SetLookAtWeight; at 0 SetHeadlook sets nothing.
        /// </summary>
        private float m_animPos;
        /// <summary>
        /// Lerp factor from m_lastTarget to m_currentTarget.
        /// </summary>
        private float m_targetPos;
        /// <summary>
        /// Lerp factor from the target position toward the player camera.
        /// </summary>
        private float m_playerPos;

        private bool m_hasTarget;
        private bool m_lockedToPlayer;

        private void Update()
        {
            if (!GameManager.gamePlaying)
            {
                return;
            }

            TestPlayer();

            if (m_hasTarget)
            {
                UpdateTargeting();
            }

            UpdateAnimation();
            UpdatePlayerLook();

            // The player position is only mixed in while both the distance test and _canPlayerLook
            // hold; GetPlayerTarget still starts from GetTarget, so m_playerPos eases the change.
            m_activeTargetPos = m_lockedToPlayer && _canPlayerLook ? GetPlayerTarget() : GetTarget();
        }

        private void OnAnimatorIK(int layerIndex)
        {
            SetHeadlook();
        }

        public void SetDefaults()
        {
            this._bodyWeight = BODY_DEFAULT;
            this._headWeight = HEAD_DEFAULT;
            this._eyesWeight = EYES_DEFAULT;
            this._clampWeight = CLAMP_DEFAULT;
        }

        /// <summary>
        /// If a look is already showing, the old target becomes the start of a 1.5 s crossfade from
        /// 0; if the weight is zero, the blend jumps straight to the new target while the weight
        /// fades in.
        /// </summary>
        public void SetTarget(Transform target)
        {
            if (m_animPos != 0f)
            {
                m_lastTarget = m_currentTarget;
                m_targetPos = 0f;
            }
            else
            {
                m_targetPos = 1f;
            }

            m_hasTarget = true;

            m_currentTarget = target;

            // With no earlier target, both ends of the lerp are the new one, so the blend has
            // nowhere to move from.
            if (m_lastTarget == null)
            {
                m_lastTarget = m_currentTarget;
            }
        }

        /// <summary>
        /// Only clears the flag; m_animPos then fades out over ANIM_TIME while the last target
        /// stays the lerp end.
        /// </summary>
        public void DropTarget()
        {
            m_hasTarget = false;
        }

        private void UpdateTargeting()
        {
            // At 60 fps each frame adds about 0.011, reaching 1 after 1.5 s.
            m_targetPos += Time.deltaTime / TARGET_TIME;
            m_targetPos = Mathf.Clamp01(m_targetPos);
        }

        private void UpdateAnimation()
        {
            if (m_hasTarget || m_lockedToPlayer)
            {
                m_animPos += Time.deltaTime / ANIM_TIME;
            }
            else
            {
                m_animPos -= Time.deltaTime / ANIM_TIME;
            }

            m_animPos = Mathf.Clamp01(m_animPos);
        }

        private void UpdatePlayerLook()
        {
            if (!_canPlayerLook)
            {
                return;
            }

            if (m_lockedToPlayer)
            {
                m_playerPos += Time.deltaTime / PLAYER_LOOK_TIME;
            }
            else
            {
                m_playerPos -= Time.deltaTime / PLAYER_LOOK_TIME;
            }

            m_playerPos = Mathf.Clamp01(m_playerPos);
        }

        private Vector3 GetTarget()
        {
            // With no target and the look fully faded out, a nearby player is looked at directly.
            if (!m_hasTarget && m_animPos == 0f && m_lockedToPlayer)
            {
                return PlayerProxy.camera.transform.position;
            }

            if (m_currentTarget == null && _canPlayerLook)
            {
                return PlayerProxy.camera.transform.position;
            }
            else if (m_currentTarget == null)
            {
                return transform.position;
            }

            return Vector3.Lerp(m_lastTarget.position, m_currentTarget.position, m_targetPos);
        }

        private Vector3 GetPlayerTarget()
        {
            return Vector3.Lerp(GetTarget(), PlayerProxy.camera.transform.position, m_playerPos);
        }

        private void TestPlayer()
        {
            if (_canPlayerLook)
            {
                Vector3 playerPos = PlayerProxy.motor.transform.position;
                // Comparing squared lengths avoids a square root: within 8 units means a squared
                // distance below 64.
                m_lockedToPlayer = Vector3.SqrMagnitude(playerPos - _animator.transform.position) <
                                   Mathf.Pow(PLAYER_LOOK_DIST, 2f);
            }
        }

        private void SetHeadlook()
        {
            if (m_animPos != 0f)
            {
                _animator.SetLookAtPosition(m_activeTargetPos);
                _animator.SetLookAtWeight(m_animPos, _bodyWeight, _headWeight, _eyesWeight, _clampWeight);
            }
        }
    }
}
