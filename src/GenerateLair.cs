// A lair: one large hall holding the stairs, reached from ordinary rooms.
public class GenerateLair : Generation
{
    public void Generate()
    {
        if (!PrepareFloor())
            return;
        Room lair = AddRoom((int)Manager.width / 2, (int)Manager.height / 2);
        PlaceRooms(Manager.roomsCount);
        foreach (Room room in rooms)
            room.canBeStairs = room == lair;
        if (lair != null)
            lair.canBeStart = false;
        ConnectRooms();
        Populate();
    }
}
