using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

// The settings screen: gameplay, video and input toggles kept in PlayerPrefs ("set_" + toggle
// name; auto-targeting under "autoTarget"), and the input scheme from "input" (2 = gamepad).
public class SettingsManager : MonoBehaviour
{
    public static SettingsManager Instance;

    public GameManager.InputTypes input_type;

    [Header("Main")]
    public Toggle main_autoTarget;
    public Toggle main_autoEquip;
    public Toggle main_autoGetDrop;
    public Toggle main_autoDestroy;
    public Toggle main_blood;
    public Toggle main_hidePassEffs;
    public Toggle main_targetSelection;

    [Header("Video")]
    public Toggle vid_shadows;
    public Toggle vid_otherLight;
    public Toggle vid_otherEffects;
    public Toggle vid_efDmg;
    public Toggle vid_efPoisn;

    [Header("Input")]
    public Toggle inp_showTips;

    // Prefs key and default of every toggle except auto-targeting.
    private static readonly (string key, bool def)[] toggleKeys =
    {
        ("main_autoEquip", true), ("main_autoGetDrop", true), ("main_autoDestroy", false), ("main_blood", true),
        ("main_hidePassEffs", false), ("main_targetSelection", true), ("vid_shadows", true), ("vid_otherLight", true),
        ("vid_otherEffects", true), ("vid_efDmg", true), ("vid_efPoisn", true), ("inp_showTips", true)
    };

    private Toggle[] Toggles => new[] { main_autoEquip, main_autoGetDrop, main_autoDestroy, main_blood, main_hidePassEffs, main_targetSelection,
        vid_shadows, vid_otherLight, vid_otherEffects, vid_efDmg, vid_efPoisn, inp_showTips };

    void Awake()
    {
        Instance = this;
        LoadSettings();
    }

    private void LoadSettings()
    {
        input_type = PlayerPrefs.GetInt("input", 3) == 2 ? GameManager.InputTypes.GAMEPAD : GameManager.InputTypes.PC;
        if (main_autoTarget) main_autoTarget.isOn = PlayerPrefs.GetInt("autoTarget", 0) == 1;
        Toggle[] toggles = Toggles;
        for (int i = 0; i < toggles.Length; i++)
            if (toggles[i]) toggles[i].isOn = PlayerPrefs.GetInt("set_" + toggleKeys[i].key, toggleKeys[i].def ? 1 : 0) == 1;
        if (GameManager.Instance && main_autoTarget) GameManager.Instance.autoTarget = main_autoTarget.isOn;
    }

    public void Main_OnChangeAutotarget()
    {
        PlayerPrefs.SetInt("autoTarget", main_autoTarget.isOn ? 1 : 0);
        if (GameManager.Instance) GameManager.Instance.autoTarget = main_autoTarget.isOn;
    }

    // Puts every setting back to its default in the prefs (also with no settings screen loaded).
    public static void StaticResetAllSettings()
    {
        foreach (var t in toggleKeys)
            PlayerPrefs.SetInt("set_" + t.key, t.def ? 1 : 0);
        PlayerPrefs.SetInt("autoTarget", 0);
        PlayerPrefs.SetInt("input", 3);
        PlayerPrefs.SetFloat("sound", 1f);
        PlayerPrefs.SetFloat("music", 0.65f);
        if (Instance) Instance.LoadSettings();
    }

    // Sets the language from FBP "lang" (0 English, else Russian) and relabels the settings
    // screen's texts that are named after a localisation key.
    public static void UpdateCurrentLocalization()
    {
        LanguageManager.Instance.ChangeLanguage(FileBasedPrefs.GetInt("lang", 0) == 0 ? "en-US" : "ru-RU");
        if (!Instance) return;
        foreach (Text text in Instance.GetComponentsInChildren<Text>())
            if (LanguageManager.Instance.HasKey(text.name))
                text.text = LanguageManager.Instance.GetTextValue(text.name);
    }
}
