// Stand-in for InControl's OneAxisInputControl and InputControl: one gamepad control read from the engine's Input.
using System;
using UnityEngine;

namespace InControl
{
    public abstract class OneAxisInputControl
    {
        public abstract bool IsPressed { get; }
        public abstract bool WasPressed { get; }
        public abstract bool WasReleased { get; }
        public abstract float Value { get; }
    }

    // A button reads KeyCode.JoystickButtonN (N = its InputManager button number); a stick direction reads
    // one side of Input.GetAxis("LeftStickX"/"LeftStickY") and counts as pressed beyond 0.5.
    public class InputControl : OneAxisInputControl
    {
        readonly KeyCode button;
        readonly string axis;
        readonly float sign;
        bool held, wasHeld;

        internal InputControl(InputControlType type)
        {
            switch (type)
            {
                case InputControlType.LeftStickLeft: axis = "LeftStickX"; sign = -1; break;
                case InputControlType.LeftStickRight: axis = "LeftStickX"; sign = 1; break;
                case InputControlType.LeftStickDown: axis = "LeftStickY"; sign = -1; break;
                case InputControlType.LeftStickUp: axis = "LeftStickY"; sign = 1; break;
                default: Enum.TryParse("JoystickButton" + (int)type, out button); break;
            }
        }

        public override float Value => axis == null ? (Input.GetKey(button) ? 1 : 0) : System.Math.Max(0, Input.GetAxis(axis) * sign);
        public override bool IsPressed => axis == null ? Input.GetKey(button) : Value > 0.5f;
        public override bool WasPressed => axis == null ? Input.GetKeyDown(button) : held && !wasHeld;
        public override bool WasReleased => axis == null ? Input.GetKeyUp(button) : !held && wasHeld;

        internal void Update()
        {
            wasHeld = held;
            held = IsPressed;
        }
    }
}
