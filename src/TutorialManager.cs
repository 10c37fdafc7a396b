/*
 * Shows one-time tutorials page by page while the game is paused. ShowTutorial selects a tutorial
 * by ID, sets Time.timeScale to 0 and shows its first page, and only does so if the tutorial is
 * enabled and not yet marked seen. TutorialTap fires the animator's "Update" trigger while pages
 * remain. On the last page it resumes time, hides the panel and records the ID as seen in
 * FileBasedPrefs. ChangeText moves to the next page. English text comes from localization keys,
 * and other languages read the tutTexts array.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

[Serializable]
public class Tutorial
{
    public string tutID;
    [TextArea(2, 5)]
    public string[] tutTexts;
}

public class TutorialManager : MonoBehaviour
{
    public Text tutorialTextObj;
    public Tutorial[] tuts;
    int curTutIndex = 0;
    int curStringIndex = 0;
    public bool show;
    Animator anim;
    /// <summary>
    /// Sets the language here too, so the en-US checks below match the saved "lang" setting: 0
    /// means en-US, anything else ru-RU.
    /// </summary>
    void Awake()
    {
        anim = GetComponent<Animator>();

        var lang = FileBasedPrefs.GetInt("lang", 0);
        SmartLocalization.LanguageManager.Instance.ChangeLanguage(lang == 0 ? "en-US" : "ru-RU");

    }

    public void ShowTutorial(string tutID)
    {
        if (!show)
        {
            return;
        }
        // GetTutorial also sets curTutIndex, which every later call reads.
        if (GetTutorial(tutID))
        {
            if (FileBasedPrefs.GetInt(tutID, 0) == 0)
            {
                Time.timeScale = 0;
                anim.SetTrigger("Show");

                curStringIndex = 0;
                // English keys are "tuts_" plus the ID plus the page index; ID "move" on page 0
                // gives "tuts_move0".
                if (SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "en-US")
                {
                    tutorialTextObj.text = SmartLocalization.LanguageManager.Instance.GetTextValue("tuts_" + tuts[curTutIndex].tutID + curStringIndex);
                }
                else
                {
                    tutorialTextObj.text = tuts[curTutIndex].tutTexts[curStringIndex];

                }
            }
        }
    }

    public void ChangeText()
    {
        // No bounds check: in other languages the index must stay below tutTexts.Length, or the
        // array read throws.
        curStringIndex++;
        if (SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode == "en-US")
        {
            tutorialTextObj.text = SmartLocalization.LanguageManager.Instance.GetTextValue("tuts_" + tuts[curTutIndex].tutID + curStringIndex);
        }
        else
        {
            tutorialTextObj.text = tuts[curTutIndex].tutTexts[curStringIndex];

        }
    }

    public void TutorialTap()
    {
        // The page count comes from tutTexts.Length in every language. With three texts, taps on
        // pages 0 and 1 fire "Update", and the tap on page 2 closes the tutorial.
        if (curStringIndex < tuts[curTutIndex].tutTexts.Length - 1)
        {
            anim.SetTrigger("Update");
        }
        else
        {
            Time.timeScale = 1;
            anim.SetTrigger("Hide");
            FileBasedPrefs.SetInt(tuts[curTutIndex].tutID, 1);
        }
    }

    /// <summary>
    /// Takes an int rather than a bool; only 1 enables raycasts.
    /// </summary>
    public void UpdateRaycast(int canRaycast)
    {
        tutorialTextObj.raycastTarget = canRaycast == 1;
    }

    bool GetTutorial(string tutID)
    {
        // The first tutorial with a matching ID wins. With no match, curTutIndex keeps its old
        // value and false is returned.
        for (int i = 0; i < tuts.Length; i++)
        {
            if (tuts[i].tutID == tutID)
            {
                curTutIndex = i;
                return true;
            }
        }

        return false;
    }

}
