/// <summary>
/// An equipment kind with no fields beyond SO_ItemEquip, so a quality change only sets Quality.
/// </summary>
public class SO_ItemAmulet : SO_ItemEquip
{
}
