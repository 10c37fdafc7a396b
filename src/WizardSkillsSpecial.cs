/// <summary>
/// Three special wizard skills, valued 0 to 2 in declared order.
/// </summary>
public enum WizardSkillsSpecial
{
    heal,
    inferno,
    invincibility
}
