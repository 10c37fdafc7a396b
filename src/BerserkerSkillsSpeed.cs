/// <summary>
/// Three berserker speed-attack skills, numbered 0 to 2 in listed order.
/// </summary>
public enum BerserkerSkillsSpeed
{
    bersAtckStun,
    bersAtckDefence,
    bersAtckBloodMP
}
