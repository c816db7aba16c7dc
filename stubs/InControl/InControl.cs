// Stand-in for InControl (gamepad input): one active device whose controls the host or a test sets with SetValue; all zero by default.
using UnityEngine;

namespace InControl
{
    public class OneAxisInputControl
    {
        // A value set during frame N is seen from frame N+1, as InControl samples devices at the
        // start of each frame. previousValue is what frames up to setFrame see.
        private float currentValue;
        private float previousValue;
        private int setFrame = -1;

        private float ValueAt(int frame)
        {
            return frame > setFrame ? currentValue : previousValue;
        }

        public float Value
        {
            get { return ValueAt(Time.frameCount); }
        }

        public bool IsPressed
        {
            get { return Value != 0f; }
        }

        public bool WasPressed
        {
            get { return IsPressed && ValueAt(Time.frameCount - 1) == 0f; }
        }

        // Stand-in only: sets the control's raw value (1 or 0 for a button, -1 .. 1 for an axis).
        public void SetValue(float value)
        {
            int frame = Time.frameCount;
            if (frame != setFrame)
            {
                previousValue = ValueAt(frame);
                setFrame = frame;
            }
            currentValue = value;
        }

        internal void Clear()
        {
            currentValue = 0f;
            previousValue = 0f;
            setFrame = -1;
        }

        public static implicit operator bool(OneAxisInputControl control)
        {
            return control.IsPressed;
        }

        public static implicit operator float(OneAxisInputControl control)
        {
            return control.Value;
        }
    }

    public class InputControl : OneAxisInputControl
    {
    }

    public class InputDevice
    {
        public OneAxisInputControl LeftStickX { get; } = new OneAxisInputControl();
        public OneAxisInputControl LeftStickY { get; } = new OneAxisInputControl();
        public OneAxisInputControl RightStickX { get; } = new OneAxisInputControl();
        public OneAxisInputControl RightStickY { get; } = new OneAxisInputControl();
        public InputControl LeftStickButton { get; } = new InputControl();
        public InputControl RightStickButton { get; } = new InputControl();
        public InputControl Action1 { get; } = new InputControl();
        public InputControl Action2 { get; } = new InputControl();
        public InputControl Action3 { get; } = new InputControl();
        public InputControl DPadUp { get; } = new InputControl();
        public InputControl DPadDown { get; } = new InputControl();
        public InputControl DPadLeft { get; } = new InputControl();
        public InputControl DPadRight { get; } = new InputControl();
        public InputControl Command { get; } = new InputControl();

        public bool MenuWasPressed
        {
            get { return Command.WasPressed; }
        }

        internal void Clear()
        {
            foreach (OneAxisInputControl control in new OneAxisInputControl[]
            {
                LeftStickX, LeftStickY, RightStickX, RightStickY, LeftStickButton, RightStickButton,
                Action1, Action2, Action3, DPadUp, DPadDown, DPadLeft, DPadRight, Command
            })
            {
                control.Clear();
            }
        }
    }

    public static class InputManager
    {
        private static readonly InputDevice device = new InputDevice();

        static InputManager()
        {
            Engine.onReset += () => device.Clear();
        }

        // Never null: the one device is always there, idle until a control is set.
        public static InputDevice ActiveDevice
        {
            get { return device; }
        }
    }
}
