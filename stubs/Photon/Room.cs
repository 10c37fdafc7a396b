// Stand-in for Photon.Realtime.RoomInfo and Room (no network): rooms held in this process.
using System.Collections.Generic;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class RoomInfo
    {
        public string Name { get; internal set; }
        public Hashtable CustomProperties { get; } = new Hashtable();
        public bool IsOpen { get; set; } = true;
        public byte MaxPlayers { get; internal set; }
        public int PlayerCount => Players.Count;
        internal bool IsVisible = true;
        internal TypedLobby Lobby;
        internal readonly List<Player> Players = new List<Player>();
        internal string[] LobbyProperties;

        // What the lobby's room list carries, as Photon sends it: a copy holding only the properties listed for the lobby.
        internal RoomInfo ForLobby()
        {
            var info = new RoomInfo { Name = Name, IsOpen = IsOpen, MaxPlayers = MaxPlayers, IsVisible = IsVisible, Lobby = Lobby };
            info.Players.AddRange(Players);
            foreach (string key in LobbyProperties ?? new string[0])
                if (CustomProperties.TryGetValue(key, out object value))
                    info.CustomProperties[key] = value;
            return info;
        }
    }

    public class Room : RoomInfo
    {
        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            foreach (var pair in propertiesToSet)
                CustomProperties[pair.Key] = pair.Value;
            return true;
        }
    }
}
