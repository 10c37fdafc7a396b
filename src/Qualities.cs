// Numbered from 1: saved as int, and loot value is multiplied by it (Mob.cs).
public enum Qualities
{
    COMMON1 = 1,
    UNCOMMON2,
    RARE3,
    EPIC4,
    LEGENDARY5
}
