/*
 * Describes one palace room prefab. It holds the room's size, whether it may hold the player's
 * start or the stairs and where, and whether it starts hidden. It also keeps door positions per
 * side, links to neighbouring rooms, objects to switch off or on depending on which sides have
 * doors, and weighted objects to pick from. CreateCopy clones the layout data onto a fresh
 * GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.Tilemaps;

using R_Type = PalaceRoom;

[Serializable]
public class PalaceRoom : MonoBehaviour
{
    public int sizeX;
    public int sizeY;

    [Tooltip("Может ли быть стартовой комнатой, в которой начнет игрок?.")]
    public bool canBeStartRoom = true;
    public Vector2Int StartPosition = new Vector2Int(-1, -1);

    [Tooltip("Может ли комната содержать спуск на следующий этаж?.")]
    public bool canBeStairsRoom = true;
    public Vector2Int StairsPosition = new Vector2Int(-1, -1);

    [Tooltip("Является ли секретной комнатой (изначально скрытой)?")]
    public bool secretRoom = false;

    /// <summary>
    /// These flags and the disable_ and enable_ arrays are data only; no code in this class acts on
    /// them.
    /// </summary>
    public bool useDirectionDisabling;
    public bool useDirectionEnabling;

    public Generation.Room room;

    public GameObject[] disable_IfDoorNorth;
    public GameObject[] disable_IfDoorEst;
    public GameObject[] disable_IfDoorSouth;
    public GameObject[] disable_IfDoorWest;

    public GameObject[] enable_IfDoorNorth;
    public GameObject[] enable_IfDoorEst;
    public GameObject[] enable_IfDoorSouth;
    public GameObject[] enable_IfDoorWest;

    public PalaceRoom neighbr_N;
    public PalaceRoom neighbr_E;
    public PalaceRoom neighbr_S;
    public PalaceRoom neighbr_W;

    /// <summary>
    /// Minus one means no door on that side. ManualRoomChances.GetRandomItem skips rooms whose four
    /// values all stay at minus one.
    /// </summary>
    public int DoorNorth = -1;
    public int DoorEst = -1;
    public int DoorSouth = -1;
    public int DoorWest = -1;

    [Space]
    public WeightedRandom_GameObject[] ObjectsWithChance;

    /// <summary>
    /// Copies only size, room, doors and neighbour links onto a new GameObject of the room's name.
    /// The copy refers to the same neighbour instances, and every other field keeps its default.
    /// </summary>
    public R_Type CreateCopy()
    {
        var result = new GameObject(name).AddComponent<R_Type>();
        result.sizeX = this.sizeX;
        result.sizeY = this.sizeY;

        result.room = this.room;

        result.DoorNorth = this.DoorNorth;
        result.DoorEst = this.DoorEst;
        result.DoorSouth = this.DoorSouth;
        result.DoorWest = this.DoorWest;

        result.neighbr_N = this.neighbr_N;
        result.neighbr_E = this.neighbr_E;
        result.neighbr_S = this.neighbr_S;
        result.neighbr_W = this.neighbr_W;
        return result;
    }
}
