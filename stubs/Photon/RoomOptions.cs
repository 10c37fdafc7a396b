// Stand-in for Photon.Realtime's RoomOptions, TypedLobby, LobbyType, RaiseEventOptions, ReceiverGroup, DisconnectCause.
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class RoomOptions
    {
        public Hashtable CustomRoomProperties;
        public string[] CustomRoomPropertiesForLobby;
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public byte MaxPlayers;
    }

    public enum LobbyType : byte
    {
        SqlLobby = 2
    }

    public class TypedLobby
    {
        public string Name;

        public TypedLobby(string name, LobbyType type)
        {
            Name = name;
        }
    }

    // Others: every client but the sender (none, with one client in the process); All: the sender too.
    public enum ReceiverGroup : byte
    {
        Others,
        All
    }

    public class RaiseEventOptions
    {
        public ReceiverGroup Receivers;
    }

    public enum DisconnectCause
    {
        None,
        DisconnectByClientLogic
    }
}
