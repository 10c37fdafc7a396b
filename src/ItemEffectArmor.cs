/// <summary>
/// An item effect asset that adds one ArmorEffect value.
/// </summary>
public class ItemEffectArmor : ItemEffect
{
    public ArmorEffect effect;
}
