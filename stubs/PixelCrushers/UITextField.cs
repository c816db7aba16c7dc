// Stand-in for PixelCrushers' UITextField: a serializable holder of a UnityEngine.UI.Text.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PixelCrushers
{
    [Serializable]
    public class UITextField
    {
        [SerializeField]
        private Text m_uiText;

        public Text uiText
        {
            get { return m_uiText; }
            set { m_uiText = value; }
        }
    }
}
