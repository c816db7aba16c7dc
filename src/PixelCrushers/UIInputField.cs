/*
 * Wraps a UI InputField so callers can read and change it without checking whether one is
 * assigned. Each property and method forwards to the field when it exists. When none is assigned,
 * getters return a default (empty text, limit 0, false, or null) and setters and calls do nothing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace PixelCrushers
{

    [Serializable]
    public class UIInputField
    {

        /// <summary>
        /// Private but serialized so the field can be assigned in the Unity inspector.
        /// </summary>
        [SerializeField]
        private InputField m_uiInputField = null;

        public UIInputField()
        {
            uiInputField = null;
        }

        public UIInputField(InputField uiInputField)
        {
            this.uiInputField = uiInputField;
        }

        public InputField uiInputField
        {
            get { return m_uiInputField; }
            set { m_uiInputField = value; }
        }

        public string text
        {
            // With no field assigned this yields an empty string, not null.
            get { return (uiInputField != null) ? uiInputField.text : string.Empty; }
            set { if (uiInputField != null) uiInputField.text = value; }
        }

        public int characterLimit
        {
            get { return (uiInputField != null) ? uiInputField.characterLimit : 0; }
            set { if (uiInputField != null) uiInputField.characterLimit = value; }
        }

        public bool enabled
        {
            get { return (uiInputField != null) ? uiInputField.enabled : false; }
            set { if (uiInputField != null) uiInputField.enabled = value; }
        }

        public GameObject gameObject
        {
            get { return (uiInputField != null) ? uiInputField.gameObject : null; }
        }

        /// <summary>
        /// Goes through the gameObject property, so an unassigned field reads as inactive.
        /// </summary>
        public bool isActiveSelf
        {
            get { return (gameObject != null) ? gameObject.activeSelf : false; }
        }

        public bool activeInHierarchy
        {
            get { return (gameObject != null) ? gameObject.activeInHierarchy : false; }
        }

        public void SetActive(bool value)
        {
            if (uiInputField != null) uiInputField.gameObject.SetActive(value);
        }

        public void ActivateInputField()
        {
            if (uiInputField != null) uiInputField.ActivateInputField();
        }

        /// <summary>
        /// Returns true when the wrapper itself is null or when it exists but its uiText is
        /// unassigned; only a wrapper holding a uiText returns false.
        /// </summary>
        public static bool IsNull(UITextField uiTextField)
        {
            if (uiTextField == null) return true;
            if (uiTextField.uiText != null) return false;
            return true;
        }

    }

}
