/*
 * Keeps a single manager alive in the scene, turns on Photon scene syncing and loads the world
 * scene once the local client has left a room.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;

public class MultiplayerManager : MonoBehaviourPunCallbacks
{
    public static MultiplayerManager Instance;
    string gameVersion = "1";

    void Awake()
    {
        // A later copy destroys its own game object, so the first one stays as Instance.
        if (Instance == null) Instance = this;
        else Destroy(gameObject);

        gameVersion = PlayerPrefs.GetString("version");
        // Scenes that the master client loads through PhotonNetwork are then loaded by the other
        // clients too.
        PhotonNetwork.AutomaticallySyncScene = true;
    }

    void Start()
    {
        Connect();
    }

    public override void OnConnectedToMaster()
    {
        Debug.Log("Launcher: OnConnectedToMaster()");
    }

    public override void OnDisconnected(DisconnectCause cause)
    {
        Debug.LogWarning("Launcher: OnDisconnected()");
    }

    public override void OnLeftRoom()
    {
        base.OnLeftRoom();

        Debug.LogWarning("Launcher: OnLeftRoom(); Try load Map...");

        Fading.LoadScene("world", false, true, true);
    }

    public void Connect() { }
}
