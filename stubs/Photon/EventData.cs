// Stand-in for Photon's EventData and SendOptions (no network): what RaiseEvent hands to the event receivers.
namespace ExitGames.Client.Photon
{
    public class EventData
    {
        public byte Code;
        public object CustomData { get; set; }
    }

    public struct SendOptions
    {
        public bool Reliability { get; set; }
    }
}
