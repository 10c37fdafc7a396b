/// <summary>
/// Attribute identifiers, used as a buff's targetStat.
/// </summary>
public enum CharacterStats
{
    STR,
    AGL,
    END,
    INT,
    _null
}
