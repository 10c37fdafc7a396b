/*
 * Sets up the main menu and sends the player on to the next scene. On a first visit, when no
 * MusicController exists, Start records the screen resolution, spawns the camera prefab, resets
 * timers and may try social sign-in; otherwise it re-initialises the existing MusicController. It
 * then runs save adjustments guarded by flag keys. Next it either shows the resume-dungeon prompt
 * or calls LoadNormal. LoadNormal resets per-run prefs and goes to the base scene, or shows the
 * language picker. Picking a language leads to the base scene or to the input choice, which starts
 * a new game through NewGameStart. Settings are split between PlayerPrefs and FileBasedPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MainMenuManager : MonoBehaviour
{
    public bool ULTIMATE;
    public GameObject CAMERA;
    public Animator LangChange;
    public GameObject LoadWarning;
    public GameObject LoadDungWarn;
    public GameObject CheckInput;
    public GameObject def_Lang, def_input;
    private SavingDataClass data;
    /// <summary>
    /// Only LoadCompleteCoroutine reads this flag; it chooses between cloud and local loading.
    /// </summary>
    private bool loadFromCloud = true;

    private void Start()
    {
        ShowLoadWarning(false);
        LoadDungWarn.SetActive(false);

        FileBasedPrefs.SetInt("Ultimate", ULTIMATE ? 1 : 0);

        if (!FindObjectOfType<MusicController>())
        {
            PlayerPrefs.SetInt("needSync", 0);
            PlayerPrefs.SetInt("defRes_X", Screen.currentResolution.width);
            PlayerPrefs.SetInt("defRes_Y", Screen.currentResolution.height);

            Instantiate(CAMERA);

            FileBasedPrefs.SetFloat("lastRecipeTime", 0);
            PlayerPrefs.SetFloat("leg_time", 0);
            PlayerPrefs.SetFloat("ep_time", 0);

            try
            {
                // Sign-in runs only while "set_logToGpgs" is 1 (the default) and the user is not
                // yet authenticated. The callback ignores the result. If the call throws, the pref
                // is set to 0 so later starts skip it.
                if (PlayerPrefs.GetInt("set_logToGpgs", 1) == 1 && !Social.localUser.authenticated)
                    Social.localUser.Authenticate(authenticated => { });
            }
            catch
            {
                PlayerPrefs.SetInt("set_logToGpgs", 0);
            }
        }
        else FindObjectOfType<MusicController>().Init();

        MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.MAIN_MENU);

        // Removes any leftover Player-tagged object so the menu scene has no player in it.
        if (GameObject.FindGameObjectWithTag("Player")) Destroy(GameObject.FindGameObjectWithTag("Player").gameObject);

        SmartLocalization.LanguageManager.Instance.ChangeLanguage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "en-US" : "ru-RU");

        #region "Fixes"
        // Each block below runs once per save and then sets its own flag key. This one covers six
        // character slots and every pet. Where a slot owns a pet, it copies the pet's global _hp
        // and _dmg into slot-specific keys. It also refunds speed points: an _spd of 3 adds 3+2+1
        // = 6 to that slot's curPoints.
        if (FileBasedPrefs.GetInt("resetPets1.24", 0) == 0)
        {
            for (int i = 0; i < 6; i++)
                for (int j = 0; j < (int)PetsDB.Pets._MAX; j++)
                {
                    if (FileBasedPrefs.GetInt(((PetsDB.Pets)j).ToString() + i, 0) != 0)
                    {
                        FileBasedPrefs.SetInt(((PetsDB.Pets)j).ToString() + i.ToString() + "_hp", FileBasedPrefs.GetInt((PetsDB.Pets)j + "_hp", 0));
                        FileBasedPrefs.SetInt(((PetsDB.Pets)j).ToString() + i.ToString() + "_dmg", FileBasedPrefs.GetInt((PetsDB.Pets)j + "_dmg", 0));
                        if (FileBasedPrefs.GetInt((PetsDB.Pets)j + "_spd", 0) > 0)
                        {
                            for (int p = FileBasedPrefs.GetInt((PetsDB.Pets)j + "_spd", 0); p > 0; p--)
                            {
                                FileBasedPrefs.SetInt("curPoints" + i, FileBasedPrefs.GetInt("curPoints" + i, 0) + p);
                            }
                        }
                    }
                }

            FileBasedPrefs.SetInt("resetPets1.24", 1);
        }

        if (FileBasedPrefs.GetInt("resetGhostBoss1.24.2", 0) == 0)
        {
            // A GhostBoss value above 15 is cut back to 5; values of 15 or less are kept.
            if (FileBasedPrefs.GetInt("GhostBoss", 0) > 15)
            {
                FileBasedPrefs.SetInt("GhostBoss", 5);
            }
            FileBasedPrefs.SetInt("resetGhostBoss1.24.2", 1);
        }

        if (FileBasedPrefs.GetInt("autoVeteransBuild1.26", 0) == 0)
        {
            // Saves that already have a base receive bld_veterans set to 2.
            if (FileBasedPrefs.HasKey("bld_base"))
            {
                FileBasedPrefs.SetInt("bld_veterans", 2);
            }
            FileBasedPrefs.SetInt("autoVeteransBuild1.26", 1);
        }
        #endregion

        // The resume prompt appears only when a base exists, NeedLoading is 1 and the Ultimate
        // flag (written from ULTIMATE above) is 1.
        if (FileBasedPrefs.HasKey("bld_base") && FileBasedPrefs.GetInt("NeedLoading", 0) == 1 && FileBasedPrefs.GetInt("Ultimate", 0) == 1)
        {
            LoadDungWarn.SetActive(true);
        }
        else LoadNormal();

        CheckInput.GetComponent<Animator>().SetBool("Show", false);
        CheckInput.SetActive(false);

    }

    /// <summary>
    /// Stores non-null save data in the data field. An exception is logged and treated as having no
    /// local save.
    /// </summary>
    public bool HasLocalSave()
    {
        try
        {
            var dat = SavingData.GetDATA;
            if (dat != null)
            {
                data = dat;
            }
            return dat != null;
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e);
            return false;
        }

    }

    private void LoadNormal()
    {
        // Clears per-run state before leaving the menu: depth goes back to 1, floors and gems go
        // to 0, and prevLocation is removed.
        PlayerPrefs.SetInt("curGems", 0);
        PlayerPrefs.SetInt("NewItem", 0);
        FileBasedPrefs.SetInt("clearsList", 0);

        PlayerPrefs.SetInt("curDeep", 1);
        FileBasedPrefs.SetInt("clearFloors", 0);

        PlayerPrefs.SetInt("newDungeon", 0);
        FileBasedPrefs.SetInt("realDeep", 0);
        PlayerPrefs.DeleteKey("prevLocation");

        if (FileBasedPrefs.GetInt("bld_base", 0) > 0)
        {
            Fading.LoadScene("base", true, true, true);
        }
        else
        {
            // A save with no base shows the language picker. It selects the default button so a
            // keyboard or gamepad can navigate it.
            LangChange.SetBool("Show", true);
            EventSystem.current.SetSelectedGameObject(def_Lang);
        }
    }

    public void LoadDungConfirm()
    {
        // prevLocation is read before the scene load and written back afterwards, so it keeps the
        // value it had before the call.
        string prevLoc = PlayerPrefs.GetString("prevLocation", "");
        Debug.Log("loc: " + FileBasedPrefs.GetString("loc", ""));
        Debug.Log("prevLoc: " + prevLoc);
        Fading.LoadScene(FileBasedPrefs.GetString("loc", ""), false, true, false);
        PlayerPrefs.SetString("prevLocation", prevLoc);
        Debug.Log("new prevLoc: " + PlayerPrefs.GetString("prevLocation"));
    }

    public void LoadDungCancel()
    {
        LoadDungWarn.SetActive(false);
        // NeedLoading is cleared so the prompt is not offered again, then the normal path runs.
        FileBasedPrefs.SetInt("NeedLoading", 0);
        LoadNormal();
    }

    public void ButtonSkipTutorial()
    {
        FileBasedPrefs.SetInt("tutorialCheck", 1);
        Fading.LoadScene("base", false, false, true);
    }

    public void ButtonStartTutorial()
    {
        PlayerPrefs.SetInt("Endless", 0);
        FileBasedPrefs.SetInt("tutorialCheck", 1);
        Fading.LoadScene("_tutorial_light", false, true, true);
    }

    public void ShowLoadWarning(bool show)
    {
        LoadWarning.SetActive(show);
    }

    public void LoadComplete()
    {
        Button[] buttons = LoadWarning.GetComponentsInChildren<Button>();
        // Buttons are disabled so repeated presses cannot start a second load.
        foreach (Button button in buttons) button.interactable = false;

        SavingData SD = Resources.Load("Save") as SavingData;
        SD.LoadData();

        Fading.LoadScene("mainMenu", true, false, true);
    }

    /// <summary>
    /// Reports true to the callback when a web request completes without an error, and false
    /// otherwise.
    /// </summary>
    private IEnumerator checkInternetConnection(System.Action<bool> action)
    {
        {
            WWW www = new WWW("http://google.com");
            yield return www;
            if (www.error != null)
            {
                action(false);
            }
            else
            {
                action(true);
            }
        }
    }

    #region "Неудачный опыт загрузки с облака Google"

    private IEnumerator LoadCompleteCoroutine()
    {
        SavingData SD = Resources.Load("Save") as SavingData;
        if (loadFromCloud)
        {
            SD.LoadDataCloud(true);
            // Polls every 0.05 s of real time with no timeout, until the save reports that its
            // cloud data has loaded.
            while (!SD.isCloudDataLoaded)
            {
                yield return new WaitForSecondsRealtime(0.05f);
            }
        }
        else SD.LoadData();
        FileBasedPrefs.SetInt("loadAds", 1);
        FileBasedPrefs.SetInt("dirArrow", 1);
        Fading.LoadScene("base", false, false, true);
    }

    #endregion "Неудачный опыт загрузки с облака Google"

    private void Update()
    {
        // Confirm is checked before Cancel, and each returns early, so at most one handler runs
        // per frame.
        if (LoadDungWarn.activeInHierarchy && KeyBinding.Instance && KeyBinding.Instance.playerActions.Confirm.WasPressed) { LoadDungConfirm(); return; }
        if (LoadDungWarn.activeInHierarchy && KeyBinding.Instance && KeyBinding.Instance.playerActions.Cancel.WasPressed) { LoadDungCancel(); return; }
    }

    public void LangButton(int index)
    {
        FileBasedPrefs.SetInt("lang", index);
        SmartLocalization.LanguageManager.Instance.ChangeLanguage(index == 0 ? "en-US" : "ru-RU");
        LangChange.SetBool("Show", false);

        FileBasedPrefs.SetInt("Autosave", 1);

        // After the language is stored and applied, the next step depends on the save. A save with
        // a base goes to the base scene. Otherwise the input-choice panel opens and each
        // SimpleTextLanguage text is refreshed into the new language.
        SettingsManager.UpdateCurrentLocalization();

        if (FileBasedPrefs.HasKey("bld_base"))
        {
            Fading.LoadScene("base", false, false, true);
        }
        else
        {
            CheckInput.SetActive(true);
            CheckInput.GetComponent<Animator>().SetBool("Show", true);
            SimpleTextLanguage[] texts = FindObjectsOfType<SimpleTextLanguage>();
            foreach (var text in texts)
                text.ChangeLanguage();
            EventSystem.current.SetSelectedGameObject(def_input);
        }
    }

    public void NewGameButton()
    {
        FileBasedPrefs.SetInt("Autosave", 0);
        NewGameStart();
    }


    public void ChoseInputButton(int i)
    {
        SettingsManager.StaticResetAllSettings();
        FileBasedPrefs.SetInt("Autosave", 0);
        // An i of 1 selects auto-targeting with input mode 2. Any other value turns auto-targeting
        // off and uses input mode 3.
        if (i == 1)
        {
            PlayerPrefs.SetInt("autoTarget", 1);
            PlayerPrefs.SetInt("input", 2);
        }
        else
        {
            PlayerPrefs.SetInt("autoTarget", 0);
            PlayerPrefs.SetInt("input", 3);
        }

        {
            CheckInput.GetComponent<Animator>().SetBool("Show", false);
            // Settings were already reset above, so resetSettings is false here. That way the
            // input values just written are not followed by a second reset.
            NewGameStart(false);
        }
    }

    public void NewGameStart(bool resetSettings = true)
    {
        if(resetSettings)
            SettingsManager.StaticResetAllSettings();
        // Seeds a new save with starting buildings, the catacombs and 50 gems, then opens the
        // tutorial scene.
        FileBasedPrefs.SetInt("bld_war", 1);
        FileBasedPrefs.SetInt("bld_base", 1);
        FileBasedPrefs.SetInt("catacombs", 1);

        PlayerPrefs.SetInt("dirArrow", 1);

        FileBasedPrefs.SetInt("gems", 50);

        // The stored date is one year before now, taken from the local clock.
        PlayerPrefs.SetInt("year", System.DateTime.Now.Year - 1);
        PlayerPrefs.SetInt("month", System.DateTime.Now.Month);
        PlayerPrefs.SetInt("day", System.DateTime.Now.Day);
        PlayerPrefs.SetInt("hour", System.DateTime.Now.Hour);

        FileBasedPrefs.SetInt("invite", -1);

        FileBasedPrefs.SetInt("tutorialCheck", 1);

        Fading.LoadScene("_tutorial_light", false, true, true);
    }
}
