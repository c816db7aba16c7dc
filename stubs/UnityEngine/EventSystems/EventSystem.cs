// Stand-in for UnityEngine.EventSystems.EventSystem: the current system and the selected GameObject; no input module, no raycasts.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Unlike Unity's, nothing here ticks input modules each frame; selection changes only through
    /// SetSelectedGameObject.
    /// </summary>
    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> m_EventSystems = new List<EventSystem>();

        static EventSystem()
        {
            Engine.onReset += () => m_EventSystems.Clear();
        }

        public static EventSystem current
        {
            get { return m_EventSystems.Count > 0 ? m_EventSystems[0] : null; }
            set
            {
                int index = m_EventSystems.IndexOf(value);
                if (index >= 0)
                {
                    m_EventSystems.RemoveAt(index);
                    m_EventSystems.Insert(0, value);
                }
            }
        }

        private GameObject m_CurrentSelected;

        private bool m_SelectionGuard;

        public GameObject currentSelectedGameObject
        {
            get { return m_CurrentSelected; }
        }

        public void SetSelectedGameObject(GameObject selected)
        {
            SetSelectedGameObject(selected, new BaseEventData(this));
        }

        // Sends OnDeselect to the old selection and OnSelect to the new one, as Unity does.
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_SelectionGuard)
            {
                Debug.LogError("Attempting to select " + selected + " while already selecting an object.");
                return;
            }
            m_SelectionGuard = true;
            if (selected != m_CurrentSelected)
            {
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.deselectHandler);
                m_CurrentSelected = selected;
                ExecuteEvents.Execute(m_CurrentSelected, pointer, ExecuteEvents.selectHandler);
            }
            m_SelectionGuard = false;
        }

        protected virtual void OnEnable()
        {
            m_EventSystems.Add(this);
        }

        protected virtual void OnDisable()
        {
            m_EventSystems.Remove(this);
        }
    }
}
