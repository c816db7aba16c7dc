/*
 * Turns this object to face the player on the horizontal plane every frame. It also cycles the
 * mesh filter through five meshes in a loop, advancing one step every _updateRate seconds.
 */
using System;
using UnityEngine;

namespace AM.Character
{
    public class GhostSheet : MonoBehaviour
    {
        public Mesh[] _meshes;
        public MeshFilter _meshFilter;
        [Space] public float _updateRate = 0.125f;
        float m_curTime;
        int m_curIndex;

        private void OnEnable()
        {
            // Integer Random.Range excludes the max, so the first frame is 0 to 4; because the
            // index wraps at 5, _meshes needs at least five entries.
            m_curIndex = UnityEngine.Random.Range(0, 5);
            SetMesh();
        }

        private void Update()
        {
            Vector3 lookAt = PlayerProxy.motor.transform.position;
            // Setting the look point to this object's own height keeps the turn about the vertical
            // axis only.
            lookAt.y = transform.position.y;

            Vector3 direction = lookAt - transform.position;
            transform.forward = direction;

            m_curTime += Time.deltaTime;

            if (m_curTime > _updateRate)
            {
                // Subtracting instead of zeroing carries leftover time over: with a rate of 0.125
                // and an accumulated 0.14, 0.015 remains toward the next step.
                m_curTime -= _updateRate;
                m_curIndex++;

                if (m_curIndex >= 5)
                    m_curIndex = 0;

                SetMesh();
            }
        }

        private void SetMesh()
        {
            _meshFilter.sharedMesh = _meshes[m_curIndex];
        }
    }
}
