/// <summary>
/// The warrior's three speed skills, SkillsDataBase slots 0-2 in this order.
/// </summary>
public enum WarriorSkillsSpeed
{
    spd1_Humans,
    spd2_Undead,
    spd3_Blood
}
