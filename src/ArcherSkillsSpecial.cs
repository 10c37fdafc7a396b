// Ordered by the skill levels archSpec1..3 (stealth, explosion radius, roll speed).
public enum ArcherSkillsSpecial
{
    stealth,
    explosion,
    roll
}
