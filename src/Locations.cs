// Names are scene and prefs keys: "floor_" + location, FBP location (unlock) and location + "Endless".
public enum Locations
{
    tutorial,
    catacombs,
    catacombsBoss,
    crypt,
    prison,
    prisonBoss,
    tomb,
    waterDung,
    waterDungBoss,
    ruins,
    altarOfLight,
    _shop,
    _ambush,
    _treasury
}
