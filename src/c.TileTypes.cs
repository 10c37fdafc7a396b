/*
 * Map tile kinds; WorldGrid marks only floor cells passable.
 */
namespace c
{
    public enum TileTypes { bg, wall, floor }
}
