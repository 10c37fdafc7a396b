/*
 * Drives a panel's show and hide animations through Animator triggers. On hiding, it can restore
 * the time scale, hide the gold and gems display and save the prefs. The show field tracks whether
 * the panel is meant to be visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


[RequireComponent(typeof(Animator))]
public class PRUI_Controller : MonoBehaviour
{
    public bool show;
    public bool saveOnClose;
    public bool changeTimeScale_Hide = true;
    // Awake runs before the first OnEnable, so the first showing keeps show set
    void Awake()
    {
        show = false;
    }

    public void OnEnable()
    {
        show = true;
        GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime; // для анимации при паузе
        GetComponent<Animator>().SetTrigger("OnEnable");
    }
    
    public void Hide()
    {
        show = false;

        GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime; // для анимации при паузе
        GetComponent<Animator>().SetTrigger("OnDisable");

        // Sets time back to normal speed; clear this flag for panels that must leave the time
        // scale as it is.
        if (changeTimeScale_Hide)
        {
            Time.timeScale = 1;
        }

        if (GameManager.Instance)
        {
            if (GameManager.Instance.showGems)
            {
                GameManager.Instance.ShowGoldAndGems(false);
            }
        }

        if (saveOnClose)
        {
            FileBasedPrefs.ManualySave();
        }
    }

    /// <summary>
    /// Waits in real seconds, so it still finishes while timeScale is 0, then restores normal
    /// speed.
    /// </summary>
    IEnumerator SetTimeToNormal()
    {
        yield return new WaitForSecondsRealtime(0.1f);
        Time.timeScale = 1;
    }
}
