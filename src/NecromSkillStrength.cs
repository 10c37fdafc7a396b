/// <summary>
/// The necromancer's three strength skills, SkillsDataBase slots 3-5 in this order.
/// </summary>
public enum NecromSkillStrength
{
    necrStrSpaun,
    necrStrBlood,
    necrStrRessurection
}
