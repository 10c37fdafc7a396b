/// <summary>
/// Equipment slot identifiers, one per kind of gear a character can wear.
/// </summary>
public enum EquipmentSlots
{
    Head,
    Body,
    Weapon,
    Shield,
    Bow,
    Staff,
    Arrows,
    Book
}
