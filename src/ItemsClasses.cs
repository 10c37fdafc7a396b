/// <summary>
/// Two item classes, normal and alternative; SO_ItemShield.itemClass holds one.
/// </summary>
public enum ItemsClasses
{
    Normal,
    Alternative
}
