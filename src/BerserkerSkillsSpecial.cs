/// <summary>
/// Three berserker special skills, numbered 0 to 2 in listed order.
/// </summary>
public enum BerserkerSkillsSpecial
{
    bersSpecAngry,
    bersSpecMad,
    bersSpecBloodHP
}
