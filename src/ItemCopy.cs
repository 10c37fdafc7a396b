using UnityEngine;

public static class ItemCopy
{
    /// <summary>
    /// Используется для копирования предмета.
    /// </summary>
    /// <param name="item">Предмет для копирования.</param>
    public static ItemEquip CopyBase(ItemEquip item)
    {
        ItemEquip Item = new ItemEquip();

        Item.Name = item.Name;
        Item.Icon = item.Icon;
        // Price is read with the shop multiplier applied and stored as the copy's base price, so
        // 200 at bld_shop 2 becomes 220.
        Item.Price = item.Price;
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
