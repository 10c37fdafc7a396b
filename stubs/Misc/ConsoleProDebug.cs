// Stand-in for the Console Pro asset's watch window: there is no editor console to show it.
public static class ConsoleProDebug
{
    public static void Watch(string watchName, string value)
    {
    }
}
