/*
 * Places each arena player at one of the preset spawn points, and switches a player's faction over
 * the network when trigger events fire.
 */
using UnityEngine;
using Photon.Pun;


public class LocationManager_ArenaTestinghall : LocationManager
{
    public Vector2[] defaultPositions = new Vector2[4];

    int playerIndex = -1;


    /// <summary>
    /// Online the index is the local actor number; offline it is a random 0 to 3, since
    /// Random.Range excludes the int maximum.
    /// </summary>
    void InitialitePlayerIndex()
    {
        if (PhotonNetwork.IsConnected)
        {
            playerIndex = PhotonNetwork.LocalPlayer.ActorNumber;
        }
        else
        {
            playerIndex = Random.Range(0, 4);
        }
    }

    public override void OnPlayerInstanced(GameObject Player)
    {
        if (playerIndex == -1)
        {
            InitialitePlayerIndex();
        }



        // The modulo wraps large indices: actor 5 with four positions spawns at index 1.
        Player.transform.position = defaultPositions[playerIndex % defaultPositions.Length];

        Debug.Log("Player " + Player.name + " added!");
    }

    public void OnTriggerEvent_ChangePlayerToAngry(GameObject player)
    {
        if (player.GetComponent<Character>() && PhotonNetwork.IsConnected)
        {

            // The player index doubles as the faction value. The RPC runs on every client, and
            // nothing happens offline.
            player.GetComponent<Character>().photonView.RPC("ChangeFaction", RpcTarget.All, (c.Factions)playerIndex);
        }
    }

    public void OnTriggerEvent_ChangePlayerToFriendly(GameObject player)
    {
        if (player.GetComponent<Character>() && PhotonNetwork.IsConnected)
        {
            player.GetComponent<Character>().photonView.RPC("ChangeFaction", RpcTarget.All, c.Factions.Human);
        }
    }
}
