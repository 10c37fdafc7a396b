/// <summary>
/// Three strength skills with implicit values 0, 1 and 2 in declaration order.
/// </summary>
public enum HunterSkillsStrength
{
    huntArchRegular,
    huntArchMulti,
    huntArchStun
}
