// necrSpdHealth (1) is the drain beam run by PlayerInputManager instead of Attack(45 + value).
public enum NecromSkillSpeed
{
    necrSpdDarkSphere,
    necrSpdHealth,
    necrSpdSoul
}
