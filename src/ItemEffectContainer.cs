/*
 * Fills one icon, title and description row for an item effect, pet effect, buff or debuff. It
 * uses English text when the "lang" pref is 0 and Russian otherwise. Descriptions for item
 * effects, buffs and debuffs are format strings whose {0} receives a value.
 */
using UnityEngine;
using UnityEngine.UI;


public class ItemEffectContainer : MonoBehaviour
{
    public Image Icon;
    public Text Title;
    public Text Description;

    /// <summary>
    /// Non-artifact effects are first drawn by the two-argument overload, and then only the title
    /// is rewritten with TitleMod appended. Artifacts skip that overload and get their icon and a
    /// description formatted with their value here.
    /// </summary>
    public void Initialize( ItemEffect effect, string TitleMod )
    {
        bool isArtifact = effect is ItemEffectArtifact;
        if (!(effect is ItemEffectArtifact)) Initialize( effect, false );
        
        Title.text = (FileBasedPrefs.GetInt( "lang", 0 ) == 0 ? effect.Title_EN : effect.Title_RU) + TitleMod;

        if (isArtifact)
        {
            Icon.sprite = effect.Icon;
            Description.text = string.Format( FileBasedPrefs.GetInt( "lang", 0 ) == 0 ? effect.Descr_EN : effect.Descr_RU, ((ItemEffectArtifact)effect).value );
        }
    }

    public void Initialize(ItemEffect effect, bool multipleEffect = false)
    {
        Title.text = FileBasedPrefs.GetInt("lang", 0) == 0 ? effect.Title_EN : effect.Title_RU;

        // In either branch, the stacking note is joined to the format string before formatting. It
        // is added only when multipleEffect is false and the effect has a buff. Example: the buff
        // description "+{0} armour" with value 3 and multipleEffect false gives "+3 armour"
        // followed by a grey size-16 note line.
        if (effect.UseEffectDescription && effect.effectBuff != null)
        {
            Icon.sprite = effect.effectBuff.icon;
            Description.text = string.Format((FileBasedPrefs.GetInt("lang", 0) == 0 ? effect.effectBuff.Custom_DescrEN : effect.effectBuff.Custom_DescrRU) + (multipleEffect || effect.effectBuff == null ? "" : "\n<color=GREY><size=16>" + (FileBasedPrefs.GetInt("lang", 0) == 0 ? "Multiple item effects do not stack" : "Эффекты от нескольких предметов не суммируются") + "</size></color>"), effect.effectBuff.value);
            return;
        }

        Icon.sprite = effect.Icon;
        Description.text = string.Format((FileBasedPrefs.GetInt("lang", 0) == 0 ? effect.Descr_EN : effect.Descr_RU) + (multipleEffect || effect.effectBuff == null ? "" : "\n<color=GREY><size=16>" + (FileBasedPrefs.GetInt("lang", 0) == 0 ? "Multiple item effects do not stack" : "Эффекты от нескольких предметов не суммируются") + "</size></color>"), effect is ItemEffectArtifact ? ((ItemEffectArtifact)effect).value : 0);
    }

    public void Initialize( PetEffect effect )
    {
        Icon.sprite = effect.Icon;
        Title.text = FileBasedPrefs.GetInt( "lang", 0 ) == 0 ? effect.Title_EN : effect.Title_RU;
        Description.text = FileBasedPrefs.GetInt( "lang", 0 ) == 0 ? effect.Descr_EN : effect.Descr_RU;
    }

    public void Initialize( Buff effect )
    {
        Icon.sprite = effect.icon;
        Title.text = FileBasedPrefs.GetInt( "lang", 0 ) == 0 ? effect.Custom_TitleEN : effect.Custom_TitleRU;
        Description.text = string.Format( FileBasedPrefs.GetInt( "lang", 0 ) == 0 ? effect.Custom_DescrEN : effect.Custom_DescrRU, effect.value );
    }

    public void Initialize( Debuff effect )
    {
        Icon.sprite = effect.icon;
        Title.text = FileBasedPrefs.GetInt( "lang", 0 ) == 0 ? effect.Custom_TitleEN : effect.Custom_TitleRU;
        Description.text = string.Format( FileBasedPrefs.GetInt( "lang", 0 ) == 0 ? effect.Custom_DescrEN : effect.Custom_DescrRU, effect.value );
    }
}
