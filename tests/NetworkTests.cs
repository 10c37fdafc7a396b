/*
 * Drives the world map's co-op screens against the in-process Photon server: connecting to a
 * location's lobby, browsing and joining rooms, creating rooms with or without a password, the
 * room lobby and starting from it, leaving a room, and switching region. Each test loads the
 * "world" scene through ConnectOnTheWorldMap, presses buttons found by object name, advances
 * frames so network callbacks run, then checks PhotonNetwork state and the UI. Other clients are
 * simulated in two ways: RoomOfAnotherClient creates a room and disconnects from it, and
 * OtherPlayer announces a player entering a room. Every announced player is recorded in the static
 * list, so Dispose can make each one leave before the base teardown runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// Co-op on the world map through the in-process server: connect, create, list and join rooms (J45);
// the room lobby, its start and leaving it (J46).
public class NetworkTests : GameTest, IDisposable
{
    // The server's rooms outlive a test: the other clients leave them when it ends.
    static readonly List<(RoomInfo room, Player player)> others = new List<(RoomInfo, Player)>();

    /// <summary>
    /// Declared with new, and the class lists IDisposable again, so disposal through the interface
    /// reaches this method rather than the base one; it then calls base.Dispose itself, after the
    /// simulated players have left.
    /// </summary>
    public new void Dispose()
    {
        // Announcing each recorded player as leaving empties the rooms this test left behind on
        // the server.
        foreach (var (room, player) in others)
            PhotonNetwork.OtherPlayerLeft(room, player);
        // The list is static and shared by every test, so without clearing it the next test's
        // Dispose would announce these same players leaving a second time.
        others.Clear();
        base.Dispose();
    }

    /// <summary>
    /// Fails the test if anything was recorded in EngineHost.Errors while it ran.
    /// </summary>
    static void NoErrors() => Assert.Empty(EngineHost.Errors);

    /// <summary>
    /// GameObject.Find returns null for a missing or inactive object, so a wrong name fails here
    /// with a NullReferenceException rather than with an assertion.
    /// </summary>
    static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

    /// <summary>
    /// Invoking onClick directly skips the button's interactable check; the create-room test uses
    /// OnPointerClick where that check matters.
    /// </summary>
    static void Click(string name) => Find<Button>(name).onClick.Invoke();

    /// <summary>
    /// Adds the first six hex digits of a new GUID, for example "Hall 3f9a1c", so names never
    /// collide with rooms earlier tests left on the server.
    /// </summary>
    static string Unique(string title) => title + " " + Guid.NewGuid().ToString("N").Substring(0, 6);

    /// <summary>
    /// Reads a private instance field by reflection; a wrong name makes GetField return null and
    /// the call throw.
    /// </summary>
    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

    // Another client enters the room, as the server announces it.
    static Player OtherPlayer(RoomInfo room, int actor)
    {
        // The custom properties set guild level 3, character level 7 and class "2" on the
        // simulated player.
        var player = new Player(actor) { NickName = "Guest" + actor };
        player.SetCustomProperties(new Hashtable { { "playerGuildLvl", 3 }, { "playerCharLvl", 7 }, { "playerClass", "2" } });
        // Recorded only after the server has announced the player, so Dispose never announces a
        // departure for a player that never entered.
        PhotonNetwork.OtherPlayerEntered(room, player);
        others.Add((room, player));
        return player;
    }

    // A room another client opened earlier in a location's lobby, still holding that client.
    static string RoomOfAnotherClient(string location, int players = 1, byte seats = 4)
    {
        // The unique name lets a test find this room's row among rooms left over from earlier
        // tests.
        string name = Unique("Far room");
        PhotonNetwork.ConnectUsingSettings();
        // C0 carries the location. The host levels 3 and 7 and startFloor 1 are what the lobby row
        // later shows as "3/7" and "1".
        var props = new Hashtable { { "C0", location }, { "pass", "" }, { "hostGuildLvl", 3 }, { "hostCharLvl", 7 }, { "hostClass", 2 }, { "minJoinLvl", 0 }, { "startFloor", 1 } };
        // "pass" is the only room property left out of the keys sent to the lobby, so clients
        // browsing the lobby never receive the password.
        var listed = new[] { "C0", "hostGuildLvl", "hostCharLvl", "hostClass", "minJoinLvl", "startFloor" };
        // Opens the room in a SQL lobby named after the location, so it is listed only to clients
        // in that location's lobby.
        PhotonNetwork.CreateRoom(name, new RoomOptions { MaxPlayers = seats, CustomRoomProperties = props, CustomRoomPropertiesForLobby = listed }, new TypedLobby(location, LobbyType.SqlLobby));
        // The others take actor numbers from 2 upward because the local client, actor 1, created
        // the room; with players = 0 nobody is added.
        for (int i = 0; i < players; i++)
            OtherPlayer(PhotonNetwork.CurrentRoom, 2 + i);
        // The local client drops out and the room stays on the server holding only the others. The
        // players = 0 case therefore leaves an empty room.
        PhotonNetwork.Disconnect();
        // One frame lets the disconnect finish before the caller connects again.
        Frames(1);
        return name;
    }

    static WorldNetworkManager ConnectOnTheWorldMap()
    {
        // The catacombs value becomes the lobby name that the first test checks, and playerName
        // becomes the local NickName "Tester".
        FileBasedPrefs.SetInt("catacombs", 1);
        FileBasedPrefs.SetString("playerName", "Tester");
        // Registration has to run before the scene loads.
        Host.RegisterAll();
        SceneManager.LoadScene("world");
        Frames(1);
        Click("ButtonConnect");
        // Four frames cover the connection, the lobby join and the room list arriving.
        Frames(4);
        return WorldNetworkManager.Instance;
    }

    [Fact]
    public void Lobby_ConnectsToTheLocationsLobby_ListsItsRooms_AndJoinsOne()
    {
        // The room is opened before this client connects, so it is already in the room list when
        // the lobby is joined.
        string far = RoomOfAnotherClient("catacombs");
        WorldNetworkManager net = ConnectOnTheWorldMap();
        Assert.True(PhotonNetwork.InLobby);
        Assert.Equal(("catacombs", "Tester"), (PhotonNetwork.CurrentLobby.Name, PhotonNetwork.LocalPlayer.NickName));
        Assert.Equal("0", Convert.ToString(PhotonNetwork.LocalPlayer.CustomProperties["playerClass"]));
        Assert.True(net.roomsContainerScreen.activeSelf);
        // Single also fails on a duplicate; the unique title rules out a clash with older rows.
        RoomContainer row = Find<Transform>("RoomRows").GetComponentsInChildren<RoomContainer>().Single(r => r.title.text == far);
        // "1/4": one simulated occupant in four seats. "3/7" and "1" come from the host-level and
        // startFloor properties of RoomOfAnotherClient.
        Assert.Equal(("1/4", "3/7", "1"), (row.places.text, row.lvl.text, row.defFloor.text));

        row.join.onClick.Invoke();
        Frames(2);
        // The count is 2: the simulated occupant plus this client.
        Assert.Equal((far, 2), (PhotonNetwork.CurrentRoom.Name, PhotonNetwork.CurrentRoom.PlayerCount));
        Assert.True(net.roomScreen.activeSelf);
        Assert.False(net.roomsContainerScreen.activeSelf);
        NoErrors();
    }

    // A region code carrying a cluster suffix, as the name server may answer: the lobby is still joined.
    [Fact]
    public void Lobby_IsJoinedWhenTheServersRegionCarriesAClusterSuffix()
    {
        FileBasedPrefs.SetInt("catacombs", 1);
        Host.RegisterAll();
        SceneManager.LoadScene("world");
        Frames(1);
        PhotonNetwork.ConnectToRegion("eu/*");
        Frames(4);
        Dropdown regions = Field<Dropdown>(WorldNetworkManager.Instance, "regionsDropdown");
        Assert.Equal((true, "Europe (eu)"), (PhotonNetwork.InLobby, regions.options[regions.value].text));
        NoErrors();
    }

    // The Create window with a password typed in: the room holds it, the lobby's list does not carry it
    // to the clients browsing it; switched off before Create, the room gets none.
    [Fact]
    public void CreateRoom_APasswordStaysOutOfTheLobbyList_AndIsDroppedWhenUsePasswordIsSwitchedOff()
    {
        ConnectOnTheWorldMap();
        Click("ButtonCreateRoom");
        string locked = Unique("Locked");
        Find<InputField>("RoomTitle").text = locked;
        Find<Toggle>("UsePassword").isOn = true;
        Find<InputField>("Password").text = "secret";
        Click("ButtonCreate");
        Frames(2);
        // The room's own properties hold the password as typed.
        Assert.Equal("secret", PhotonNetwork.CurrentRoom.CustomProperties["pass"]);
        // A simulated occupant keeps the room alive after this client disconnects, so the room can
        // be browsed from the lobby.
        OtherPlayer(PhotonNetwork.CurrentRoom, 2);
        Frames(1);
        PhotonNetwork.Disconnect();
        Frames(1);
        // Reconnecting puts this client back in the lobby as a browser of the room it created.
        ConnectOnTheWorldMap();
        RoomContainer row = Find<Transform>("RoomRows").GetComponentsInChildren<RoomContainer>().Single(r => r.title.text == locked);
        // The RoomInfo behind the row lacks "pass" because only the listed keys travel to the
        // lobby.
        Assert.False(Field<RoomInfo>(row, "room").CustomProperties.ContainsKey("pass"));

        Click("ButtonCreateRoom");
        Find<InputField>("RoomTitle").text = Unique("Open");
        Find<Toggle>("UsePassword").isOn = true;
        Find<InputField>("Password").text = "secret";
        // The toggle is switched off after a password was typed, to check that the typed text is
        // discarded rather than sent.
        Find<Toggle>("UsePassword").isOn = false;
        Click("ButtonCreate");
        Frames(2);
        Assert.Equal("", PhotonNetwork.CurrentRoom.CustomProperties["pass"]);
        // Expected colour of the lock button for a room without a password: full green at 0.8
        // alpha.
        Assert.Equal(new Color(0f, 1f, 0f, 0.8f), PhotonRoom.Instance.ButtonLock_Color.color);
        NoErrors();
    }

    [Fact]
    public void RoomLobby_CreatedWithATitleOfFiveChars_ListsPlayers_StartsOnlyWithTwo_AtTheChosenFloor()
    {
        WorldNetworkManager net = ConnectOnTheWorldMap();
        Click("ButtonCreateRoom");
        InputField title = Find<InputField>("RoomTitle");
        Button create = Find<Button>("ButtonCreate");
        // The title field is prefilled from the NickName.
        Assert.Equal("Tester's Room", title.text);
        title.text = "Hall";
        // OnPointerClick goes through the button's own interactable check, unlike onClick.Invoke.
        // With the four-character "Hall" no room is created.
        create.OnPointerClick(new UnityEngine.EventSystems.PointerEventData(null));
        Frames(2);
        Assert.False(PhotonNetwork.InRoom);
        title.text = Unique("Hall");
        // A title longer than four characters makes the button usable again.
        Assert.True(create.interactable);
        create.onClick.Invoke();
        Frames(2);
        // Rooms created here get 3 seats and the current location in C0.
        Assert.Equal((title.text, "catacombs", (byte)3), (PhotonNetwork.CurrentRoom.Name, (string)PhotonNetwork.CurrentRoom.CustomProperties["C0"], PhotonNetwork.CurrentRoom.MaxPlayers));
        PhotonRoom room = PhotonRoom.Instance;
        // Four slots for three seats: the host, two open slots, and a fourth shown as closed.
        Assert.Equal(new[] { "Tester", "- ОТКРЫТО -", "- ОТКРЫТО -", "- ЗАКРЫТО -" }, room._PlayerContainers.Select(p => p.Title.text));
        // A host alone cannot start.
        Assert.False(room.StartGameButton.interactable);

        OtherPlayer(PhotonNetwork.CurrentRoom, 2);
        Frames(1);
        Assert.Equal("Guest2", room._PlayerContainers[1].Title.text);
        Assert.True(room.StartGameButton.interactable);
        Player passing = OtherPlayer(PhotonNetwork.CurrentRoom, 3);
        Frames(1);
        Assert.Equal("Guest3", room._PlayerContainers[2].Title.text);
        // The third player leaves, and its slot reverts to the open label.
        PhotonNetwork.OtherPlayerLeft(PhotonNetwork.CurrentRoom, passing);
        Frames(1);
        Assert.Equal("- ОТКРЫТО -", room._PlayerContainers[2].Title.text);
        // Deep3 chooses the starting floor; starting then writes 25 to both curDeep and oldCurDeep
        // and 0 to CurLocation, as asserted below.
        Click("Deep3");
        room.StartGameButton.onClick.Invoke();
        Assert.Equal((25, 25, 0), (PlayerPrefs.GetInt("curDeep"), PlayerPrefs.GetInt("oldCurDeep"), FileBasedPrefs.GetInt("CurLocation", -1)));
        // Allows up to 100 frames for the dungeon scene to load.
        for (int i = 0; i < 100 && SceneManager.GetActiveScene().name != "floor_catacombs"; i++)
            Frames(1);
        Assert.Equal("floor_catacombs", SceneManager.GetActiveScene().name);
        NoErrors();
    }

    [Fact]
    public void LeavingTheRoom_AsksFirst_ThenLeavesAndReturnsToTheWorldMap()
    {
        WorldNetworkManager net = ConnectOnTheWorldMap();
        Click("ButtonCreateRoom");
        Find<InputField>("RoomTitle").text = Unique("Leaving");
        Click("ButtonCreate");
        Frames(2);
        // The first click only opens the confirmation warning; the room is kept.
        Click("ButtonLeaveRoom");
        Assert.True(PhotonNetwork.InRoom);
        Assert.Equal("Покинуть эту комнату?", Find<Text>("WarningText").text);
        Click("ButtonWarningConfirm");
        // Confirming leaves the room at once, without waiting a frame.
        Assert.False(PhotonNetwork.InRoom);
        // Leaving reloads the world scene, which creates a new manager; waits up to 400 frames for
        // that new instance to appear.
        for (int i = 0; i < 400 && WorldNetworkManager.Instance == net; i++)
            Frames(1);
        Frames(2);
        Assert.Equal("world", SceneManager.GetActiveScene().name);
        Assert.NotSame(net, WorldNetworkManager.Instance);
        Frames(5);
        // Checked on the new instance: the reloaded map does not show the warning again.
        Assert.False(Field<GameObject>(WorldNetworkManager.Instance, "warningGo").activeSelf);
        NoErrors();
    }

    [Fact]
    public void RoomList_ShowsOnlyOccupiedRoomsOfThisLocation_AndAFullRoomIsNotJoined()
    {
        // Four rooms: an occupied one here, one in the crypt lobby, an empty one here, and a full
        // one here with 2 players in 2 seats.
        string here = RoomOfAnotherClient("catacombs"), elsewhere = RoomOfAnotherClient("crypt");
        string empty = RoomOfAnotherClient("catacombs", 0), full = RoomOfAnotherClient("catacombs", 2, 2);
        ConnectOnTheWorldMap();
        var rows = Find<Transform>("RoomRows").GetComponentsInChildren<RoomContainer>();
        var titles = rows.Select(r => r.title.text).ToList();
        Assert.Contains(here, titles);
        Assert.Contains(full, titles);
        // The room in the crypt lobby is never listed here, nor is the empty room.
        Assert.DoesNotContain(elsewhere, titles);
        Assert.DoesNotContain(empty, titles);
        RoomContainer fullRow = rows.Single(r => r.title.text == full);
        Assert.Equal("2/2", fullRow.places.text);
        fullRow.join.onClick.Invoke();
        Frames(2);
        // Joining a full room fails, and its row's join button is hidden.
        Assert.False(PhotonNetwork.InRoom);
        Assert.False(fullRow.join.gameObject.activeSelf);
        NoErrors();
    }

    [Fact]
    public void RegionDropdown_ShowsTheServersRegion_AndAChoiceReconnectsToIt()
    {
        WorldNetworkManager net = ConnectOnTheWorldMap();
        Dropdown regions = Field<Dropdown>(net, "regionsDropdown");
        // The dropdown holds 13 regions, with the server's current region selected.
        Assert.Equal(13, regions.options.Count);
        Assert.Equal("Europe (eu)", regions.options[regions.value].text);
        // Setting Dropdown.value fires onValueChanged, which starts the reconnect to the chosen
        // region.
        regions.value = regions.options.FindIndex(o => o.text == "Russia, East (rue)");
        Frames(4);
        Assert.Equal(("rue", true), (PhotonNetwork.CloudRegion, PhotonNetwork.InLobby));
        Assert.Equal("Russia, East (rue)", regions.options[regions.value].text);
        Assert.False(Field<GameObject>(net, "warningGo").activeSelf);
        // The game's own trace of the change, logged as an error.
        Assert.Equal(new[] { "!!! : rue" }, EngineHost.Errors);
    }
}
