/// <summary>
/// Three special hunter skills with implicit values 0, 1 and 2.
/// </summary>
public enum HunterSkillsSpecial
{
    huntSpecStep,
    huntSpecThrow,
    huntSpecSign
}
