/// <summary>
/// The necromancer's three special skills, SkillsDataBase slots 6-8 in this order.
/// </summary>
public enum NecromSkillSpecial
{
    necrSkeletonBosic,
    necrSkeletonArcher,
    necrSkeletonZombie
}
