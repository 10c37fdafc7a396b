/// <summary>
/// Custom event codes, stored as bytes.
/// </summary>
public enum CustomEvents : byte
{
    LoadedEvent
}
