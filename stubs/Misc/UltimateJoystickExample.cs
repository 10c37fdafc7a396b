// Stand-in for the Ultimate Joystick example namespace: src only names it in a using directive.
namespace UltimateJoystickExample
{
    internal static class ExampleNamespace
    {
    }
}
