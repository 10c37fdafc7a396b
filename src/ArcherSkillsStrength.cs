/// <summary>
/// Two archer strength-attack kinds: arrowStrike is 0, stealthArchAttack 1.
/// </summary>
public enum ArcherSkillsStrength
{
    arrowStrike,
    stealthArchAttack
}
