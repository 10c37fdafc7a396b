// Stand-in for InControl's InputDevice and InputManager: one gamepad read from the engine's Input (buttons as
// KeyCode.JoystickButtonN, sticks as the axes "LeftStickX/Y" and "RightStickX/Y").
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    public class InputDevice
    {
        readonly Dictionary<InputControlType, InputControl> controls = new Dictionary<InputControlType, InputControl>();

        public TwoAxisInputControl RightStick { get; } = new TwoAxisInputControl("RightStickX", "RightStickY");

        internal InputDevice()
        {
            foreach (InputControlType type in Enum.GetValues(typeof(InputControlType)))
                controls[type] = new InputControl(type);
        }

        public InputControl GetControl(InputControlType controlType)
        {
            return controls[controlType];
        }

        internal IEnumerable<KeyValuePair<InputControlType, InputControl>> Controls => controls;

        internal void Update()
        {
            foreach (InputControl control in controls.Values)
                control.Update();
        }
    }

    public static class InputManager
    {
        /// <summary>
        /// One fixed device for the whole run; InControl switches ActiveDevice to whichever
        /// attached controller was used last.
        /// </summary>
        public static InputDevice ActiveDevice { get; } = new InputDevice();

        static InputManager()
        {
            EngineHost.FrameStarted += ActiveDevice.Update;
        }
    }
}
