/// <summary>
/// Ring equipment adding no fields, so a quality change only sets Quality.
/// </summary>
public class SO_ItemRing : SO_ItemEquip
{
}
