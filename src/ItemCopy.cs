using UnityEngine;

public static class ItemCopy
{
    /// <summary>
    /// Используется для копирования предмета.
    /// </summary>
    /// <param name="item">Предмет для копирования.</param>
    public static ItemEquip CopyBase(ItemEquip item)
    {
        ItemEquip Item = (ItemEquip)new GameObject().AddComponent(item.GetType());

        Item.Name = item.Name;
        Item.Icon = item.Icon;
        // The base price is copied without the shop multiplier, which Price applies on reading.
        Item.Price = item.PriceNormal;
        Item.Quality = item.Quality;
        Item.EquipSlot = item.EquipSlot;

        return Item;
    }

    /// <summary>
    /// Используется для копирования предмета.
    /// </summary>
    /// <param name="item">Предмет для копирования.</param>
    public static ItemWeapon Copy(ItemWeapon item)
    {
        ItemWeapon Item = (ItemWeapon)ItemCopy.CopyBase(item);

        Item.Damage = item.Damage;
        Item.CriticalChance = item.CriticalChance;
        Item.SpeedAttack = item.SpeedAttack;

        return Item;
    }
}
