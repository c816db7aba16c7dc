// Stand-in for UnityEngine.EventSystems' event data (BaseEventData, PointerEventData): plain fields.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        /// <summary>
        /// Unity's also has selectedObject; here only the system is kept.
        /// </summary>
        private readonly EventSystem m_EventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            m_EventSystem = eventSystem;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public InputButton button { get; set; }
    }
}
