/*
 * Removes the EventTrigger from its object on enable when gamepad input is not in use.
 */
using UnityEngine;

public class RemoveEventTrigger_ByPlatform : MonoBehaviour
{
    private void OnEnable()
    {
        // The && operator binds first, so the trigger is also removed whenever the saved "input"
        // pref is not 2, whatever the settings say.
        if (SettingsManager.Instance && SettingsManager.Instance.input_type != GameManager.InputTypes.GAMEPAD || PlayerPrefs.GetInt("input") != 2)
        {
            if (GetComponent<UnityEngine.EventSystems.EventTrigger>())
            {
                Destroy(GetComponent<UnityEngine.EventSystems.EventTrigger>());
            }
        }
    }
}
