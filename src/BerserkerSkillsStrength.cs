/// <summary>
/// Three berserker strength-attack skills, numbered 0 to 2 in listed order.
/// </summary>
public enum BerserkerSkillsStrength
{
    bersStrRotate,
    bersStrRandom,
    bersStrRangeOnce
}
