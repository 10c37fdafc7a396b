/// <summary>
/// An equippable Item with a weapon type, damage, critical chance and attack speed.
/// </summary>
public class ItemWeapon : ItemEquip
{
    public WeaponTypes weaponType;
    public float Damage;
    public float CriticalChance;
    public float SpeedAttack;
}
