/// <summary>
/// Thirteen artifact effects: seven Add ones, then six with a leading underscore.
/// </summary>
public enum ArtifactEffects
{
    AddHP,
    AddMP,
    AddDamage,
    AddSpeed_move,
    AddDropChance,
    AddStat,
    AddSpherePower,
    _DisableTeleportTraps,
    _MobsAlwaysPursuit,
    _IgnoreArmorSpeed,
    _DamageMirror,
    _Minimap,
    _ViewRange
}
