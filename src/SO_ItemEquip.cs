using System.Collections.Generic;
using UnityEngine;

public class SO_ItemEquip : SO_Item
{
    public enum Genders
    {
        He,
        She,
        It
    }

    public static Color rare1_color = new Color(1f, 0.5f, 0f);
    public static Color rare2_color = new Color(0.75f, 0.12f, 0f);
    public static Color rare3_color = new Color(0.6f, 0f, 0.7f);
    public static Color rare4_color = new Color(0.6f, 0.75f, 0f);

    // Stat multiplier ranges per quality, as ItemBody scales armor: x1.2-1.4, x1.6-1.8, x2-2.5, x3-4.
    static readonly float[] modMin = { 0f, 0.2f, 0.6f, 1f, 2f };
    static readonly float[] modMax = { 0f, 0.4f, 0.8f, 1.5f, 3f };

    public bool canBeRare;
    public EquipmentSlots EquipSlot;
    public Sprite EquipSprite;
    public Genders gender;
    public Qualities Quality = Qualities.COMMON1;
    public bool useRandomQuality = true;

    // Sets the quality; the kinds scale their stats from the current values by QualityMod.
    public virtual void ChangeQuality(Qualities quality, bool randomMod)
    {
        Quality = quality;
    }

    // randomMod rolls within the range; otherwise its middle is used (saved items only keep the quality).
    protected static float QualityMod(Qualities quality, bool randomMod)
    {
        int i = (int)quality - 1;
        return 1 + (randomMod ? Random.Range(modMin[i], modMax[i]) : (modMin[i] + modMax[i]) / 2f);
    }

    // Rolls a quality once for an item that can be rare: 60% common, 25% uncommon, 10% rare, 4% epic, 1% legendary.
    public static void RandomQuality(SO_ItemEquip item)
    {
        if (!item.canBeRare || !item.useRandomQuality)
            return;
        float roll = Random.value;
        Qualities quality = roll < 0.01f ? Qualities.LEGENDARY5
            : roll < 0.05f ? Qualities.EPIC4
            : roll < 0.15f ? Qualities.RARE3
            : roll < 0.4f ? Qualities.UNCOMMON2
            : Qualities.COMMON1;
        item.ChangeQuality(quality, true);
        item.useRandomQuality = false;
    }

    // Drops empty and repeated effects (a loaded item holds its asset's effects plus the saved ones).
    public virtual void NormalizeEffects()
    {
    }

    protected static void Normalize<T>(List<T> effects) where T : ItemEffect
    {
        for (int i = effects.Count - 1; i >= 0; i--)
        {
            ItemEffect effect = effects[i];
            if (effect == null || effects.IndexOf(effects[i]) < i)
                effects.RemoveAt(i);
        }
    }

    protected static void CopyEquip(SO_ItemEquip item, SO_ItemEquip itemOut)
    {
        SO_Item.Copy(item, itemOut);
        itemOut.canBeRare = item.canBeRare;
        itemOut.EquipSlot = item.EquipSlot;
        itemOut.EquipSprite = item.EquipSprite;
        itemOut.gender = item.gender;
        itemOut.Quality = item.Quality;
        itemOut.useRandomQuality = item.useRandomQuality;
    }
}
