/*
 * Data asset for one buff: its type, the stat it targets, a linked debuff, an extra asset, titles
 * and descriptions in two languages, and the IEffect timing fields. The copy constructor builds an
 * instance carrying the same values as a source buff.
 */
using UnityEngine;

public class Buff : ScriptableObject, IEffect
{
    public BuffTypes buffType;
    public CharacterStats targetStat;
    public Debuff _debuffEffect;
    public ScriptableObject _customSO;
    public string Custom_TitleEN, Custom_TitleRU, Custom_DescrEN, Custom_DescrRU;

    public Sprite icon { get; set; }
    public GameObject OnUseGo { get; set; }
    public float time { get; set; }
    public float timeReal { get; set; }
    public float value { get; set; }

    // Effects without a duration are the permanent ones given by items and passives.
    public bool Passive => time == 0f;

    public Buff()
    {
    }

    /// <summary>
    /// Copies field by field. icon, OnUseGo, _debuffEffect and _customSO are references, so the
    /// copy shares those objects with the source.
    /// </summary>
    public Buff(Buff source)
    {
        buffType = source.buffType;
        targetStat = source.targetStat;
        _debuffEffect = source._debuffEffect;
        _customSO = source._customSO;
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
