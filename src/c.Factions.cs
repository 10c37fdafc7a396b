namespace c
{
    // The player's side is Human: characters hire and trade only as Human, the arena turns a player
    // back to friendly with Human, and pets, summons and calmed mobs join it. PLAYER, Player and
    // Friendly name that side. The arena turns each player hostile as (Factions)playerIndex.
    public enum Factions
    {
        Human,
        Peaceful,
        Monster,
        _NoFaction,
        Undead,
        Demons,
        PLAYER = Human,
        Player = Human,
        Friendly = Human
    }
}
