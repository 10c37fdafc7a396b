// The host's part: builds in code what the engine's scenes and prefabs would hold.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Kit
{
    // An object that stays inactive until Live() so its fields can be filled before Awake.
    public static GameObject Obj(string name, Transform parent = null, string tag = null)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        if (parent) go.transform.SetParent(parent);
        if (tag != null) go.tag = tag;
        return go;
    }

    public static GameObject Live(GameObject go)
    {
        go.SetActive(true);
        return go;
    }

    // A prefab asset registered with Resources under its name; its components get no messages.
    public static GameObject Prefab(string name, string tag = null)
    {
        GameObject go = EngineHost.Prefab(name);
        if (tag != null) go.tag = tag;
        Resources.Register(name, go);
        return go;
    }

    // A UI widget on its own active object.
    public static T Ui<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent) go.transform.SetParent(parent);
        go.AddComponent<RectTransform>();
        return go.AddComponent<T>();
    }

    public static Button Button(string name, Transform parent, Action onClick)
    {
        Button b = Ui<Button>(name, parent);
        b.gameObject.AddComponent<Image>();
        if (onClick != null) b.onClick.AddListener(() => onClick());
        return b;
    }

    // A PRUI panel's animations: the close clip ends by hiding the panel.
    public static readonly RuntimeAnimatorController PanelClips = PanelAnimations();

    static RuntimeAnimatorController PanelAnimations()
    {
        AnimationClip close = new AnimationClip { name = "OnDisable" };
        close.SetCurve("", typeof(GameObject), "m_IsActive", new AnimationCurve(new Keyframe(0.15f, 0f)));
        return new RuntimeAnimatorController { animationClips = new[] { close } };
    }

    public static Sprite Sprite(string name) => new Sprite { name = name };
    public static AudioClip Clip(string name) => new AudioClip { name = name };
}
