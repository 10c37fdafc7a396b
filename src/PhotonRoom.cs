/*
 * Runs the room screen: on joining it copies the room's custom properties into local fields, and
 * on every join or leave it redraws the player slots, closes the room at four players and enables
 * Start only for the master client with at least two players. SelectDeep picks the starting depth
 * locally, and UpdateCustomProperties publishes it with the other copied values once a room is
 * known. StartGame stores the depth in player prefs and loads the current location's floor scene.
 * Btn_LeftRoom asks for confirmation, and LeftRoomConfirm leaves.
 */
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine.UI;
using UnityEngine;

public class PhotonRoom : MonoBehaviourPunCallbacks
{
    public static PhotonRoom Instance;

    private Player[] photonPlayers; // Будем знать кто вошел
    private Room room; // Будем знать какую комнату заходили *

    public PlayerContainer[] _PlayerContainers;
    public Sprite[] classIcons;

    public Button[] deepButtons;
    public Button StartGameButton;
    public Image ButtonLock_Color;

    void Awake()
    {
        Instance = this;
    }

    void Start()
    {
        SelectDeep(0);
        for (int i = 0; i < _PlayerContainers.Length; i++) _PlayerContainers[i].Initialize(null, null);
    }

    /// <summary>
    /// Kept as an object so it can go straight into TryGetValue and the property table; StartGame
    /// unboxes it as an int.
    /// </summary>
    private object currentDeep = 1;

    public void SelectDeep(int index)
    {
        // Index 3, for example, whitens the fourth button, greys the rest and sets depth 25; an
        // index outside 0 to 4 sets depth 1.
        for (int i = 0; i < deepButtons.Length; i++) deepButtons[i].image.color = i == index ? Color.white : Color.grey;

        switch (index)
        {
            case 0:
                currentDeep = 1;
                break;

            case 1:
                currentDeep = 5;
                break;

            case 2:
                currentDeep = 10;
                break;

            case 3:
                currentDeep = 25;
                break;

            case 4:
                currentDeep = 50;
                break;

            default:
                currentDeep = 1;
                break;
        }
    }

    private object currentLocation;
    private object password;
    private object hostGuildLvl;
    private object hostCharLvl;
    private object hostClass;
    private object minJoinLvl;

    public override void OnJoinedRoom()
    {
        // В момент, когда мы присоединились к комнате
        base.OnJoinedRoom();
        Debug.Log("JOINED");

        WorldNetworkManager.Instance.ShowProgressText("");

        photonPlayers = PhotonNetwork.PlayerList;
        room = PhotonNetwork.CurrentRoom;

        // Each key missing from the room leaves its field null, and the room's "startFloor"
        // replaces whatever depth SelectDeep set.
        Hashtable hash = room.CustomProperties;
        hash.TryGetValue("C0", out currentLocation);
        hash.TryGetValue("pass", out password);
        hash.TryGetValue("hostGuildLvl", out hostGuildLvl);
        hash.TryGetValue("hostCharLvl", out hostCharLvl);
        hash.TryGetValue("hostClass", out hostClass);
        hash.TryGetValue("minJoinLvl", out minJoinLvl);
        hash.TryGetValue("startFloor", out currentDeep);

        UpdatePlayersContainers();
    }

    public override void OnCreatedRoom()
    {
        base.OnCreatedRoom();
        Debug.Log("CREATED");
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        base.OnPlayerEnteredRoom(newPlayer);
        Debug.Log("HELLO, NEW PLAYER!");
        UpdatePlayersContainers();
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        base.OnPlayerLeftRoom(otherPlayer);
        Debug.Log("BYE, OLD PLAYER!");

        UpdatePlayersContainers();
    }

    void UpdatePlayersContainers()
    {
        photonPlayers = PhotonNetwork.PlayerList;
        Debug.Log("players: " + photonPlayers.Length);

        // The room stops taking new players at four and opens again when one leaves.
        if (PhotonNetwork.InRoom) PhotonNetwork.CurrentRoom.IsOpen = photonPlayers.Length < 4;

        StartGameButton.interactable = photonPlayers.Length >= 2 && PhotonNetwork.IsMasterClient;

        // Slot i shows player i; empty slots below MaxPlayers get the room and show as open, and
        // the rest get null and show as closed. With MaxPlayers 3 and two players, the four slots
        // read player, player, open, closed.
        for (int i = 0; i < _PlayerContainers.Length; i++)
        {
            if (photonPlayers.Length > i)
                _PlayerContainers[i].Initialize(PhotonNetwork.CurrentRoom, photonPlayers[i]);
            else
                _PlayerContainers[i].Initialize(i < PhotonNetwork.CurrentRoom.MaxPlayers ? PhotonNetwork.CurrentRoom : null, null);
        }

        // The lock turns green when the stored password is blank and red otherwise.
        ButtonLock_Color.color = string.IsNullOrWhiteSpace(password.ToString()) ? new Color(0f, 1f, 0f, 0.8f) : new Color(1f, 0f, 0f, 0.8f);
    }

    public void UpdateCustomProperties()
    {
        if (room != null)
        {
            room.SetCustomProperties(new Hashtable() { { "C0", currentLocation }, { "pass", password }, { "hostGuildLvl", hostGuildLvl }, { "hostCharLvl", hostCharLvl }, { "hostClass", hostClass }, { "minJoinLvl", minJoinLvl }, { "startFloor", currentDeep } });
        }
    }

    public void StartGame()
    {
        Debug.Log("TRY START GAME (IS MASTER: " + PhotonNetwork.IsMasterClient + ")");

        if (PhotonNetwork.IsMasterClient == false)
        {
            Debug.LogError("StartGame: Trying to Load a level but we are not the master client");
        }

        PlayerPrefs.SetInt("oldCurDeep", (int) currentDeep);
        PlayerPrefs.SetInt("curDeep", (int) currentDeep);

        WorldManager _worldManager = FindObjectOfType<WorldManager>();

        // The Endless flag is set only for an endless location and is not cleared here for other
        // locations.
        if (_worldManager.locationsList[_worldManager.locationIndex].Endless) PlayerPrefs.SetInt("Endless", 1);
        FileBasedPrefs.SetInt("CurLocation", _worldManager.locationIndex);

        GameObject.Find("ButtonNext").GetComponent<Button>().interactable = false;
        if (GameObject.Find("ButtonContinue")) GameObject.Find("ButtonContinue").GetComponent<Button>().interactable = false;

        Fading.LoadScene_Network("floor_" + _worldManager.locationsList[_worldManager.locationIndex].location, false, true);
    }

    // PUI

    public void Btn_LeftRoom()
    {
        string message;
        WorldNetworkManager.WarningTypes _warningType;

        Debug.Log("TRY LEFT ROOM");

        // Only a master client with other players present sees the longer message, which warns
        // that everyone else will be removed too; the warning type still depends on master status
        // alone.
        if (PhotonNetwork.IsMasterClient && room.PlayerCount > 1)
        {
            message = "Вы являетесь создателем этой комнаты.\nЕсли вы покинете ее - остальные игроки также будут исключены.\n\nПродолжить?";
        }
        else
        {
            message = "Покинуть эту комнату?";
        }

        _warningType = PhotonNetwork.IsMasterClient ? WorldNetworkManager.WarningTypes.LeftRoomIfMaster : WorldNetworkManager.WarningTypes.LeftRoom;

        WorldNetworkManager.Instance.ShowWarning(message, _warningType);
    }

    public void LeftRoomConfirm()
    {
        // Leaving fires OnLeftRoom, where MultiplayerManager loads the world scene.
        PhotonNetwork.LeaveRoom();
        GetComponentInChildren<PRUI_Controller>().Hide();
    }

    public void CloseRoomConfirm()
    {
    }
}
