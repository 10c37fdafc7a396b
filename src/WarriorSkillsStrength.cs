/// <summary>
/// The warrior's three strength skills, SkillsDataBase slots 3-5 in this order.
/// </summary>
public enum WarriorSkillsStrength
{
    str1_Blood,
    str2_ShieldBum,
    str3_ShieldThrow
}
