/// <summary>
/// Shared enums for map kinds and map sizes; each size carries an explicit integer.
/// </summary>
public class Constants
{
    public enum MapTypes { CATACOMBS, PRISON, TOMB, WATERDUNG, RUINs, CRYPT, _SHOP, _AMBUSH, TUTORIAL, PALACE, _LAIR, _TREASURY, _MINIBOSS, CUSTOM_MAP }

    public enum MapSizes { tiny = 30, small = 40, medium = 50, large = 60, huge = 80 }
}
