/*
 * Single camera effects component. Its shudder, comedown and whiteout effects each enable
 * post-process volumes and drive their weights from animation curves over a normalized 0 to 1
 * time, then zero and disable them. It also sets a growth value on a material and runs a timed
 * wakeup animation. Awake sets the instance; the getter falls back to searching all objects if it
 * is read earlier.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using AM.Audio;

public class CameraProxy : MonoBehaviour
{
    private static CameraProxy s_instance;
    /// <summary>
    /// Falls back to the first CameraProxy that Utility.FindObjectsOfTypeAll returns when read
    /// before Awake has run.
    /// </summary>
    public static CameraProxy instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = Utility.FindObjectsOfTypeAll<CameraProxy>()[0];
            }

            return s_instance;
        }
    }

    public AM.EventBridge _eventBridge;

    [Space]
    public AuraAPI.Aura _aura;
    public Light _endingLight;
    
    [Space] 
    public float _genericTime = 1f;
    [Space] 
    public float _comedownTime = 2f;
    [Space] 
    public float _a1d1STime = 1f;
    
    [Space]
    public PostProcessVolume _dialoguePostFX;
    public PostProcessVolume _dialogueExitPostFX;
    
    [Space] 
    public PostProcessVolume _mspaceBlackoutPostFx;
    
    [Space] 
    public PostProcessVolume _shudderBrightness;
    public PostProcessVolume _shudderChromeab;
    public PostProcessVolume _shudderLensDistortion;
    public PostProcessVolume _shudderColours;
    [Space] public PostProcessVolume _comeDown;

    public AnimationCurve _genericBrightness;
    public AnimationCurve _genericChrome;
    public AnimationCurve _genericLens;
    public AnimationCurve _genericColours;
    public AnimationCurve _comedownCurve;
    
    public AnimationCurve _a1d1Brightness;
    public AnimationCurve _a1d1Chrome;
    public AnimationCurve _a1d1Lens;
    public AnimationCurve _a1d1Colours;
    public AnimationCurve _a1d1Growth;
    [Space] public Material _growthMaterial;

    [Space] 
    public FMODUnity.StudioEventEmitter _shudderEmitter;
    
    [Space]
    public Camera _flareCamera;
    
    [Space]
    public Animator _wakeupAnimator;

    private void Awake()
    {
        s_instance = this;
        // Detached from this camera and placed at the world origin, so it no longer follows it;
        // because it is no longer a child, OnDestroy removes it separately.
        _flareCamera.transform.SetParent(null);
        _flareCamera.transform.position = Vector3.zero;
    }

    private void OnDestroy()
    {
        if (_flareCamera != null)
        {
            Destroy(_flareCamera.gameObject);
        }
    }

    #region ShudderEffect

        /// <summary>
        /// Each overload starts its own coroutine through DoAnimateGeneric.
        /// </summary>
        public void AnimateGeneric()
        {
            StartCoroutine(DoAnimateGeneric());
        }
        
        public void AnimateGeneric(Sting audioSting)
        {
            StartCoroutine(DoAnimateGeneric(null, audioSting));
        }
        
        public void AnimateGeneric(System.Action callback)
        {
            StartCoroutine(DoAnimateGeneric(callback));
        }
        
        public void AnimateGeneric(System.Action callback, Sting audioSting)
        {
            StartCoroutine(DoAnimateGeneric(callback, audioSting));
        }

        public void AnimateComedown()
        {
            StartCoroutine(DoComedown());
        }

        /// <summary>
        /// Plays the optional sting before the generic shudder sound, runs the four curves over
        /// _genericTime seconds, resets, and only then invokes the callback.
        /// </summary>
        private IEnumerator DoAnimateGeneric(System.Action callback = null, Sting audioSting = Sting.Null)
        {
            EnableAnimation();

            if (audioSting != Sting.Null)
            {
                Stings.Play(audioSting);
            }
            Stings.Play(Sting.ShudderGeneric);
            
            float t = 0f;
            // The curves are never evaluated at exactly 1; ResetEffects zeroes the weights anyway.
            while (t < 1f)
            {
                OnAnimate(_genericBrightness, _genericChrome, _genericLens, _genericColours, t);
                yield return null;
                t += Time.deltaTime / _genericTime;
            }

            ResetEffects();
            
            if (callback != null)
            {
                callback();
            }
        }

        private IEnumerator DoComedown()
        {
            EnableComedown();

            float t = 0f;
            while (t < 1f)
            {
                OnAnimateComedown(_comedownCurve, t);
                yield return null;
                t += Time.deltaTime / _comedownTime;
            }
            
            ResetComedown();
        }

        /// <summary>
        /// Takes t from the caller on each call instead of running a coroutine; it only sets
        /// weights and growth, leaving enabling and resetting to EnableAnimation and ResetEffects.
        /// </summary>
        public void AnimateA2D1(float t)
        {
            OnAnimate(_a1d1Brightness, _a1d1Chrome, _a1d1Lens, _a1d1Colours, t);
            OnAnimateTentacles(_a1d1Growth, t);
        }

        public void EnableAnimation()
        {
            _shudderBrightness.enabled = true;
            _shudderChromeab.enabled = true;
            _shudderLensDistortion.enabled = true;
            _shudderColours.enabled = true;
        }

        private void EnableComedown()
        {
            _comeDown.enabled = true;
        }

        private void OnAnimateTentacles(AnimationCurve growthCurve, float t)
        {
            float growthT1 = growthCurve.Evaluate(t);
            // The curve is applied to its own output: for a curve of x squared, t = 0.5 gives 0.25
            // and then 0.0625.
            float growthT2 = growthCurve.Evaluate(growthT1);
            
            _growthMaterial.SetFloat("_Growth", growthT2);
        }

        private void OnAnimate(AnimationCurve brightness, AnimationCurve chrome, AnimationCurve lens, AnimationCurve colors, float t)
        {
            _shudderBrightness.weight = brightness.Evaluate(t);
            _shudderChromeab.weight = chrome.Evaluate(t);
            _shudderLensDistortion.weight = lens.Evaluate(t);
            _shudderColours.weight = colors.Evaluate(t);
        }
        
        private void OnAnimateComedown(AnimationCurve comedownCurve, float t)
        {
            _comeDown.weight = comedownCurve.Evaluate(t);
        }

        /// <summary>
        /// Shared by the generic shudder and AnimateA2D1; it also clears the growth value.
        /// </summary>
        public void ResetEffects()
        {
            _shudderBrightness.weight = 0f;
            _shudderBrightness.enabled = false;
            _shudderChromeab.weight = 0f;
            _shudderChromeab.enabled = false;
            _shudderLensDistortion.weight = 0f;
            _shudderLensDistortion.enabled = false;
            _shudderColours.weight = 0f;
            _shudderColours.enabled = false;
            ResetGrowth();
        }

        private void ResetGrowth()
        {
            _growthMaterial.SetFloat("_Growth", 0f);
        }

        private void ResetComedown()
        {
            _comeDown.weight = 0f;
            _comeDown.enabled = false;
        }

    #endregion

    #region Whiteout

        public void Whiteout()
        {
            StartCoroutine(DoWhiteout());
        }

        /// <summary>
        /// Uses unscaled time, so it lasts 0.25 s even when the time scale is slowed or zero.
        /// </summary>
        private IEnumerator DoWhiteout()
        {
            _dialogueExitPostFX.enabled = true;
            // WhiteoutAnim(0) replaces this at once with SmoothStep(1, 0, 0) = 1, so the overlay
            // starts full and fades to 0.
            _dialogueExitPostFX.weight = 0f;

            float t = 0f;
            while (t < 1f)
            {
                WhiteoutAnim(t);
                yield return null;
                t += Time.unscaledDeltaTime / 0.25f;
            }

            WhiteoutAnim(1f);

            _dialogueExitPostFX.enabled = false;
        }

        private void WhiteoutAnim(float t)
        {
            t = Mathf.SmoothStep(1f, 0f, t);
            PlayerProxy.cameraProxy._dialogueExitPostFX.weight = t;
        }
    #endregion

    #region Wakeup

        public void WakeupAnim(System.Action callback)
        {
            _wakeupAnimator.gameObject.SetActive(true);
            StartCoroutine(WaitForWakeup(callback));
        }

        /// <summary>
        /// Waits a fixed five seconds of scaled time, whatever the animation's length, then hides
        /// the animator and calls the callback, which must not be null.
        /// </summary>
        private IEnumerator WaitForWakeup(System.Action callback)
        {
            float t = 0f;
            while (t < 5f)
            {
                yield return null;
                t += Time.deltaTime;
            }
            _wakeupAnimator.gameObject.SetActive(false);
            callback();
        }
    #endregion
}
