/*
 * Drives the online lobby screens on top of Photon PUN. Connecting leads through
 * OnConnectedToMaster to a SQL lobby named after the current location. OnJoinedLobby then
 * publishes player properties, and ShowRooms requests a filtered room list that RedrawRoomsList
 * turns into RoomContainer rows. A region change disconnects first and reconnects from
 * OnDisconnected using shouldChangeRegion and nextRegion, while initialized blocks changes until
 * the lobby is joined. Progress text doubles as a 25 second timeout, and useDebug gates both it
 * and warnings.
 */
using Photon.Realtime;
using Photon.Pun;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WorldNetworkManager : MonoBehaviourPunCallbacks{

    public static WorldNetworkManager Instance;
    WorldManager WManager;


    /// <summary>
    /// Maps the dropdown label to the Photon region code; DD_ChangeRegion recovers the key from the
    /// option text.
    /// </summary>
    Dictionary<string, string> Regions = new Dictionary<string, string>() {
        { "Asia", "asia" },
        { "Australia", "au" },
        { "Canada", "cae" },
        { "Chinese", "cn" },
        { "Europe", "eu" },
        { "India", "in" },
        { "Japan", "jp" },
        { "Russia", "ru" },
        { "Russia, East", "rue" },
        { "South America", "sa" },
        { "South Korea", "kr" },
        { "USA, East", "us" },
        { "USA, West", "usw" }
    };
    /// <summary>
    /// Maps each region code to a dropdown position, filled in the same pass that builds the
    /// options so each code points at its own entry.
    /// </summary>
    Dictionary<string, int> RegionsIndex;
    /// <summary>
    /// While false, ShowProgressText shows nothing and ShowWarning ignores calls;
    /// CanMannualConnect_Coroutine clears it until a disconnect completes.
    /// </summary>
    bool useDebug = true;

    public GameObject bg;
    
    public GameObject roomsContainerScreen;
    public GameObject roomScreen;
    public GameObject _tryConnectGo;

    [SerializeField] GameObject roomObjPREFAB;
    [SerializeField] GameObject createRoomGO;

    [SerializeField] Transform roomsContainerRoot;
    [SerializeField] Dropdown regionsDropdown;

    [SerializeField] Text regionTitle;

    [Header("Create Room")]
    [SerializeField] InputField crw_roomTitle;
    [SerializeField] InputField crw_password;
    [SerializeField] Toggle crw_usePassword;
    [SerializeField] Toggle crw_showPassword;
    [SerializeField] Button[] crw_playersCountBtns;
    [SerializeField] Button crw_createRoomButton;
    List<RoomInfo> roomList;

    /// <summary>
    /// Max players for a new room, set to the chosen button index plus two.
    /// </summary>
    byte crw_playersCount;

    [Header("Warning")]
    [SerializeField] GameObject warningGo;
    [SerializeField] GameObject warningGoCloseButton;
    [SerializeField] Text warn_text;
    [SerializeField] Text warn_closeText;
    [SerializeField] Text text_progress;

    WarningTypes currentWarnType;
    public enum WarningTypes{_none, LeftRoom, LeftRoomIfMaster}

    private void Awake() {
        Instance = this;
        WManager = FindObjectOfType<WorldManager>();
        // Hides every screen; if a connection already exists, this also disconnects it.
        ShowRooms(false);
        ShowProgressText("");
        createRoomGO.SetActive(false);
        roomsContainerScreen.SetActive(false);
        roomScreen.SetActive(false);
        warningGo.SetActive(false);
        // With roomList still null, this only clears leftover rows.
        RedrawRoomsList();





        RegionsIndex = new Dictionary<string, int>();
        int regionIndex = 0;
        regionsDropdown.options = new List<Dropdown.OptionData>();
        foreach (KeyValuePair<string, string> region in Regions) {
            regionsDropdown.options.Add(new Dropdown.OptionData(region.Key + " (" + region.Value + ")"));
            RegionsIndex.Add(region.Value, regionIndex);
            regionIndex++;
        }
    }

    public void Btn_Connect() {
        
        PhotonNetwork.OfflineMode = false;
        ShowProgressText("Попытка подключения к серверу");
        PhotonNetwork.GameVersion = PlayerPrefs.GetString("version");
        PhotonNetwork.ConnectUsingSettings();
    }

    public void ShowProgressText(string value) {

        // Stopping the old coroutine also cancels its timeout, so each new message restarts the 25
        // second count and an empty message ends it.
        if(tempPrTextCoroutine != null)
            StopCoroutine(tempPrTextCoroutine);

        // The parent panel is shown only for non-empty text while useDebug is true.
        text_progress.transform.parent.gameObject.SetActive(useDebug && !string.IsNullOrEmpty(value));
        if(useDebug && text_progress.transform.parent.gameObject.activeInHierarchy) {
            tempPrTextCoroutine = PrTextCoroutine(value);
            StartCoroutine(tempPrTextCoroutine);
        }
    }

    IEnumerator tempPrTextCoroutine;
    /// <summary>
    /// Cycles the trailing dots through three, four, two and back every 0.4 real seconds,
    /// unaffected by time scale; after roughly 25 seconds without another ShowProgressText call it
    /// gives up.
    /// </summary>
    IEnumerator PrTextCoroutine(string value) {
        int index = 3;
        float time = 0;

        do {
            text_progress.text = value + (index == 2 ? ".." : (index == 3 ? "..." : "...."));

            yield return new WaitForSecondsRealtime(.4f);
            time += .4f;

            if (++index > 4)
                index = 2;

        } while (time <= 25);

        // The warning is shown before disconnecting, so the warning from OnDisconnected is dropped
        // while this one stays open.
        ShowWarning("Превышено время ожидания");
        PhotonNetwork.Disconnect();
        ShowProgressText("");
    }

    public void ShowWarning(string value, WarningTypes warnType = WarningTypes._none) {
        
        // Only one warning shows at a time; later ones are dropped, not queued, until the panel is
        // closed.
        if (useDebug && !warningGo.activeInHierarchy && !string.IsNullOrEmpty(value)) {
            warningGo.SetActive(true);
            warn_text.text = value;

            if (warnType == WarningTypes.LeftRoom || warnType == WarningTypes.LeftRoomIfMaster) {
                warn_closeText.text = "ВЫЙТИ";
                warningGoCloseButton.gameObject.SetActive(true);
            } else {
                warn_closeText.text = "ЗАКРЫТЬ";
                warningGoCloseButton.gameObject.SetActive(false);
            }


            // Kept only when the warning is shown, so WarningConfirm acts on the one on screen.
            currentWarnType = warnType;
        }
    }

    public void WarningConfirm() {
        switch (currentWarnType) {
            case WarningTypes.LeftRoom:
                PhotonRoom.Instance.LeftRoomConfirm();
                break;
            case WarningTypes.LeftRoomIfMaster:
                PhotonRoom.Instance.LeftRoomConfirm();
            break;
        }
        warningGo.GetComponentInChildren<PRUI_Controller>().Hide();
    }

    public override void OnCreatedRoom() {
        base.OnCreatedRoom();
    }

    public override void OnConnectedToMaster() {
        base.OnConnectedToMaster();
        initialized = false;

        // Lets the master client's scene loads carry the other room members along.
        PhotonNetwork.AutomaticallySyncScene = true;

        initialized = false;
        Debug.Log("HELLO, I'M YOUT REGION: " + PhotonNetwork.CloudRegion);
        int regionIndex;
        // Only the part of CloudRegion before the first '/' is looked up, so "eu/xyz" selects the
        // eu entry; initialized is false here, so a region handler fired by this value change does
        // nothing.
        if (RegionsIndex.TryGetValue(PhotonNetwork.CloudRegion.Split('/')[0], out regionIndex))
            regionsDropdown.value = regionIndex;

        Debug.Log("OnConnectedToMaster() was called by WorldNetworkManager");
        ShowProgressText("Подлючение к лобби ("+WManager.locationsList[WManager.locationIndex].location.ToString()+")");
        // The lobby name is the current location, so each location has its own SQL lobby and room
        // list.
        PhotonNetwork.JoinLobby(new TypedLobby(WManager.locationsList[WManager.locationIndex].location.ToString(), LobbyType.SqlLobby));
    }

    public override void OnDisconnected(DisconnectCause cause) {
        base.OnDisconnected(cause);

        // A pending region change turns this disconnect into a reconnect, which leads back to
        // OnConnectedToMaster; the flag is cleared so a later disconnect resets the screens.
        if(shouldChangeRegion && !string.IsNullOrEmpty(nextRegion)) {
            ShowProgressText("Смена региона");
            PhotonNetwork.ConnectToRegion(nextRegion);

            shouldChangeRegion = false;
        } else {
            // Any other disconnect shows the cause and hides every screen.
            ShowWarning("Ошибка подключения к серверу. \n\nКод ошибки: \n" + cause);
            ShowRooms(false);
            ShowProgressText("");
            createRoomGO.SetActive(false);
            roomsContainerScreen.SetActive(false);
            roomScreen.SetActive(false);
        }

        Debug.Log(string.Format("OnDisconnected() was called by WorldNetworkManager with reason {0}", cause));
    }

    public override void OnJoinedLobby() {
        base.OnJoinedLobby();
        ShowProgressText("");

        // Random.Range with ints excludes its maximum, so fallback names run from #100 to #998.
        if(string.IsNullOrEmpty(FileBasedPrefs.GetString("playerName", ""))) {
            PhotonNetwork.LocalPlayer.NickName = "Random Player #" + Random.Range(100, 999);
        } else {
            PhotonNetwork.LocalPlayer.NickName = FileBasedPrefs.GetString("playerName", "");
        }

        ShowRooms(true);

        // playerClass is published as a string, unlike hostClass in the room properties.
        ExitGames.Client.Photon.Hashtable playerProperties = new ExitGames.Client.Photon.Hashtable();
        playerProperties.Add("playerGuildLvl", FileBasedPrefs.GetInt("guildLvl", 0));
        playerProperties.Add("playerCharLvl", FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0));
        playerProperties.Add("playerClass", FileBasedPrefs.GetInt("curChar", 0).ToString());
        PhotonNetwork.LocalPlayer.SetCustomProperties(playerProperties);

        regionTitle.text = WManager.locationsList[WManager.locationIndex].Name;
        initialized = true;
    }

    public override void OnJoinedRoom() {
        base.OnJoinedRoom();
        Debug.Log("OnJoinedRoom() was called by WorldNetworkManager");
        ShowProgressText("");
        roomsContainerScreen.SetActive(false);
        roomScreen.SetActive(true);
        createRoomGO.SetActive(false);
    }

    /// <summary>
    /// Does nothing unless connected and inside a lobby; results arrive through OnRoomListUpdate.
    /// </summary>
    public void GetRoomList() {
        if (PhotonNetwork.IsConnected && PhotonNetwork.InLobby) {

            TypedLobby sqlLobby = new TypedLobby(WManager.locationsList[WManager.locationIndex].location.ToString(), LobbyType.SqlLobby);

            Debug.Log("Cockpit: GetCustomRoomList() matchmaking against '"+ WManager.locationsList[WManager.locationIndex].location.ToString() +"' SqlLobby using query :   C0 = \"" + WManager.locationsList[WManager.locationIndex].location.ToString() + "\"");
            // The SQL filter matches rooms whose C0 property equals the location, which
            // Btn_CRW_CreateRoomConfirm sets when creating a room.
            PhotonNetwork.GetCustomRoomList(sqlLobby, " C0 = '" + WManager.locationsList[WManager.locationIndex].location.ToString() + "'");
            ShowProgressText("Подлючение к Лобби (\"" + WManager.locationsList[WManager.locationIndex].Name + "\")");
        }
    }
    public override void OnRoomListUpdate(List<RoomInfo> roomList) {
        ShowProgressText("");
        base.OnRoomListUpdate(roomList);

        Debug.Log("Try update rooms list; isConnect: " + PhotonNetwork.IsConnected.ToString());
        Debug.Log("Try update rooms list; inLobby: " + PhotonNetwork.InLobby.ToString());
        Debug.Log("Try update rooms list; Lobby name: " + PhotonNetwork.CurrentLobby.Name);

        this.roomList = roomList;
        RedrawRoomsList();
    }

    public override void OnLeftRoom() {
        base.OnLeftRoom();
        Debug.Log("OnLeftRoom() was called by WorldNetworkManager");
        roomsContainerScreen.SetActive(true);
        createRoomGO.SetActive(false);

        GetRoomList();
    }

    public void ShowRooms(bool show) {
        bg.SetActive(show);
        roomsContainerScreen.SetActive(show);
        Debug.Log("ShowRooms: " + show.ToString());
        // Showing requests rooms; hiding also disconnects and locks the connect button until the
        // disconnect completes.
        if(show) {
            GetRoomList();
            return;
        }

        if (PhotonNetwork.IsConnected) {
            PhotonNetwork.Disconnect();
            StartCoroutine(CanMannualConnect_Coroutine());
        }

    }

    /// <summary>
    /// Polls once per physics step; with useDebug false, progress text and warnings are suppressed
    /// during the disconnect.
    /// </summary>
    IEnumerator CanMannualConnect_Coroutine() {
        WManager.but_connect.GetComponent<Button>().interactable = false;
        useDebug = false;

        while (PhotonNetwork.IsConnected)
            yield return new WaitForFixedUpdate();

        WManager.but_connect.GetComponent<Button>().interactable = true;
        useDebug = true;
    }

    public void RedrawRoomsList() {

        if (roomsContainerRoot.childCount > 0) {
            // Children are destroyed back to front; Destroy takes effect at frame end, so old and
            // new rows coexist until then.
            for(int i = roomsContainerRoot.childCount-1; i >= 0; i--) {
                Destroy(roomsContainerRoot.GetChild(i).gameObject);
            }
        }

        if(roomList != null && roomList.Count > 0) {
            for (int i = 0; i < roomList.Count; i++) {

                // Rooms with no players are skipped, but the row number is the position in the
                // full list, so with the second of three rooms empty the rows read 0 and 2.
                if(roomList[i] != null && roomList[i].PlayerCount > 0) {
                    GameObject roomObj = Instantiate(roomObjPREFAB, roomsContainerRoot);
                    roomObj.GetComponent<RoomContainer>().Initialize(i, roomList[i]);
                }
            }
        }

    }

    bool shouldChangeRegion = false;
    string nextRegion = "";
    public void DD_ChangeRegion() {

        // Ignored until OnJoinedLobby has run on the current connection.
        if(initialized && PhotonNetwork.IsConnected) {

            // The key is the option text before " (": "Russia, East (rue)" gives "Russia, East",
            // which maps back to "rue".
            string regionName = regionsDropdown.options[regionsDropdown.value].text.Split(new string[] { " (" }, System.StringSplitOptions.None)[0];

            nextRegion = Regions[regionName];
            shouldChangeRegion = true;
            // OnDisconnected sees shouldChangeRegion and connects to nextRegion.
            PhotonNetwork.Disconnect();

            Debug.LogError("!!! : " + Regions[regionName]);
        }
    }

    bool initialized = false;
    /// <summary>
    /// Resets the form, then runs each change handler so the button and field states match the
    /// reset values.
    /// </summary>
    public void Btn_CreateRoom() {
        createRoomGO.SetActive(true);

        crw_usePassword.isOn = false;
        crw_password.text = "";
        crw_roomTitle.text = PhotonNetwork.LocalPlayer.NickName + "'s Room";
        crw_showPassword.isOn = false;

        ToggleChanged_CRW_ShowPassword();
        InputFieldChanged_RoomTitle();
        ToggleChanged_CRW_UsePassword();

        Btn_CRW_ChosePlayersCount(1);
    }

    public void InputFieldChanged_RoomTitle() {
        // Titles shorter than five characters disable creation: "abcd" is rejected, "abcde"
        // accepted.
        crw_createRoomButton.interactable = !(crw_roomTitle.text.Length < 5 || string.IsNullOrEmpty(crw_roomTitle.text));
    }
    public void ToggleChanged_CRW_UsePassword() {
        crw_password.interactable = crw_usePassword.isOn;

        // Turning the password off also turns visibility off.
        if (!crw_usePassword.isOn)
            crw_showPassword.isOn = false;
    }
    public void ToggleChanged_CRW_ShowPassword() {
        crw_password.contentType = crw_showPassword.isOn ? InputField.ContentType.Standard : InputField.ContentType.Password;
        // Toggling the object off and on makes the field redraw its text with the new content
        // type.
        crw_password.gameObject.SetActive(false);
        crw_password.gameObject.SetActive(true);
    }
    /// <summary>
    /// Highlights the chosen button by size, color and font, and stores index plus two as the
    /// player limit: index 0 gives 2 players.
    /// </summary>
    public void Btn_CRW_ChosePlayersCount(int index) {

        for(int i = 0; i < crw_playersCountBtns.Length; i++) {
            crw_playersCountBtns[i].GetComponent<RectTransform>().sizeDelta = new Vector2(i == index ? 50 : 45, i == index ? 75 : 50);
            crw_playersCountBtns[i].image.color = i == index ? new Color(0.415f, 0.48f, 0.575f) : new Color(0.102f, 0.12f, 0.165f);
            crw_playersCountBtns[i].GetComponentInChildren<Text>().fontSize = i == index ? 36 : 26;
        }

        crw_playersCount = (byte)(index+2);
    }

    public void Btn_CRW_CreateRoomConfirm() {

        RoomOptions roomOptions = new RoomOptions() { MaxPlayers = crw_playersCount, IsOpen = true, IsVisible = true };
        // Only these keys are listed in the lobby, so "pass" stays out of the lobby's RoomInfo; C0
        // is the column GetRoomList filters on.
        roomOptions.CustomRoomPropertiesForLobby = new string[] { "C0", "hostGuildLvl", "hostCharLvl", "hostClass", "minJoinLvl", "startFloor" };

        ExitGames.Client.Photon.Hashtable roomProperties = new ExitGames.Client.Photon.Hashtable();

        roomProperties.Add("C0", WManager.locationsList[WManager.locationIndex].location.ToString());
        roomProperties.Add("pass", crw_usePassword.isOn ? crw_password.text : "");

        roomProperties.Add("hostGuildLvl", FileBasedPrefs.GetInt("guildLvl", 0));
        roomProperties.Add("hostCharLvl", FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0));
        roomProperties.Add("hostClass", FileBasedPrefs.GetInt("curChar", 0));
        roomProperties.Add("minJoinLvl", 0);
        roomProperties.Add("startFloor", 1);
        roomOptions.CustomRoomProperties = roomProperties;



        ShowProgressText("Cоздание комнаты");
        // The room goes into the same location lobby that GetRoomList searches.
        PhotonNetwork.CreateRoom(crw_roomTitle.text, roomOptions, new TypedLobby(WManager.locationsList[WManager.locationIndex].location.ToString(), LobbyType.SqlLobby));
    }

    public void Btn_StartGame() {

        // Only the master client starts the level; other clients do nothing here.
        if (PhotonNetwork.IsMasterClient) {
            ShowProgressText("Загрузка уровня");
            FileBasedPrefs.SetInt("NeedLoading", 0);
            // The scene name is "floor_" followed by the current location.
            Fading.LoadScene_Network("floor_" + WManager.locationsList[WManager.locationIndex].location.ToString(), false, true);
        }

    }
}
