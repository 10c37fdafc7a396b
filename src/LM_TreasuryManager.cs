/*
 * Shows an entry banner for the treasury after a short delay, and lets other code unlock its two
 * doors.
 */
using UnityEngine;
using System.Collections;

public class LM_TreasuryManager : MonoBehaviour
{
    public UO_Door doorLeft;
    public UO_Door doorRight;

    IEnumerator Start()
    {
        var next = "";
        Debug.Log(FileBasedPrefs.GetString("loc", ""));
        var prev = new System.Collections.Generic.List<char>(FileBasedPrefs.GetString("loc", ""));
        // Stored keys look like "floor_prison": dropping the first six characters leaves "prison",
        // which gives the lookup key "locations_prison". Keys of six characters or fewer get no
        // location prefix.
        if (!string.IsNullOrEmpty(FileBasedPrefs.GetString("loc", "")) && prev.Count > 6)
        {
            for (int k = 0; k < 6; k++)
            {
                prev.RemoveAt(0);
            }
            next = new string(prev.ToArray());
            next = SmartLocalization.LanguageManager.Instance.GetTextValue("locations_" + next);
            // The ": \n" separator is added only when a localized name came back, so the treasury
            // label never starts with a stray colon.
            if (!string.IsNullOrEmpty(next))
            {
                next += ": \n";
            }
        }
        next += SmartLocalization.LanguageManager.Instance.GetTextValue("locations__treasury");
        yield return new WaitForSeconds(1);
        print(next);
        GameManager.Instance.ShowMessage(next, GameManager.Instance.ShowLevelClearedSound);
    }

    public void OpenDoorLeft()
    {
        doorLeft.needKey = false;
    }

    public void OpenDoorRight()
    {
        doorRight.needKey = false;
    }
}
