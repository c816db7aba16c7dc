// Stand-in for TextMesh Pro's UI text (TMP_Text, TextMeshProUGUI): plain text, colour and character spacing, nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        [SerializeField]
        protected string m_text = string.Empty;

        [SerializeField]
        protected float m_characterSpacing = 0f;

        public virtual string text
        {
            get { return m_text; }
            set { m_text = value; }
        }

        public float characterSpacing
        {
            get { return m_characterSpacing; }
            set { m_characterSpacing = value; }
        }
    }

    public class TextMeshProUGUI : TMP_Text
    {
    }
}
