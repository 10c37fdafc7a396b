/*
 * A weapon asset with a class, weapon type, damage range, critical chance, attack speed and weapon
 * effects. Damage rolls a fresh value on each read, Copy gives the copy its own effect list, and
 * quality scales both damage bounds by one roll.
 */
using System.Collections.Generic;
using UnityEngine;

public class SO_ItemWeapon : SO_ItemEquip
{
    public CharacterClasses characterClass;
    public WeaponTypes weaponType;
    public float _damageMin;
    public float _damageMax;
    public float CriticalChance;
    public int SpeedAttack;
    public List<ItemEffectWeapon> effects = new List<ItemEffectWeapon>();

    // A hit's weapon damage, rolled in the weapon's range.
    public float Damage
    {
        // Float Random.Range includes both ends, so with min 4 and max 8 a read can be any value
        // from 4 to 8.
        get { return Random.Range(_damageMin, _damageMax); }
    }

    public static SO_ItemWeapon Copy(SO_ItemWeapon item, SO_ItemWeapon itemOut = null)
    {
        if (itemOut == null)
            itemOut = CreateInstance<SO_ItemWeapon>();
        CopyEquip(item, itemOut);
        itemOut.characterClass = item.characterClass;
        itemOut.weaponType = item.weaponType;
        itemOut._damageMin = item._damageMin;
        itemOut._damageMax = item._damageMax;
        itemOut.CriticalChance = item.CriticalChance;
        itemOut.SpeedAttack = item.SpeedAttack;
        itemOut.effects = new List<ItemEffectWeapon>(item.effects);
        return itemOut;
    }

    public override void ChangeQuality(Qualities quality, bool randomMod)
    {
        base.ChangeQuality(quality, randomMod);
        // One mod for both bounds keeps the range in proportion: 4-8 at the UNCOMMON2 middle (1.3)
        // gives 5.2-10.4.
        float mod = QualityMod(quality, randomMod);
        _damageMin *= mod;
        _damageMax *= mod;
    }

    public override void NormalizeEffects()
    {
        Normalize(effects);
    }
}
