/*
 * Moves two animated figures between spawn points near the player, one flit at a time. Update
 * waits until no flit is running and the next-flit time has passed. It then either picks a random
 * in-view target through SelectTarget or takes the next entry of _sequencedFlits. Flit alternates
 * between _sylvia and _bunk, places the chosen one on the target and starts the PlayFlit
 * coroutine. PlayFlit steps through five triggers, plays audio, then clears m_onFlit and schedules
 * the next flit. Once the sequence list is used up, the component plays a sting and disables its
 * own GameObject.
 */
using UnityEngine;

namespace AM.Bespoke
{
    public class A4D1Flits : MonoBehaviour
    {
        [Header("Standard Flits")]
        public GameObject _flitHolder;
        [Space]
        public float _distanceLimit;
        /// <summary>
        /// Only x and y are used, as the minimum and maximum wait in seconds between non-sequenced
        /// flits.
        /// </summary>
        public Vector3 _flitTimeRange;
        
        [Header("Sequenced Flits")]
        public System.Collections.Generic.List<Transform> _sequencedFlits;
        [Space]
        public float _sequenceGap;
        [Space]
        public Animator _bunk;
        public Animator _sylvia;
        [Space]
        public Transform _audioHolder;
        public FMODUnity.StudioEventEmitter _startFlitAudio;
        public FMODUnity.StudioEventEmitter _poseFlitAudio;
        public FMODUnity.StudioEventEmitter _endFlitAudio;

        /// <summary>
        /// Read each time a flit starts; its value at that moment also decides how PlayFlit
        /// schedules the next flit.
        /// </summary>
        public bool onSequence;
        
        private Transform[] m_flitTargets;
        
        // Standard Flit Execution
        private float m_nextFlitTime;
        private bool m_onFlit;
        private int m_lastFlit;
        
        // Flit Sequence Execution
        private int m_seqIndex;
        private bool m_onBunk;

        private void Awake()
        {
            // GetComponentsInChildren also returns _flitHolder's own transform, so the holder is a
            // candidate target too.
            m_flitTargets = _flitHolder.GetComponentsInChildren<Transform>();
            
            _bunk.gameObject.SetActive(false);
            _sylvia.gameObject.SetActive(false);    
        }
        
        // The Flits
        private void Update()
        {
            // m_nextFlitTime starts at 0, so the first flit can fire on the first frame; m_onFlit
            // blocks new flits until PlayFlit finishes.
            if (m_onFlit || Time.time <= m_nextFlitTime)
                return;
            
            if (onSequence)
                DoSequenceFlit();
            else
                DoFlit();
        }

        private void DoFlit()
        {
            var target = SelectTarget();
            Flit(target);
        }

        private void DoSequenceFlit()
        {
            // Disabling the GameObject stops Update, so no further flits start.
            if (m_seqIndex >= _sequencedFlits.Count)
            {
                AM.Audio.Stings.Play(AM.Audio.Sting.A4D1PoolFlitEnd);
                gameObject.SetActive(false);
                return;
            }
            
            var target = _sequencedFlits[m_seqIndex];

            m_seqIndex++;
                
            Flit(target);
        }

        private void Flit(Transform target)
        {
            // A null target leaves m_onFlit false and the timer unchanged, so Update tries again
            // next frame; in a sequence, that moves on to the next entry.
            if (target == null)
                return;
            
            m_onFlit = true;
            
            // Select Object
            var animator = m_onBunk ? _bunk : _sylvia;
            // m_onBunk starts false, so the first flit uses _sylvia, and later flits alternate.
            m_onBunk = !m_onBunk;
            
            animator.gameObject.SetActive(true);

            animator.transform.position = target.position;
            animator.transform.rotation = target.rotation;

            if (_audioHolder != null)
            {
                _audioHolder.transform.position = animator.transform.position;
                if (_startFlitAudio != null) 
                    _startFlitAudio.Play();
            }
            
            StartCoroutine(PlayFlit("Default", animator, onSequence));
        }

        private System.Collections.IEnumerator PlayFlit(string trigger, Animator animator, bool isSequenced=false)
        {
            yield return null;
            
            // up down shuffles
            int id = 1;
            float animTime = 0f;
            animator.SetTrigger(trigger + id);
            yield return null;
            
            // Triggers Default1 to Default5 each get 0.3 s. The pose sound plays on every step,
            // including the last one that takes id to 6, so a flit lasts about 1.5 s with five
            // pose sounds.
            while (id < 6)
            {
                animTime += Time.deltaTime;
                float animLength = 0.300f;
                
                if (!isSequenced)
                    animLength *= 1f;
                
                if (animTime >= animLength)
                {
                    id++;
                    // Subtracting instead of zeroing carries leftover frame time into the next
                    // step, so the step timing does not drift.
                    animTime -= animLength;
                    
                    if (id < 6)
                        animator.SetTrigger(trigger + id);
                        
                    // New Frame Occured
                    if (_poseFlitAudio != null) 
                        _poseFlitAudio.Play();
                }
                
                yield return null;
            }
            
            if (_endFlitAudio != null) 
                _endFlitAudio.Play();
            
            // End
            m_onFlit = false;
            
            if (isSequenced)
                m_nextFlitTime = Time.time + _sequenceGap;
            else
                // Outside the sequence every flit waits a random time between _flitTimeRange.x and .y.
                m_nextFlitTime = Time.time + Random.Range(_flitTimeRange.x, _flitTimeRange.y);
            
            // Both figures are hidden between flits.
            _bunk.gameObject.SetActive(false);
            _sylvia.gameObject.SetActive(false);    
        }
        
        private Transform SelectTarget()
        {
            // The limit is squared so it can be compared with SqrMagnitude; for example, a limit
            // of 20 gives 400.
            var minimal_dist = _distanceLimit * _distanceLimit;
            
            var playerPos = PlayerProxy.camera.transform.position; 
            var playerFwd = PlayerProxy.camera.transform.forward;
            playerFwd.y = 0f;
            playerFwd = playerFwd.normalized;
            
            // Makes up to twice the target count of random draws; draws can repeat, so a valid
            // target may still be missed here.
            for (int i = 0; i < m_flitTargets.Length * 2; i++)
            {
                var index = Random.Range(0, m_flitTargets.Length);
                var dist = Vector3.SqrMagnitude(playerPos - m_flitTargets[index].position);
                
                // A target must differ from the previous pick, lie farther than 3 units (9
                // squared) but nearer than _distanceLimit, and sit within 70° of the camera's full
                // forward vector. m_lastFlit starts at 0, so index 0 is never the first pick.
                if (index != m_lastFlit
                    && dist < minimal_dist 
                    && dist > 9f
                    && Vector3.Angle(m_flitTargets[index].position - PlayerProxy.camera.transform.position, PlayerProxy.camera.transform.forward) < 70f) // They're in the camera frustum... As best we can calculate, anyway..
                {
                    m_lastFlit = index;
                    return m_flitTargets[index];
                }
            }
            
            // Doomsday fallback            
            for (int i = 0; i < m_flitTargets.Length; i++)
            {
                // The fallback scan goes in list order and returns the first target that passes
                // the same tests.
                var dist = Vector3.SqrMagnitude(playerPos - m_flitTargets[i].position);
                
                if (i != m_lastFlit
                    && dist < minimal_dist 
                    && dist > 9f
                    && Vector3.Angle(m_flitTargets[i].position - PlayerProxy.camera.transform.position, PlayerProxy.camera.transform.forward) < 70f) // They're in the camera frustum... As best we can calculate, anyway..
                {
                    m_lastFlit = i;
                    return m_flitTargets[i];
                }
            }
            
            // Null when nothing qualifies; Flit ignores it.
            return null;            
        }
    }
}
