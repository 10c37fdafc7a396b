// Stand-in for Photon.Realtime.Player (no network): the one local player of this process.
using ExitGames.Client.Photon;
using Photon.Pun;

namespace Photon.Realtime
{
    public class Player
    {
        public int ActorNumber { get; }
        public string NickName { get; set; }
        public Hashtable CustomProperties { get; } = new Hashtable();
        /// <summary>
        /// The first player in the room's list is master here. Photon names the master by the
        /// room's master client ID.
        /// </summary>
        public bool IsMasterClient => PhotonNetwork.CurrentRoom != null && PhotonNetwork.CurrentRoom.Players.Count > 0 && PhotonNetwork.CurrentRoom.Players[0] == this;

        public Player(int actorNumber)
        {
            ActorNumber = actorNumber;
        }

        public bool SetCustomProperties(Hashtable propertiesToSet)
        {
            foreach (var pair in propertiesToSet)
                CustomProperties[pair.Key] = pair.Value;
            return true;
        }
    }
}
