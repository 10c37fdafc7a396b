/*
 * Body armour. Copy gives the copy its own effect list, ChangeQuality scales Armor, and
 * NormalizeEffects prunes null and repeated effects.
 */
using System.Collections.Generic;

public class SO_ItemBody : SO_ItemEquip
{
    public int Armor;
    public float Speed;
    public List<ItemEffectArmor> effects = new List<ItemEffectArmor>();

    public static SO_ItemBody Copy(SO_ItemBody item, SO_ItemBody itemOut = null)
    {
        if (itemOut == null)
            itemOut = CreateInstance<SO_ItemBody>();
        CopyEquip(item, itemOut);
        itemOut.Armor = item.Armor;
        itemOut.Speed = item.Speed;
        itemOut.effects = new List<ItemEffectArmor>(item.effects);
        return itemOut;
    }

    public override void ChangeQuality(Qualities quality, bool randomMod)
    {
        base.ChangeQuality(quality, randomMod);
        // The cast truncates: Armor 10 at RARE3 with the middle mod of 1.7 becomes 17.
        Armor = (int)(Armor * QualityMod(quality, randomMod));
    }

    public override void NormalizeEffects()
    {
        Normalize(effects);
    }
}
