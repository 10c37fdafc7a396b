/*
 * Head armour with Armor, two FOW values and armor effects. Copy carries all of them along with
 * the SO_ItemEquip fields into a new effect list, and a quality change scales only Armor.
 */
using System.Collections.Generic;

public class SO_ItemHead : SO_ItemEquip
{
    public int Armor;
    public float FOW_main;
    public float FOW_mod;
    public List<ItemEffectArmor> effects = new List<ItemEffectArmor>();

    public static SO_ItemHead Copy(SO_ItemHead item, SO_ItemHead itemOut = null)
    {
        if (itemOut == null)
            itemOut = CreateInstance<SO_ItemHead>();
        CopyEquip(item, itemOut);
        itemOut.Armor = item.Armor;
        itemOut.FOW_main = item.FOW_main;
        itemOut.FOW_mod = item.FOW_mod;
        itemOut.effects = new List<ItemEffectArmor>(item.effects);
        return itemOut;
    }

    public override void ChangeQuality(Qualities quality, bool randomMod)
    {
        base.ChangeQuality(quality, randomMod);
        // Repeated calls compound: Armor 10 taken to EPIC4 twice (mod 2.25) gives 22, then 49.
        Armor = (int)(Armor * QualityMod(quality, randomMod));
    }

    public override void NormalizeEffects()
    {
        Normalize(effects);
    }
}
