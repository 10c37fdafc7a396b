/*
 * Off-hand equipment with a type (default or crossbow), item and character classes, armor, damage
 * defence, a pet buff, and both armor and weapon effect lists. Copy builds new lists for
 * characterClasses and both effect lists, so the copy can be edited on its own. ChangeQuality
 * scales only Armor, and NormalizeEffects prunes both effect lists.
 */
using System.Collections.Generic;

public class SO_ItemShield : SO_ItemEquip
{
    public enum Types
    {
        _Def,
        CrossBow
    }

    public Types type;
    public ItemsClasses itemClass;
    public CharacterClasses characterClass;
    /// <summary>
    /// Extra classes: CanGenerateItem accepts a player whose class is characterClass or is in this
    /// list.
    /// </summary>
    public List<CharacterClasses> characterClasses = new List<CharacterClasses>();
    public int Armor;
    public float DamageDefence;
    public Buff newPetsBuff;
    public List<ItemEffectArmor> effects = new List<ItemEffectArmor>();
    public List<ItemEffectWeapon> effectsWeapon = new List<ItemEffectWeapon>();

    public static SO_ItemShield Copy(SO_ItemShield item, SO_ItemShield itemOut = null)
    {
        if (itemOut == null)
            itemOut = CreateInstance<SO_ItemShield>();
        CopyEquip(item, itemOut);
        itemOut.type = item.type;
        itemOut.itemClass = item.itemClass;
        itemOut.characterClass = item.characterClass;
        itemOut.characterClasses = new List<CharacterClasses>(item.characterClasses);
        itemOut.Armor = item.Armor;
        itemOut.DamageDefence = item.DamageDefence;
        itemOut.newPetsBuff = item.newPetsBuff;
        itemOut.effects = new List<ItemEffectArmor>(item.effects);
        itemOut.effectsWeapon = new List<ItemEffectWeapon>(item.effectsWeapon);
        return itemOut;
    }

    public override void ChangeQuality(Qualities quality, bool randomMod)
    {
        base.ChangeQuality(quality, randomMod);
        Armor = (int)(Armor * QualityMod(quality, randomMod));
    }

    public override void NormalizeEffects()
    {
        Normalize(effects);
        Normalize(effectsWeapon);
    }
}
