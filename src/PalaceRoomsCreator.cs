/*
 * Inspector-only holder of a name prefix, parent transforms for each room size group and for
 * corridors, and a createChilds flag; no code here reads them.
 */
using UnityEngine;
using UnityEngine.Tilemaps;

public class PalaceRoomsCreator : MonoBehaviour
{
    public string prefix;
    public Transform SmallRooms_6x4;
    public Transform MiddleRooms6x7;
    public Transform MiddleRooms7x7;
    public Transform MiddleRooms7x9;
    public Transform MiddleRooms8x5;
    public Transform MiddleRooms8x6;
    public Transform LargeRooms7x11;
    public Transform LargeRooms9x9;
    public Transform Corridors;
    public bool createChilds;
}
