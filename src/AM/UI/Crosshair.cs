using UnityEngine;

namespace AM.UI
{
    /// <summary>
    /// The centre crosshair: Show and Hide switch _crosshair, Select and Reselect switch on the
    /// selected look, Deselect switches it off.
    /// </summary>
    public class Crosshair : MonoBehaviour
    {
        static Crosshair instance;

        public GameObject _crosshair;
        public GameObject _selected;

        /// <summary>
        /// The frame of a Show that found the crosshair already shown. A one-state interactive
        /// ends inside Interact, so the core calls Show (end of interaction) and then Hide (start)
        /// in one call; that Hide is dropped so the crosshair stays up for the next selection.
        /// </summary>
        int m_keepFrame = -1;

        void Awake()
        {
            instance = this;
        }

        public static void Show()
        {
            if (instance == null)
                return;

            if (instance._crosshair.activeSelf)
                instance.m_keepFrame = Time.frameCount;

            instance._crosshair.SetActive(true);
        }

        public static void Hide()
        {
            if (instance == null)
                return;

            if (instance.m_keepFrame == Time.frameCount)
            {
                instance.m_keepFrame = -1;
                return;
            }

            instance._crosshair.SetActive(false);
        }

        public static void Select()
        {
            if (instance != null)
                instance._selected.SetActive(true);
        }

        /// <summary>
        /// Straight from one target to another: the selected look stays on.
        /// </summary>
        public static void Reselect()
        {
            if (instance != null)
                instance._selected.SetActive(true);
        }

        public static void Deselect()
        {
            if (instance != null)
                instance._selected.SetActive(false);
        }
    }
}
