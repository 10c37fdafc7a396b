/*
 * Holds the game's InControl action set as a static singleton and answers button queries for the
 * rest of the game. OnEnable builds the actions from defaults, loads any bindings saved under
 * "Bindings", and resets them once per save; SaveBindings writes them back. The static Get helpers
 * return false until an instance has been enabled and take an index into playerActions.Actions.
 * The gamepad-only checks read the active InControl device only while the last input came from a
 * device binding.
 */
using UnityEngine;
using InControl;

public class KeyBinding : MonoBehaviour
{
    public static KeyBinding Instance;
    /// <summary>
    /// Recreated on each enable and destroyed on disable, so callers should read it through
    /// Instance rather than keep a reference.
    /// </summary>
    public PlayerActions playerActions;
    private string saveData;

    private void OnEnable()
    {
        Instance = this;

        // Defaults come first, so the set has bindings even when nothing has been saved;
        // LoadBindings then applies the saved ones.
        playerActions = PlayerActions.CreateWithDefaultBindings();
        LoadBindings();

        // This runs once per save file. The first time, it clears the bindings just loaded back to
        // the defaults, saves them and sets the key so that later enables keep the player's bindings.
        if ( !FileBasedPrefs.HasKey( "resetKeys_1.23.1b" ) )
        {
            Button_RemoveBinding();
            SaveBindings();
            FileBasedPrefs.SetInt( "resetKeys_1.23.1b", 1 );
        }
    }
    private void OnDisable()
    {
        playerActions.Destroy();
    }

    public void SaveBindings()
    {
        // Save returns the bindings of the action set as a string, which is also kept in saveData.
        saveData = playerActions.Save();
        FileBasedPrefs.SetString( "Bindings", saveData );
    }

    private void LoadBindings()
    {
        // With no saved entry, the defaults from OnEnable stay.
        if (FileBasedPrefs.HasKey("Bindings"))
        {
            saveData = FileBasedPrefs.GetString("Bindings", "");
            playerActions.Load(saveData);
        }
    }

    private void OnApplicationQuit()
    {
        FileBasedPrefs.ManualySave();
    }

    public void Button_RemoveBinding()
    {
        playerActions.Reset();
    }

    /// <summary>
    /// button is an index into Actions, such as (int)AllButtons.Confirm, and an index outside the
    /// list throws. With onlyGamepad set, keyboard or mouse input makes the result false.
    /// </summary>
    public static bool GetButtonDown( int button, bool onlyGamepad = false )
    {
        if (!Instance)
            return false;

        if (onlyGamepad)
            if (Instance.playerActions.LastInputType != BindingSourceType.DeviceBindingSource)
                return false;

        return Instance.playerActions.Actions[button].WasPressed;
    }
    public static bool GetButton(int button, bool onlyGamepad = false)
    {
        if (!Instance)
            return false;

        if (onlyGamepad)
            if (Instance.playerActions.LastInputType != BindingSourceType.DeviceBindingSource)
                return false;

        return Instance.playerActions.Actions[button].IsPressed;
    }
    public static bool GetButtonUp(int button, bool onlyGamepad = false)
    {
        if (!Instance)
            return false;

        if (onlyGamepad)
            if (Instance.playerActions.LastInputType != BindingSourceType.DeviceBindingSource)
                return false;

        return Instance.playerActions.Actions[button].WasReleased;
    }
    public static bool GetButtonUp_A()
    {
        if (!Instance)
            return false;

        // True if the Confirm action was released this frame. When the last input came from a
        // device, it is also true if the device's Action1 control was released, so Action1 works
        // even when Confirm is bound elsewhere.
        if (GetButtonUp((int)AllButtons.Confirm, false))
            return true;

        if (Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InControl.InputControlType.Action1).WasReleased)
            return true;

        return false;
    }
    public static bool GetButtonDown_A()
    {
        if (!Instance)
            return false;

        if (GetButtonDown((int)AllButtons.Confirm, false))
            return true;

        if (Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl(InControl.InputControlType.Action1).WasPressed)
            return true;

        return false;
    }

    public static bool GetButtonUp_B( bool onlyGamepad = false )
    {
        if (!Instance)
            return false;

        if (onlyGamepad)
            return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl( InputControlType.Action2 ).WasReleased;

        // Because && binds tighter than ||, this is true in three cases: Escape was released;
        // Action2 was released while the last input came from a device; or Button2 was released on
        // the active device, whatever the last input type. GetButton_B and GetButtonDown_B have no
        // Button2 term.
        return Input.GetKeyUp(KeyCode.Escape) || Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl( InputControlType.Action2 ).WasReleased || InputManager.ActiveDevice.GetControl( InputControlType.Button2 ).WasReleased;
    }
    public static bool GetButton_B( bool onlyGamepad = false)
    {
        if (!Instance)
            return false;

        if (onlyGamepad)
            return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl( InputControlType.Action2 ).IsPressed;

        return Input.GetKey( KeyCode.Escape ) || Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl( InputControlType.Action2 ).IsPressed;
    }
    public static bool GetButtonDown_B( bool onlyGamepad = false)
    {
        if (!Instance)
            return false;

        if (onlyGamepad)
            return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl( InputControlType.Action2 ).WasPressed;

        return Input.GetKeyDown( KeyCode.Escape ) || Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl( InputControlType.Action2 ).WasPressed;
    }

    public static bool GetButtonUp_X( )
    {
        if (!Instance)
            return false;

        // The X and Y checks read only the device controls, so they return false for keyboard and
        // mouse input.
        return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl( InputControlType.Action3 ).WasReleased;
    }

    public static bool GetButtonUp_Y()
    {
        if (!Instance)
            return false;

        return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl( InputControlType.Action4 ).WasReleased;
    }
    public static bool GetButton_Y()
    {
        if (!Instance)
            return false;

        return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl( InputControlType.Action4 ).IsPressed;
    }
    public static bool GetButtonDown_Y()
    {
        if (!Instance)
            return false;

        return Instance.playerActions.LastInputType == BindingSourceType.DeviceBindingSource && InputManager.ActiveDevice.GetControl( InputControlType.Action4 ).WasPressed;
    }
}
