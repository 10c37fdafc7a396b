/// <summary>
/// Playable classes; GameManager.charClass turns an index into a display name.
/// </summary>
public enum CharacterClasses
{
    WARRIOR,
    ARCHER,
    WIZARD,
    HUNTER,
    BERSERKER,
    NECROM
}
