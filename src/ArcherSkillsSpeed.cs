/// <summary>
/// Two archer speed-attack kinds: regularArcherAttack is 0, speedArchNoStunAttack 1.
/// </summary>
public enum ArcherSkillsSpeed
{
    regularArcherAttack,
    speedArchNoStunAttack
}
