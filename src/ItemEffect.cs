/*
 * An effect asset holding English and Russian titles, modifier titles and descriptions, an icon, a
 * buff, a path and two flags.
 */
using UnityEngine;

public class ItemEffect : ScriptableObject
{
    public string Title_EN;
    public string Title_RU;
    public string TitleMod_EN;
    public string TitleMod_RU;
    public string Descr_EN;
    public string Descr_RU;
    public Sprite Icon;
    public Buff effectBuff;
    public string path;
    public bool UseEffectDescription;
    public bool useEffectToPets;
}
