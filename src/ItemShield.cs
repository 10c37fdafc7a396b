/// <summary>
/// An equippable Item tied to one character class.
/// </summary>
public class ItemShield : ItemEquip
{
    public CharacterClasses characterClass;
}
