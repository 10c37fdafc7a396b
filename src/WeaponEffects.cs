/// <summary>
/// Weapon effect kinds; ItemEffectWeapon.effect holds one of them.
/// </summary>
public enum WeaponEffects
{
    _addEffect,
    destroyContainers,
    damageFire,
    damagePoison,
    damageMod_Undead,
    damageMod_Demons,
    bossKilling,
    reaper,
    pain,
    hunter,
    vamp_hp,
    vamp_mp
}
