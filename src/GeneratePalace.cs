/*
 * Generate asks AddRoom for one room at a time, sized by a prefab, and stops at roomsCount rooms
 * or failsMax failures. It instantiates each accepted prefab at its room and registers the pair in
 * palaceRooms. ConnectRooms then runs the Connect override, which carves each corridor and
 * records, on both rooms, the side it touches, the offset along that side and the room across it.
 * Populate places the player, stairs and mobs, and only then are the doors applied and one
 * weighted object set in each room.
 */
using System.Collections.Generic;
using UnityEngine;

// A palace built of room prefabs (PalaceRoom) taken from the PalaceRoomsCreator groups or, by
// chance, from the manual rooms. Doors and neighbours are set where corridors meet the rooms.
public class GeneratePalace : Generation
{
    public PalaceRoomsCreator roomsCreator;
    public ManualRoomChances[] manualRooms;
    [Range(0, 1)]
    public float manualRoomChance = 0.3f;

    /// <summary>
    /// Maps each placed Room to its instance, and is cleared on every Generate. SetDoor looks rooms
    /// up here, so a room must be registered before ConnectRooms runs.
    /// </summary>
    private readonly Dictionary<Room, PalaceRoom> palaceRooms = new Dictionary<Room, PalaceRoom>();

    public void Generate()
    {
        if (!PrepareFloor())
            return;
        palaceRooms.Clear();
        List<PalaceRoom> prefabs = RoomPrefabs();
        bool useManual = manualRooms != null && manualRooms.Length > 0;

        // fails grows only when AddRoom rejects a room, because the prefab is larger than the map
        // or overlaps another room.
        for (int fails = 0; rooms.Count < Manager.roomsCount && fails < Manager.failsMax;)
        {
            // A manual room is taken when manual rooms exist and either no group prefab was found
            // or the manualRoomChance roll succeeds.
            PalaceRoom prefab = useManual && (prefabs.Count == 0 || Random.value < manualRoomChance)
                ? ManualRoomChances.GetRandomItem(manualRooms)
                : prefabs[Random.Range(0, prefabs.Count)];
            Room room = AddRoom(prefab.sizeX, prefab.sizeY);
            if (room == null)
            {
                fails++;
                continue;
            }

            // The prefab's origin goes on the room's corner cell, since cell (x, y) sits at world
            // (x, y).
            PalaceRoom palaceRoom = Instantiate(prefab.gameObject, new Vector3(room.x, room.y), Quaternion.identity).GetComponent<PalaceRoom>();
            palaceRoom.room = room;
            // -1 means no corridor on that side, so ApplyDoor skips it unless Connect sets an
            // offset.
            palaceRoom.DoorNorth = palaceRoom.DoorEst = palaceRoom.DoorSouth = palaceRoom.DoorWest = -1;
            room.canBeStart = palaceRoom.canBeStartRoom && !palaceRoom.secretRoom;
            room.canBeStairs = palaceRoom.canBeStairsRoom;
            room.start = palaceRoom.StartPosition;
            room.stairs = palaceRoom.StairsPosition;
            palaceRooms[room] = palaceRoom;
        }

        ConnectRooms();
        Populate();

        // This runs after Populate so that FreeCell already knows the player, stairs and mob cells
        // and avoids them.
        foreach (KeyValuePair<Room, PalaceRoom> pair in palaceRooms)
        {
            PalaceRoom p = pair.Value;
            ApplyDoor(p, p.DoorNorth, p.disable_IfDoorNorth, p.enable_IfDoorNorth);
            ApplyDoor(p, p.DoorEst, p.disable_IfDoorEst, p.enable_IfDoorEst);
            ApplyDoor(p, p.DoorSouth, p.disable_IfDoorSouth, p.enable_IfDoorSouth);
            ApplyDoor(p, p.DoorWest, p.disable_IfDoorWest, p.enable_IfDoorWest);

            if (p.ObjectsWithChance != null && p.ObjectsWithChance.Length > 0)
            {
                WeightedRandom_GameObject item = WeightedRandom_GameObject.GetRandomItem(p.ObjectsWithChance);
                Vector2Int cell = FreeCell(pair.Key);
                if (item != null && cell.x >= 0)
                    Instantiate(item.item, new Vector3(cell.x, cell.y), Quaternion.identity, p.transform);
            }
        }
    }

    // The corridor leaves a along x (along y when in line) and enters b along y (along x when in line).
    protected override void Connect(Room a, Room b)
    {
        base.Connect(a, b);
        Vector2Int from = a.Center, to = b.Center;
        // Worked example: a at (10, 5) of size 6x4 has its centre at (13, 7), and b's centre is at
        // (20, 12). The corridor leaves a on side 1 (east) at offset 7 - 5 = 2, then climbs at x =
        // 20 into b's side 2 (south).
        if (to.x != from.x)
            SetDoor(a, to.x > from.x ? 1 : 3, from.y - a.y, b);
        else
            SetDoor(a, to.y > from.y ? 0 : 2, from.x - a.x, b);
        // When from.y > to.y, a lies above b, so the corridor comes down into b's north side (0).
        if (to.y != from.y)
            SetDoor(b, from.y > to.y ? 0 : 2, to.x - b.x, a);
        else
            SetDoor(b, from.x > to.x ? 1 : 3, to.y - b.y, a);
    }

    private void SetDoor(Room room, int side, int offset, Room other)
    {
        PalaceRoom p, neighbour;
        // Rooms that are not registered are ignored, and a missing neighbour is stored as null. A
        // later corridor on the same side overwrites both values.
        if (!palaceRooms.TryGetValue(room, out p))
            return;
        palaceRooms.TryGetValue(other, out neighbour);
        switch (side)
        {
            case 0:
                p.DoorNorth = offset;
                p.neighbr_N = neighbour;
                break;
            case 1:
                p.DoorEst = offset;
                p.neighbr_E = neighbour;
                break;
            case 2:
                p.DoorSouth = offset;
                p.neighbr_S = neighbour;
                break;
            default:
                p.DoorWest = offset;
                p.neighbr_W = neighbour;
                break;
        }
    }

    private static void ApplyDoor(PalaceRoom room, int door, GameObject[] disable, GameObject[] enable)
    {
        if (door < 0)
            return;
        // Disabling runs before enabling, so an object in both lists ends up active.
        if (room.useDirectionDisabling && disable != null)
            foreach (GameObject go in disable)
                if (go)
                    go.SetActive(false);
        if (room.useDirectionEnabling && enable != null)
            foreach (GameObject go in enable)
                if (go)
                    go.SetActive(true);
    }

    private List<PalaceRoom> RoomPrefabs()
    {
        var list = new List<PalaceRoom>();
        if (!roomsCreator)
            return list;
        // Only children that carry a PalaceRoom are kept, and missing groups are skipped.
        Transform[] groups = { roomsCreator.SmallRooms_6x4, roomsCreator.MiddleRooms6x7, roomsCreator.MiddleRooms7x7, roomsCreator.MiddleRooms7x9,
            roomsCreator.MiddleRooms8x5, roomsCreator.MiddleRooms8x6, roomsCreator.LargeRooms7x11, roomsCreator.LargeRooms9x9 };
        foreach (Transform group in groups)
            if (group)
                for (int i = 0; i < group.childCount; i++)
                    if (group.GetChild(i).GetComponent<PalaceRoom>())
                        list.Add(group.GetChild(i).GetComponent<PalaceRoom>());
        return list;
    }
}
