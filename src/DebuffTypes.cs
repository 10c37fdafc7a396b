/// <summary>
/// Kinds of debuff, chosen through Debuff.debuffType.
/// </summary>
public enum DebuffTypes
{
    Pertification,
    Poison,
    CantRegen,
    HunterSign,
    Slowly,
    Stun,
    Bleeding,
    JustDamage_Fire,
    NecroLife,
    NecroRessurection,
    MP_Seal,
    ZombieStenchDebuff
}
