// Rooms joined by corridors (catacombs, prison, crypt, ruins).
public class GenerateCatacombs : Generation
{
    public void Generate()
    {
        if (!PrepareFloor())
            return;
        PlaceRooms(Manager.roomsCount);
        ConnectRooms();
        Populate();
        Invoke("UpdateSFSS", 0.1f);
    }
}
