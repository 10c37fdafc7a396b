// Value 0 is the plain forward attack, which no code names. The int value is the attack index
// offset (27 + value) and the SkillsDataBase slot.
public enum HunterSkillsSpeed
{
    huntAtckBlood = 1,
    huntAtckRange
}
