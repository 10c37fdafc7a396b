// Stand-in for the Ultimate Joystick on-screen stick: the host sets horizontal/vertical (and run/stickRun) directly.
using UnityEngine;

public class UltimateJoystick : MonoBehaviour
{
    public string joystickName;
    public float horizontal;
    public float vertical;
    public bool run;
    public bool stickRun;

    public static UltimateJoystick GetUltimateJoystick(string joystickName)
    {
        foreach (UltimateJoystick joystick in FindObjectsOfType<UltimateJoystick>())
            if (joystick.joystickName == joystickName)
                return joystick;
        Debug.LogError("No UltimateJoystick named " + joystickName);
        return null;
    }

    /// <summary>
    /// Returns the field unchanged; the asset derives it from the touched stick.
    /// </summary>
    public float GetHorizontalAxis()
    {
        return horizontal;
    }

    public float GetVerticalAxis()
    {
        return vertical;
    }
}
