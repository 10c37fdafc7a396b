// Stand-in for InControl's BindingSource, KeyBindingSource, MouseBindingSource and DeviceBindingSource: bindings read from the engine's Input.
using System;
using System.Linq;
using UnityEngine;

namespace InControl
{
    public abstract class BindingSource : IEquatable<BindingSource>
    {
        public abstract string Name { get; }
        internal abstract BindingSourceType Type { get; }
        internal abstract bool IsHeld { get; }
        internal abstract bool WentDown { get; }
        internal abstract bool WentUp { get; }
        internal virtual float Value => IsHeld ? 1 : 0;

        // "Key:W+LeftShift", "Mouse:LeftButton" or "Device:Action1": the saved form, also used for equality.
        internal abstract string Code { get; }

        internal static BindingSource Parse(string code)
        {
            string[] parts = code.Split(':');
            if (parts.Length != 2)
                return null;
            if (parts[0] == "Key")
            {
                Key[] keys = parts[1].Split('+').Select(k => Enum.TryParse(k, out Key key) ? key : Key.None).ToArray();
                return keys.Contains(Key.None) ? null : new KeyBindingSource(keys);
            }
            if (parts[0] == "Mouse" && Enum.TryParse(parts[1], out Mouse button))
                return new MouseBindingSource(button);
            if (parts[0] == "Device" && Enum.TryParse(parts[1], out InputControlType control))
                return new DeviceBindingSource(control);
            return null;
        }

        public bool Equals(BindingSource other)
        {
            return !ReferenceEquals(other, null) && Code == other.Code;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as BindingSource);
        }

        public override int GetHashCode()
        {
            return Code.GetHashCode();
        }

        public static bool operator ==(BindingSource a, BindingSource b)
        {
            return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b);
        }

        public static bool operator !=(BindingSource a, BindingSource b)
        {
            return !(a == b);
        }
    }

    public class KeyBindingSource : BindingSource
    {
        readonly Key[] keys;
        readonly KeyCode[] codes;

        public KeyBindingSource(params Key[] keys)
        {
            this.keys = keys;
            codes = keys.Select(ToKeyCode).ToArray();
        }

        internal static KeyCode ToKeyCode(Key key)
        {
            string name = key.ToString();
            if (name.Length == 4 && name.StartsWith("Key"))
                name = "Alpha" + name[3];
            return Enum.TryParse(name, out KeyCode code) ? code : default;
        }

        public override string Name => string.Join(" + ", keys);
        internal override BindingSourceType Type => BindingSourceType.KeyBindingSource;
        internal override string Code => "Key:" + string.Join("+", keys);
        internal override bool IsHeld => codes.All(Input.GetKey);
        internal override bool WentDown => IsHeld && codes.Any(Input.GetKeyDown);
        internal override bool WentUp => codes.Any(Input.GetKeyUp) && codes.All(c => Input.GetKey(c) || Input.GetKeyUp(c));
    }

    public class MouseBindingSource : BindingSource
    {
        readonly Mouse button;

        public MouseBindingSource(Mouse button)
        {
            this.button = button;
        }

        int Index => (int)button - 1;
        public override string Name => button.ToString();
        internal override BindingSourceType Type => BindingSourceType.MouseBindingSource;
        internal override string Code => "Mouse:" + button;
        internal override bool IsHeld => Input.GetMouseButton(Index);
        internal override bool WentDown => Input.GetMouseButtonDown(Index);
        internal override bool WentUp => Input.GetMouseButtonUp(Index);
    }

    public class DeviceBindingSource : BindingSource
    {
        readonly InputControlType control;

        public DeviceBindingSource(InputControlType control)
        {
            this.control = control;
        }

        InputControl Control => InputManager.ActiveDevice.GetControl(control);
        public override string Name => control.ToString();
        internal override BindingSourceType Type => BindingSourceType.DeviceBindingSource;
        internal override string Code => "Device:" + control;
        internal override bool IsHeld => Control.IsPressed;
        internal override bool WentDown => Control.WasPressed;
        internal override bool WentUp => Control.WasReleased;
        internal override float Value => Control.Value;
    }
}
