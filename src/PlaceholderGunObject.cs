/*
 * Lets the player fire a gun from the camera. On enable it plays pickup audio, parents itself to
 * the camera with a zero local pose and slides _gunModel from _pickupFrom to _pickupTo. The first
 * shot is held back until _pickupTime has passed. Each unpaused frame, an interact press after
 * m_nextShotTime casts a 100-unit ray along the camera's forward against _validTargets. Hitting
 * _sylvia or _kara calls the matching method on _day. Any other hit plays the shot and places the
 * dust at the hit point. Kara and wall hits run DoGunshot, which plays the sound and sets the next
 * allowed shot time.
 */
using System.Collections;
using UnityEngine;
using AM.GameManagement;
using AM.DaySystem;
using AM.Audio;

public class PlaceholderGunObject : MonoBehaviour {

    public float _pickupTime = 0.25f;
    public float _timeBetweenShots = 1.0f;

    [Space]
    public FMODUnity.StudioEventEmitter _pickupAudio;
    public FMODUnity.StudioEventEmitter _shootAudio;
    [Space]
    public Transform _gunModel;
    public ParticleSystem _wallDust;
    public Vector3 _pickupFrom;
    public Vector3 _pickupTo;
    [Space]
    public DayA4D3 _day;
    [Space]
    public LayerMask _validTargets;
    public GameObject _sylvia;
    public GameObject _kara;

    // Private Variables =============================

    float m_nextShotTime;

    // Mono ==========================================

    void OnEnable () {
        PickupGun();
    }

    void Update () {
        if (GameManager.gamePaused) {
            return;
        }
        
        // Paused frames return early, so neither a shot nor the cooldown check happens while
        // paused.
        if (Time.time >= m_nextShotTime && AM.GameManagement.InputManagement.GlobalInput.interactDown) {
            ShootGun();
        }
    }

    // Functionality =================================

    void PickupGun () {
        if (_pickupAudio != null) {
            _pickupAudio.Play();
        }
        m_nextShotTime = Time.time + _pickupTime;
        // After parenting, the local pose is zeroed, so the gun sits exactly at the camera's
        // origin and orientation.
        transform.SetParent(PlayerProxy.camera.transform);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;
        StartCoroutine(PickupGunAnimation());
    }

    IEnumerator PickupGunAnimation () {
        for (float t = 0f; t < 1.0f; t += Time.deltaTime / _pickupTime) {
            _gunModel.transform.localPosition = Vector3.Lerp(_pickupFrom, _pickupTo, Mathf.SmoothStep(0.0f, 1.0f, t));
            yield return null;
        }
        // The loop's last t is below 1, so the model is set to _pickupTo explicitly.
        _gunModel.transform.localPosition = _pickupTo;
    }

    void ShootGun () {
        RaycastHit hit;
        // A miss within 100 units does nothing and leaves m_nextShotTime unchanged.
        if (Physics.Raycast(PlayerProxy.camera.transform.position, PlayerProxy.camera.transform.forward, out hit, 100.0f, _validTargets)) {
            Debug.DrawLine(PlayerProxy.camera.transform.position, hit.point, Color.magenta, 5.0f);
            if (hit.transform.gameObject == _sylvia) {
                ShootSylvia();
            }
            else if (hit.transform.gameObject == _kara) {
                ShootKara();
            }
            else {
                ShootCollision(hit.point, hit.normal);
                Debug.LogError("Shoot wall!", hit.transform.gameObject);
            }
        }
    }

    void ShootSylvia () {
        Debug.LogError("Shoot Sylvia!");
        // DoGunshot is not called on this path, so no shot audio plays and m_nextShotTime is not
        // advanced.
        _day.ShootSylvia();
    }

    void ShootKara () {
        Debug.LogError("Shoot Kara!");
        _day.ShootKara();
        DoGunshot();
    }

    void ShootCollision (Vector3 targetPosition, Vector3 targetNormal) {
        DoGunshot();
        PlaceDust(targetPosition, targetNormal);
    }

    void DoGunshot () {
        if (_shootAudio != null) {
            _shootAudio.Play();
        }
        // Starts the cooldown, e.g. a shot at time 10.0 with the default 1.0 blocks further shots
        // until 11.0.
        m_nextShotTime = Time.time + _timeBetweenShots;
    }

    void PlaceDust (Vector3 targetPosition, Vector3 targetNormal) {
        if (_wallDust != null) {
            _wallDust.transform.position = targetPosition;
            // Points the dust effect's forward along the surface normal, so it faces away from the
            // hit surface.
            _wallDust.transform.forward = targetNormal;
            _wallDust.Play();
        }
    }
}
