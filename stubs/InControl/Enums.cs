// Stand-in for InControl's enums Key, Mouse, InputControlType, BindingSourceType, BindingSourceRejectionType.
namespace InControl
{
    // Names match UnityEngine.KeyCode (Key0..Key9 stand for Alpha0..Alpha9).
    public enum Key
    {
        None,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Key0, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
        F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Escape, Tab, Space, Return, Backspace, Delete, Insert, Home, End, PageUp, PageDown,
        LeftArrow, RightArrow, UpArrow, DownArrow,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt
    }

    /// <summary>
    /// Only the three main buttons here; InControl's Mouse also has movement, scroll-wheel and
    /// extra button values.
    /// </summary>
    public enum Mouse
    {
        None,
        LeftButton,
        RightButton,
        MiddleButton
    }

    public enum InputControlType
    {
        Action1, Action2, Action3, Action4,
        LeftBumper, RightBumper, Back, Start, LeftStickButton, RightStickButton,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        LeftTrigger, RightTrigger, Options, TouchPadButton, Button2,
        LeftStickLeft, LeftStickRight, LeftStickUp, LeftStickDown
    }

    public enum BindingSourceType
    {
        None,
        DeviceBindingSource,
        KeyBindingSource,
        MouseBindingSource
    }

    public enum BindingSourceRejectionType
    {
        None,
        DuplicateBindingOnAction
    }
}
