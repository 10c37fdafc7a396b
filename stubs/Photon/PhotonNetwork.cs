// Stand-in for Photon PUN's PhotonNetwork (no network): the game's server held in this process; callbacks arrive at the start of the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Photon.Pun
{
    public static class PhotonNetwork
    {
        public static readonly LoadBalancingClient NetworkingClient = new LoadBalancingClient();
        public static Player LocalPlayer { get; } = new Player(1);
        public static bool AutomaticallySyncScene { get; set; }
        public static bool OfflineMode { get; set; }
        public static string GameVersion { get; set; }
        public static string CloudRegion { get; private set; }
        public static bool IsConnected { get; private set; }
        public static bool InLobby { get; private set; }
        public static TypedLobby CurrentLobby { get; private set; }
        public static Room CurrentRoom { get; private set; }
        public static bool InRoom => CurrentRoom != null;
        public static bool IsMasterClient => LocalPlayer.IsMasterClient;
        /// <summary>
        /// Keeps the room's own Players order; PUN sorts this list by actor number.
        /// </summary>
        public static Player[] PlayerList => InRoom ? CurrentRoom.Players.ToArray() : new Player[0];
        public static int CountOfPlayersInRooms => rooms.Sum(r => r.PlayerCount);

        static readonly List<Room> rooms = new List<Room>();
        static readonly List<MonoBehaviourPunCallbacks> targets = new List<MonoBehaviourPunCallbacks>();
        static readonly Queue<Action> pending = new Queue<Action>();

        internal static void AddCallbackTarget(MonoBehaviourPunCallbacks target)
        {
            if (!targets.Contains(target))
                targets.Add(target);
        }

        internal static void RemoveCallbackTarget(MonoBehaviourPunCallbacks target)
        {
            targets.Remove(target);
        }

        static void Post(Action<MonoBehaviourPunCallbacks> callback)
        {
            Post(() =>
            {
                foreach (var target in targets.ToArray())
                    callback(target);
            });
        }

        static void Post(Action action)
        {
            pending.Enqueue(action);
            EngineHost.FrameStarted -= Dispatch;
            EngineHost.FrameStarted += Dispatch;
        }

        static void Dispatch()
        {
            EngineHost.FrameStarted -= Dispatch;
            while (pending.Count > 0)
                pending.Dequeue()();
        }

        public static bool ConnectUsingSettings()
        {
            // Always the fixed region "eu"; PUN reads its server settings and may choose the best
            // region.
            return ConnectToRegion("eu");
        }

        public static bool ConnectToRegion(string region)
        {
            if (IsConnected)
                return false;
            IsConnected = true;
            CloudRegion = region;
            Post(t => t.OnConnectedToMaster());
            return true;
        }

        public static void Disconnect()
        {
            if (!IsConnected)
                return;
            if (InRoom)
                LeaveRoomState();
            InLobby = false;
            CurrentLobby = null;
            // As Photon: still connected (disconnecting) until the callback arrives.
            Post(() => IsConnected = false);
            Post(t => t.OnDisconnected(DisconnectCause.DisconnectByClientLogic));
        }

        public static bool JoinLobby(TypedLobby typedLobby)
        {
            if (!IsConnected || InRoom)
                return false;
            CurrentLobby = typedLobby;
            InLobby = true;
            Post(t => t.OnJoinedLobby());
            return true;
        }

        // Answers the rooms of that lobby whose lobby-listed properties match every "key = 'value'" of the filter (joined by AND).
        public static bool GetCustomRoomList(TypedLobby typedLobby, string sqlLobbyFilter)
        {
            if (!IsConnected)
                return false;
            var conditions = (sqlLobbyFilter ?? "").Split(new[] { " AND ", " and " }, StringSplitOptions.RemoveEmptyEntries)
                .Select(c => c.Split('=')).Where(c => c.Length == 2)
                .Select(c => (key: c[0].Trim(), value: c[1].Trim().Trim('\'', '"'))).ToList();
            List<RoomInfo> list = rooms.Where(r => r.IsVisible && r.Lobby?.Name == typedLobby.Name).Select(r => r.ForLobby())
                .Where(r => conditions.All(c => r.CustomProperties.TryGetValue(c.key, out object v) && Convert.ToString(v) == c.value))
                .ToList();
            Post(t => t.OnRoomListUpdate(list));
            return true;
        }

        public static bool CreateRoom(string roomName, RoomOptions roomOptions = null, TypedLobby typedLobby = null, string[] expectedUsers = null)
        {
            if (!IsConnected || InRoom)
                return false;
            roomName = roomName ?? Guid.NewGuid().ToString();
            // A taken name fails at once with false and a log; PUN sends the request and reports
            // the failure through OnCreateRoomFailed, which this stub never raises.
            if (rooms.Any(r => r.Name == roomName))
            {
                Debug.LogError("CreateRoom failed: a room named " + roomName + " exists.");
                return false;
            }
            roomOptions = roomOptions ?? new RoomOptions();
            var room = new Room { Name = roomName, MaxPlayers = roomOptions.MaxPlayers, IsOpen = roomOptions.IsOpen, IsVisible = roomOptions.IsVisible, Lobby = typedLobby ?? CurrentLobby, LobbyProperties = roomOptions.CustomRoomPropertiesForLobby };
            if (roomOptions.CustomRoomProperties != null)
                room.SetCustomProperties(roomOptions.CustomRoomProperties);
            rooms.Add(room);
            EnterRoom(room);
            Post(t => t.OnCreatedRoom());
            Post(t => t.OnJoinedRoom());
            return true;
        }

        public static bool JoinRoom(string roomName, string[] expectedUsers = null)
        {
            if (!IsConnected || InRoom)
                return false;
            Room room = rooms.FirstOrDefault(r => r.Name == roomName);
            // Failure likewise returns false at once instead of PUN's later OnJoinRoomFailed;
            // expectedUsers is ignored and reserves no slots.
            if (room == null || !room.IsOpen || (room.MaxPlayers > 0 && room.PlayerCount >= room.MaxPlayers))
            {
                Debug.LogError("JoinRoom failed: no open room named " + roomName + ".");
                return false;
            }
            EnterRoom(room);
            Post(t => t.OnJoinedRoom());
            return true;
        }

        // The host's part: another client enters or leaves a room, as the server tells the clients in it.
        public static void OtherPlayerEntered(RoomInfo room, Player player)
        {
            room.Players.Add(player);
            if (room == CurrentRoom)
                Post(t => t.OnPlayerEnteredRoom(player));
        }

        public static void OtherPlayerLeft(RoomInfo room, Player player)
        {
            if (room.Players.Remove(player) && room == CurrentRoom)
                Post(t => t.OnPlayerLeftRoom(player));
        }

        static void EnterRoom(Room room)
        {
            room.Players.Add(LocalPlayer);
            CurrentRoom = room;
            InLobby = false;
        }

        // Leaving goes back to the master server, as Photon does: OnLeftRoom, then OnConnectedToMaster.
        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (!InRoom)
                return false;
            LeaveRoomState();
            Post(t => t.OnConnectedToMaster());
            return true;
        }

        static void LeaveRoomState()
        {
            CurrentRoom.Players.Remove(LocalPlayer);
            CurrentRoom = null;
            Post(t => t.OnLeftRoom());
        }

        public static bool RaiseEvent(byte eventCode, object eventContent, RaiseEventOptions raiseEventOptions, SendOptions sendOptions)
        {
            if (!InRoom)
                return false;
            if (raiseEventOptions != null && raiseEventOptions.Receivers == ReceiverGroup.All)
                Post(() => NetworkingClient.Deliver(new EventData { Code = eventCode, CustomData = eventContent }));
            return true;
        }

        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            GameObject prefab = Resources.Load<GameObject>(prefabName);
            if (prefab == null)
            {
                Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder.");
                return null;
            }
            GameObject go = UnityEngine.Object.Instantiate(prefab, position, rotation);
            // Adds a PhotonView where PUN would refuse a prefab without one; the object exists
            // only locally.
            if (go.GetComponent<PhotonView>() == null)
                go.AddComponent<PhotonView>();
            return go;
        }

        public static void Destroy(GameObject targetGo)
        {
            UnityEngine.Object.Destroy(targetGo);
        }

        public static PhotonView GetPhotonView(int viewID)
        {
            return PhotonView.Find(viewID);
        }

        public static void LoadLevel(string levelName)
        {
            // Ignores AutomaticallySyncScene; PUN also loads asynchronously and, with that flag,
            // moves other clients to the master's scene.
            SceneManager.LoadScene(levelName);
        }
    }
}
