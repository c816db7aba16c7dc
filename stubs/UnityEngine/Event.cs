// Stand-in for IMGUI's Event: the key events a frame's OnGUI sees (one Repaint when there are none).
namespace UnityEngine
{
    /// <summary>
    /// The values match Unity's, but MouseMove, MouseDrag, ScrollWheel and the later event types
    /// are left out.
    /// </summary>
    public enum EventType
    {
        MouseDown = 0,
        MouseUp = 1,
        KeyDown = 4,
        KeyUp = 5,
        Repaint = 7,
        Layout = 8
    }

    public sealed class Event
    {
        public Event()
        {
            type = EventType.Repaint;
        }

        internal Event(KeyCode key, bool shiftHeld)
        {
            type = EventType.KeyDown;
            keyCode = key;
            shift = shiftHeld || key == KeyCode.LeftShift || key == KeyCode.RightShift;
        }

        public static Event current { get; set; }

        public EventType type { get; set; }
        public KeyCode keyCode { get; set; }
        public bool shift { get; set; }

        public bool isKey
        {
            get { return type == EventType.KeyDown || type == EventType.KeyUp; }
        }
    }
}
