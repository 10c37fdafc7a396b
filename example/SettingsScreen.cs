// The host's part for the dungeon's settings screen, on the SettingsManager object: the key
// binding rows with Save and Reset, the volume sliders, the movable attack button, the gameplay
// toggles and the gamepad hints, opened and closed by a button (GameManager's INPUT_SETTINGS state).
using UnityEngine;
using UnityEngine.UI;

public static class SettingsScreen
{
    public static void Build(GameObject settings)
    {
        SettingsManager sm = settings.GetComponent<SettingsManager>();
        GameObject screen = Kit.Obj("SettingsScreen");
        screen.AddComponent<RectTransform>();
        foreach (Toggle toggle in settings.GetComponentsInChildren<Toggle>(true))
            toggle.transform.SetParent(screen.transform);
        screen.transform.SetParent(settings.transform);
        sm.main_autoTarget.onValueChanged.AddListener(on => sm.Main_OnChangeAutotarget());

        Kit.Button("ButtonSettings", settings.transform, () =>
        {
            GameManager.Instance.ChangeState(GameManager.ScreenStates.INPUT_SETTINGS);
            screen.SetActive(true);
        });
        Button close = Kit.Button("ButtonCloseSettings", screen.transform, () =>
        {
            GameManager.Instance.ChangeState(GameManager.ScreenStates.GAME);
            screen.SetActive(false);
        });
        // The close button's hint: the gamepad's glyph with a gamepad, the key's name otherwise.
        Kit.Ui<Image>("GamepadHint", close.transform).gameObject.AddComponent<ActiveIfGamepad>();
        Kit.Ui<Text>("KeyboardHint", close.transform).gameObject.AddComponent<ActiveIfGamepad>().deactive = true;

        KeyBinding_UI keys = Kit.Ui<KeyBinding_UI>("KeyBinding_UI", screen.transform);
        keys.KeyContainer_Prefab = KeyRow();
        keys.ContainerTransform = Kit.Ui<RectTransform>("Rows", keys.transform);
        keys.VerticalScroll = Kit.Ui<Scrollbar>("VerticalScroll", keys.transform);
        Kit.Button("ButtonSaveKeys", keys.transform, () => KeyBinding.Instance.SaveBindings());
        Kit.Button("ButtonResetKeys", keys.transform, () =>
        {
            KeyBinding.Instance.Button_RemoveBinding();
            keys.Initialize();
        });

        SoundManager sound = Kit.Ui<SoundManager>("SoundManager", screen.transform);
        sound.soundSlider = Kit.Ui<Slider>("SoundSlider", sound.transform);
        sound.musicSlider = Kit.Ui<Slider>("MusicSlider", sound.transform);
        sound.soundSlider.onValueChanged.AddListener(v => sound.ChangeVolume());
        sound.musicSlider.onValueChanged.AddListener(v => sound.ChangeVolume());
        sound.sound = Kit.Clip("VolumePreview");

        UI_move attack = Kit.Button("MovableAttackButton", screen.transform, null).gameObject.AddComponent<UI_move>();
        attack.id = "butt_attack";
        attack.defaultPosition = new Vector2(1100, 150);
        attack.clampPositionMin = new Vector2(100, 100);
        attack.clampPositionMax = new Vector2(1200, 700);
        attack.moveUI = true;
        Kit.Button("ButtonResetLayout", screen.transform, attack.Reset);
        Prefabs.Serialized(screen);
    }

    // The row prefab: its title, then its three binding buttons (children 1 to 3).
    static GameObject KeyRow()
    {
        GameObject row = EngineHost.Prefab("KeyContainer");
        row.AddComponent<RectTransform>();
        KeyContainer kc = row.AddComponent<KeyContainer>();
        kc.title = Kit.Ui<Text>("Title", row.transform);
        kc.but1 = KeyButton("Key1", kc, 0);
        kc.but2 = KeyButton("Key2", kc, 1);
        kc.but3 = KeyButton("Key3", kc, 2);
        return row;
    }

    static Button KeyButton(string name, KeyContainer row, int index)
    {
        Button b = Kit.Button(name, row.transform, () => row.SetNewKey(index));
        Kit.Ui<Text>("Text", b.transform);
        return b;
    }
}
