/*
 * Holds two small components. One forwards Shake1 and Shake2 to the static DialogueCharacterAvatar
 * methods, giving them instance methods that can be called by name. The other copies its control
 * fields each frame onto two Images and two UIEffects, in edit mode as well as play mode. As a
 * result, animating those fields shows up in the editor without entering play mode.
 */
using UnityEngine;
using UnityEngine.UI;
using Coffee.UIExtensions;

namespace AM.UI {
    public class CharacterAvatarCommandPassthrough : MonoBehaviour {

        public void Shake1 () {
            DialogueCharacterAvatar.ShakeMagnitude1();
        }

        public void Shake2 () {
            DialogueCharacterAvatar.ShakeMagnitude2();
        }
    }
    
    [ExecuteInEditMode]
    public class CharacterAvatarPassthrough : MonoBehaviour {

        [Header("Controls")]
        public float _fadeIn;
        public float _fadeOut;
        public Color _fadeInColor;
        public Color _fadeOutColor;
        public bool _fadeInImageVisible;
        public bool _fadeOutImageVisible;
        [Header("Components")]
        public Image _displayImage;
        public Image _fadeOutImage;
        public UIEffect _fadeInEffect;
        public UIEffect _fadeOutEffect;

        /// <summary>
        /// Each frame overwrites enabled, color and colorFactor on every assigned target, so values
        /// set elsewhere are replaced. Each target is checked on its own, so unassigned ones are
        /// skipped.
        /// </summary>
        void Update () {
            if (_displayImage) {
                _displayImage.enabled = _fadeInImageVisible;
            }
            if (_fadeOutImage) {
                _fadeOutImage.enabled = _fadeOutImageVisible;
            }
            if (_displayImage) {
                _displayImage.color = _fadeInColor;
            }
            if (_fadeOutImage) {
                _fadeOutImage.color = _fadeOutColor;
            }
            if (_fadeInEffect) {
                _fadeInEffect.colorFactor = _fadeIn;
            }
            if (_fadeOutEffect) {
                _fadeOutEffect.colorFactor = _fadeOut;
            }
        }
    }
}
