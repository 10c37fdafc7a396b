global using Factions = c.Factions;
global using Faction = c.Factions;
