/*
 * Shows or hides two sets of control-hint objects, one for keyboard and mouse and one for gamepad,
 * based on the current settings. The static Instance lets other code call UpdateWithSettings again
 * after the settings change.
 */
using UnityEngine;

public class ControlTips : MonoBehaviour
{
    public GameObject[] tipsPC;
    public GameObject[] tipsGamepad;

    public static ControlTips Instance;

    private void Awake()
    {
        Instance = this;
    }
    // Start is called before the first frame update
    void Start()
    {
        UpdateWithSettings();
    }

    /// <summary>
    /// A set is shown only when its input type is selected, the tips toggle is on and the location
    /// is not the tutorial. With no SettingsManager, nothing is changed.
    /// </summary>
    public void UpdateWithSettings()
    {
        if (SettingsManager.Instance != null)
        {
            foreach (GameObject item in tipsPC)
            {
                item.SetActive(SettingsManager.Instance.input_type == GameManager.InputTypes.PC && SettingsManager.Instance.inp_showTips.isOn == true && GameManager.Instance.location != Locations.tutorial);
            }
            foreach (GameObject item in tipsGamepad)
            {
                item.SetActive(SettingsManager.Instance.input_type == GameManager.InputTypes.GAMEPAD && SettingsManager.Instance.inp_showTips.isOn == true && GameManager.Instance.location != Locations.tutorial);
            }
        }
    }

   
}
