/// <summary>
/// Eight armor effects, numbered 0 to 7 in order, _addEffect first.
/// </summary>
public enum ArmorEffect
{
    _addEffect,
    stoneForce,
    mirror,
    asceticism,
    defence_undead,
    defence_demons,
    defence_animals,
    defence_humanoid
}
