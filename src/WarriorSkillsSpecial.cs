/// <summary>
/// The warrior's three special skills, SkillsDataBase slots 6-8 in this order.
/// </summary>
public enum WarriorSkillsSpecial
{
    spec1_block,
    spec2_getPain,
    spec3_hollowBlock
}
