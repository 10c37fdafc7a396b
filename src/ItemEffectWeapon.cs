/// <summary>
/// An item effect asset that carries one WeaponEffects kind.
/// </summary>
public class ItemEffectWeapon : ItemEffect
{
    public WeaponEffects effect;
}
