// The host's part: registers every scene builder and asset the game loads.
public static class Host
{
    public static void RegisterAll()
    {
        Prefabs.Register();
        Menus.Register();
        Dungeon.Register();
        TutorialScene.Register();
    }
}
