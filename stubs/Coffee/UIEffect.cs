// Stand-in for Coffee.UIExtensions.UIEffect (UI colour/tone effect): plain colorFactor, nothing is drawn.
using UnityEngine;

namespace Coffee.UIExtensions
{
    public class UIEffect : MonoBehaviour
    {
        [SerializeField]
        private float m_ColorFactor = 1f;

        public float colorFactor
        {
            get { return m_ColorFactor; }
            set { m_ColorFactor = Mathf.Clamp01(value); }
        }
    }
}
