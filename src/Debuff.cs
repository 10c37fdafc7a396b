/*
 * Data asset for one debuff: its type, titles and descriptions in two languages, and the IEffect
 * timing fields. CopyEffect overwrites every field with a source's values, so a fresh instance can
 * serve as an independent copy.
 */
using UnityEngine;

public class Debuff : ScriptableObject, IEffect
{
    public DebuffTypes debuffType;
    public string Custom_TitleEN, Custom_TitleRU, Custom_DescrEN, Custom_DescrRU;

    public Sprite icon { get; set; }
    public GameObject OnUseGo { get; set; }
    public float time { get; set; }
    public float timeReal { get; set; }
    public float value { get; set; }

    /// <summary>
    /// icon and OnUseGo are copied as references, so they stay shared with the source.
    /// </summary>
    public void CopyEffect(Debuff source)
    {
        debuffType = source.debuffType;
        Custom_TitleEN = source.Custom_TitleEN;
        Custom_TitleRU = source.Custom_TitleRU;
        Custom_DescrEN = source.Custom_DescrEN;
        Custom_DescrRU = source.Custom_DescrRU;
        icon = source.icon;
        OnUseGo = source.OnUseGo;
        time = source.time;
        timeReal = source.timeReal;
        value = source.value;
    }
}
