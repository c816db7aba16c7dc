using AM.GameManagement;
using AM.GameManagement.InputManagement;
using System.Collections;
using UnityEngine;

public class HandgunUse : MonoBehaviour
{
    public static int shotCount;

    public Animator _animator;
    public Transform _barrel;
    public AudioSource _audioSource;

    [Space]
    public Vector3 _hipPos;
    [Space]
    public Vector3 _ironsightsPos;
    [Space]
    public Vector3 _loweredPos;
    [Space]
    public Vector3 _loweredRot;

    public AnimationCurve _positionAnimX;
    public AnimationCurve _positionAnimY;

    public float _positionSpeed;
    public float _wobbleSpeed;
    public float _wobbleRange;
    public float _rotHorizRange;
    public float _rotHorizLimit;
    public float _rotVertRange;
    public float _rotVertLimit;
    public float _ironSightsRotLimit;
    public float _inputSmoothTime;

    [Space]
    public LayerMask shotLayers;
    [Space]
    public LayerMask _worldLayer;
    [Space]
    public EVVENEX.J23Control _player;
    public float _screenshakeRange;
    public float _screenshakeTime;
    public AnimationCurve _screenshakeAnim;

    [Space]
    public Renderer _muzzleFlash;
    public Transform _muzzle;
    public Light _muzzleLight;
    public float _flashTime;
    public AnimationCurve _flashScaleAnim;
    public AnimationCurve _flashThresholdAnim;
    public AnimationCurve _flashLightAnim;

    [Space]
    public float _bulletTime;
    public AnimationCurve _bulletTimeAnim;

    [Space]
    public ParticleSystem _impactParticles;

    Material m_muzzleMaterial;

    float m_positionAnim;

    float m_interactAnim;
    float m_wobblePos;
    float m_rotHorizPos, m_rotVertPos;
    float m_rotHorizVelocity, m_rotVertVelocity;

    bool m_freeze = false;
    bool m_locked = false;

    void Awake()
    {
        m_muzzleMaterial = _muzzleFlash.material;
        transform.localPosition = _hipPos;
    }

    void Update()
    {
        // While frozen or paused, position, sway, rotation and shooting input all stop together.
        if (m_freeze || GameManager.gamePaused) return;

        UpdatePosition();
        UpdateWobble();
        UpdateRotation();
        UpdateShooting();
    }

    // Update the ADS position
    void UpdatePosition()
    {
        // Check for ADS
        // (Not actually going to do an ADS check for this, use a trigger)
        bool ads = true;
        // ads is always true, so this only ever climbs towards 1; with _positionSpeed 0.5 it
        // reaches ironsights after half a second. A zero _positionSpeed gives an infinite step
        // that the clamp pins to 1.
        m_positionAnim = Mathf.Clamp01(m_positionAnim + Time.deltaTime / _positionSpeed * (ads ? 1 : -1));

        // Update the position
        float x = Mathf.Lerp(_hipPos.x, _ironsightsPos.x, _positionAnimX.Evaluate(m_positionAnim));
        // Z is taken from the ironsights position in both states, so only X and Y blend.
        float y = Mathf.Lerp(_hipPos.y, _ironsightsPos.y, _positionAnimY.Evaluate(m_positionAnim));
        // This sets the base position each frame; UpdateWobble then adds to it, so the two must
        // run in this order.
        transform.localPosition = new Vector3(x, y, _ironsightsPos.z);
    }

    // Update handgun wobble
    void UpdateWobble()
    {
        // Update the wobble pos
        m_wobblePos = Mathf.Repeat(m_wobblePos + Time.deltaTime / _wobbleSpeed, 2f);

        // Cache the dampened pos
        float wobbleRange = Mathf.PingPong(m_wobblePos, 1f);

        // Update the position
        transform.localPosition += new Vector3(Mathf.PerlinNoise(m_wobblePos, 0f) - 0.5f, Mathf.PerlinNoise(0f, m_wobblePos) - 0.5f, 0f) * _wobbleRange;
    }

    // Update the weapon's rotation
    void UpdateRotation()
    {
        // Update the horizontal pos
        m_rotHorizPos = Mathf.SmoothDamp(m_rotHorizPos, Mathf.Clamp(GlobalInput.lookHorizontal * (GlobalInput.settingUsingGamepad ? 6.5f : 1f), -_rotHorizLimit, _rotHorizLimit), ref m_rotHorizVelocity, _inputSmoothTime);

        // Update the vertical pos
        m_rotVertPos = Mathf.SmoothDamp(m_rotVertPos, Mathf.Clamp(GlobalInput.lookVertical * (GlobalInput.settingUsingGamepad ? 6.5f : 1f), -_rotVertLimit, _rotVertLimit), ref m_rotVertVelocity, _inputSmoothTime);

        // Calculate the rot range modifier
        float rotModifier = Mathf.Lerp(1f, _ironSightsRotLimit, m_positionAnim);

        // Rotation is rebuilt from zero each frame rather than accumulated, so no drift builds up.
        Vector3 rot = Vector3.zero;
        // Near ironsights (m_positionAnim 1) the swing is scaled by _ironSightsRotLimit instead of
        // 1.
        rot.y = m_rotHorizPos * _rotHorizRange * rotModifier;
        rot.x = m_rotVertPos * _rotVertRange * rotModifier;

        // Gamepad look is multiplied by 6.5 before clamping so stick input reaches the same limits
        // as mouse deltas.
        transform.localEulerAngles = rot;
    }

    // Update input for the handgun
    void UpdateShooting()
    {
        // Check for shooting
        if (!m_locked && m_interactAnim < 0.3f)
        {
            // Initial fire actions
            // If the user wants to shoot, set the animation
            if (GlobalInput.cancelDown)
            {
                // Firing reads cancelDown and is blocked while locked; m_interactAnim is never
                // raised here, so the 0.3 check always passes.
                StartShoot();
            }
        }
    }

    // Start the shoot animation
    void StartShoot()
    {
        // The shot itself happens in Shoot, called from the animation, so holding the trigger only
        // restarts the animation.
        _animator.SetTrigger("Shoot");
    }

    // Actually shoot, triggered at the start of the shoot animation
    public void Shoot()
    {
        // Stops any running shake and flash so a rapid second shot restarts both from t = 0
        // instead of stacking offsets.
        StopAllCoroutines();
        StartCoroutine(DoScreenshake());
        StartCoroutine(DoMuzzleFlash());
        GetTarget();
        PlayShotAudio();
        // Static, so the count is shared by every handgun instance and survives between them.
        shotCount++;
    }

    public void GetTarget()
    {
    }

    // Play the shot audio
    void PlayShotAudio()
    {
        _audioSource.Play();
    }

    // Start a coroutine for the screenshake
    IEnumerator DoScreenshake()
    {
        // Cache a random direction to shake in
        float direction = UnityEngine.Random.Range(0, 360);

        // t advances by frame time over _screenshakeTime, e.g. 0.2 s at 60 fps is about 12 steps;
        // the final call forces t = 1 so the curve always ends on its last key.
        for (float t = 0; t < 1f; t += Time.deltaTime / _screenshakeTime)
        {
            OnScreenshake(direction, t);
            yield return null;
        }
        OnScreenshake(direction, 1f);
    }

    void OnScreenshake(float direction, float t)
    {
        // Calculate the height modification
        float height = _screenshakeAnim.Evaluate(t);

        // Calculate the position offset
        Vector3 offset = (Quaternion.Euler(0f, 0f, direction) * Vector3.right + Vector3.forward * -1f) * _screenshakeRange;
        // Offset is a random in-plane direction plus a backward kick, scaled by range and the
        // curve height at t.
        _player.properties.cameraAnim.AddPositionOffset(offset * height);
    }

    // Start a coroutine for the muzzle flash
    IEnumerator DoMuzzleFlash()
    {
        // Enable the renderer
        _muzzleFlash.enabled = true;
        // Light and renderer are switched on and off together so neither is left lit after the
        // flash.
        _muzzleLight.enabled = true;

        for (float t = 0; t < 1f; t += Time.deltaTime / _flashTime)
        {
            // The muzzle is re-aimed each frame to follow the camera while the flash plays.
            _muzzle.forward = PlayerProxy.camera.transform.forward;
            OnMuzzleFlash(t);
            yield return null;
        }
        OnMuzzleFlash(1f);

        // Disable the renderer
        _muzzleFlash.enabled = false;
        _muzzleLight.enabled = false;
    }

    void OnMuzzleFlash(float t)
    {
        // Set the scale
        _muzzle.localScale = Vector3.one * _flashScaleAnim.Evaluate(t);
        // Uses the material instance taken in Awake, so other renderers sharing the asset are not
        // affected.
        m_muzzleMaterial.SetFloat("_Threshold", _flashThresholdAnim.Evaluate(t));
        _muzzleLight.intensity = _flashLightAnim.Evaluate(t);
    }

    // Start a coroutine for bullet time
    IEnumerator DoBulletTime()
    {
        // Uses unscaled time because timeScale itself is being changed; scaled time would slow the
        // loop down with it.
        for (float t = 0; t < 1f; t += Time.unscaledDeltaTime / _bulletTime)
        {
            Time.timeScale = _bulletTimeAnim.Evaluate(t);
            yield return null;
        }
        // Always restores normal time after the curve finishes.
        Time.timeScale = 1f;
    }

    // Reset all parameters
    void SetFreeze()
    {
        // Clears smoothing velocities too, otherwise SmoothDamp would carry old momentum when
        // unfrozen.
        m_positionAnim = 0f;
        m_rotHorizPos = 0f;
        m_rotVertPos = 0f;
        m_rotHorizVelocity = 0f;
        m_rotVertVelocity = 0f;
        m_wobblePos = 0f;
    }

    // Wait to update handgun rotation
    IEnumerator WaitToLock()
    {
        // After 0.7 s the view model resumes updating but shooting stays blocked.
        yield return new WaitForSeconds(0.7f);
        m_freeze = false;
        m_locked = true;
    }

    public bool freeze
    {
        get { return m_freeze; }
        set
        {
            m_freeze = value;
            // Setting false only unfreezes; the reset happens solely on freezing.
            if (m_freeze) SetFreeze();
        }
    }

    public bool locked
    {
        get { return m_locked; }
        set { m_locked = value; }
    }
}
