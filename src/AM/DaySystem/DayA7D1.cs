/*
 * Scripts the final day: initialization switches to the doom skybox, places and freezes the
 * player, and sets Betty up with her conversation and animation. Starting the day activates the
 * sitdown, locks the camera to the sitdown mount, waits three seconds of game time, records the
 * camera's local pose and has Betty begin her conversation without the camera turn. Doom goes
 * through the static instance stored at initialization: it freezes the player, hides effects,
 * shows the setpiece and plays a stab, then ends the game after one frame plus 0.8 seconds. Ending
 * pins the recorded camera pose again, waits 0.8 unscaled seconds and rolls the credits.
 */
using AM.Audio;
using AM.UI;
using AM.Utilities;
using System.Collections;
using UnityEngine;

namespace AM.DaySystem
{
    /// <summary>
    /// A7D1 - Day 1
    /// </summary>
    public class DayA7D1 : Day
    {
        /// <summary>
        /// Singleton.
        /// Required for certain A7 assignments.
        /// </summary>
        private static DayA7D1 s_instance;

        [Header("NPCs - Betty")]
        public DayItemNPC _betty;
        public Transform _bettySpawn;
        public string _bettyAnimation;
        public string _bettyConversation;

        public DayItem _sitdown;
        public Animator _sitdownAnimator;
        public Transform _sitdownCameraMount;

        /// <summary>
        /// Camera pose relative to the sitdown mount, recorded by WaitForSitdownAnimation and
        /// written back by EndGame and DelayEndGame.
        /// </summary>
        private Vector3 m_cameraPosition;
        private Quaternion m_cameraRotation;

        [Header("Doom")]
        public Material _doomSky;
        public DayItem _doomSetpiece;
        public Animator _doomAnimator;

        protected override void DoInitializeDay()
        {
            // Singleton
            s_instance = this;

            DayManager.jumpDay = false;

            // SKYBOX
                RenderSettings.skybox = _doomSky;
            // PLAYER SPAWN
                PlayerProxy.motor.SetLocation(_playerSpawn);
                // The player stays frozen through the sitdown; the dialogue trigger's
                // OnConversationEnd is what sets freeze back to false.
                PlayerProxy.motor.freeze = true;
            // BETTY SPAWN + ANIMATION
                _betty.Set(_bettySpawn, _bettyConversation, _bettyAnimation);
        }

        protected override void DoStartDay()
        {
            // Sitdown
                _sitdown.SetActive(true);
                // Zero local position and identity rotation place the camera exactly on the mount,
                // and as its child the camera moves with it from here on.
                PlayerProxy.camera.transform.SetParent(_sitdownCameraMount);
                PlayerProxy.camera.transform.localPosition = Vector3.zero;
                PlayerProxy.camera.transform.localRotation = Quaternion.identity;
                StartCoroutine(WaitForSitdownAnimation());
        }

        IEnumerator WaitForSitdownAnimation()
        {
            // WHY IS THIS HERE? WHY IS A FRAME NOT ENOUGH!!!
            {
                float t = 0;

                // Game time, so the wait stretches with Time.timeScale; at 60 frames a second this
                // is about 180 frames.
                while (t < 3.0f)
                {
                    yield return null;

                    t += Time.deltaTime;
                }
            }
                m_cameraPosition = PlayerProxy.camera.transform.localPosition;
                m_cameraRotation = PlayerProxy.camera.transform.localRotation;

            // Makes the trigger leave out the slerp toward Betty's focus, so the mounted view
            // keeps its rotation; the trigger clears the flag when the conversation ends.
            _betty._dialogueTrigger.skipAnimation = true;
            _betty._dialogueTrigger.RemoteInteract();
        }

        public void Doom()
        {
            if (DayManager.showDebug) Debug.Log("Calling: A7/D1/Doom");

            // Goes through s_instance, which is null until DoInitializeDay has run.
            s_instance.DoDoom();
        }

        void DoDoom()
        {
            // Headphones
                PlayerProxy.motor.freeze = true;
                PlayerProxy.cameraProxy._aura.enabled = false;
                DefaultEffectsContainer.instance.gameObject.SetActive(false);
            // Bunny animation
                _doomSetpiece.SetActive(true);

            // Audio
            {
                Stings.Play(Sting.A7D1DoomStab);
            }

            // Wait for buildup
            StartCoroutine(WaitForDoom());
        }

        /// <summary>
        /// needed for additional coroutine buildup. Not fading to prevent clash with hyperlink buffer thingy i made 2 minutes before shipping
        /// </summary>
        IEnumerator WaitForDoom()
        {
            yield return null;

            {
                float t = 0;

                while (t < 0.8f)
                {
                    yield return null;

                    t += Time.deltaTime;
                }
            }

            EndGame();
        }

        public void EndGame()
        {
            PlayerProxy.motor.freeze = true;
            // Restores the local pose under the sitdown mount captured after the sitdown.
            PlayerProxy.camera.transform.localPosition = m_cameraPosition;
            PlayerProxy.camera.transform.localRotation = m_cameraRotation;

            s_instance.DoEndGame();
        }

        void DoEndGame()
        {
            StartCoroutine(DelayEndGame());
        }

        IEnumerator DelayEndGame()
        {
            // Freeze and the recorded pose are set both before and after a frame passes.
            PlayerProxy.motor.freeze = true;
            PlayerProxy.camera.transform.localPosition = m_cameraPosition;
            PlayerProxy.camera.transform.localRotation = m_cameraRotation;

            Stings.Play(Sting.A7D1DoomStab);
            yield return null;

            PlayerProxy.motor.freeze = true;
            PlayerProxy.camera.transform.localPosition = m_cameraPosition;
            PlayerProxy.camera.transform.localRotation = m_cameraRotation;

            {
                float t = 0;

                while (t < 0.8f)
                {
                    yield return null;

                    // Unscaled time, so this 0.8-second wait finishes even when Time.timeScale is
                    // zero.
                    t += Time.unscaledDeltaTime;
                }
            }

            Stings.Play(Sting.A7D1Credits);
            Credits.ShowCredits();
        }
    }
}
