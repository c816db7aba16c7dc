/*
 * Moves this GameObject each frame to the point on a bezier spline nearest the player's motor, so
 * the sound tracks the player along the rail. Start logs missing references and, when
 * _activeOnAwake is false, disables the component so Update does not run until it is enabled
 * again.
 */
using BezierSolution;
using UnityEngine;

namespace AM.Utilities
{
    /// <summary>
    /// Controls the position of an event emitter based on a bezier spline proximity to player
    /// </summary>
    public class RailAudioEmitter : MonoBehaviour
    {
        [Space]
        [SerializeField]
        public BezierSpline _bezierSpline;

        [SerializeField]
        public FMODUnity.StudioEventEmitter _eventEmitter;

        [SerializeField]
        public bool _activeOnAwake = true;

        [SerializeField]
        public float _accuracy = 100f;


        void Start()
        {
            if (_bezierSpline == null)
            {
                Debug.LogError("Rail Audio Emitter does not have a bezier spline assigned", gameObject);
            }

            if (_eventEmitter == null)
            {
                Debug.LogError("Rail Audio Emitter does not have an event emitter assigned", gameObject);
            }

            if (!_activeOnAwake)
            {
                enabled = false;
            }
        }

        void Update()
        {
            transform.position = _bezierSpline.FindNearestPointTo(PlayerProxy.motor.transform.position, _accuracy);
        }
    } 

}
