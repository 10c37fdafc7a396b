/// <summary>
/// Network event codes stored as bytes: sendFloor is 0 and playerReady is 1.
/// </summary>
public enum PR_RaiseEvents : byte
{
    event_sendFloor,
    event_playerReady
}
