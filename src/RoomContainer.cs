/*
 * Fills one lobby list row from a room's name, player counts and custom properties, and joins that
 * room on request; Initialize must run before JoinRoom because it caches the room.
 */
using ExitGames.Client.Photon;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class RoomContainer : MonoBehaviour{
    public Text number;
    public Text title;
    public Text lvl;
    public Text places;
    public Text defFloor;

    public Image charIcon;

    public Button join;    

    Photon.Realtime.RoomInfo room;
    public void Initialize(int index, Photon.Realtime.RoomInfo room) {

        // Missing keys leave the value null, and Convert.ToString turns null into an empty string,
        // so a room without levels shows just "/".
        var props = room.CustomProperties;
        object hostGuildLvl;
        props.TryGetValue("hostGuildLvl", out hostGuildLvl);
        object hostCharLvl;
        props.TryGetValue("hostCharLvl", out hostCharLvl);
        object hostClass;
        props.TryGetValue("hostClass", out hostClass);
        object startFloor;
        props.TryGetValue("startFloor", out startFloor);

        Debug.Log("hostGuildLvl is null: " + (hostGuildLvl == null).ToString());
        Debug.Log("hostGuildLvl : " + System.Convert.ToString(hostGuildLvl));
        Debug.Log("hostCharLvl is null: " + (hostCharLvl == null).ToString());
        Debug.Log("hostCharLvl : " + System.Convert.ToString(hostCharLvl));
        Debug.Log("hostClass is null: " + (hostClass == null).ToString());
        Debug.Log("hostClass : " + System.Convert.ToString(hostClass));
        Debug.Log("startFloor is null: " + (startFloor == null).ToString());
        Debug.Log("startFloor : " + System.Convert.ToString(startFloor));


        number.text = index.ToString();
        title.text = room.Name;
        places.text = room.PlayerCount.ToString() + "/" + room.MaxPlayers.ToString();
        lvl.text = System.Convert.ToString(hostGuildLvl) + "/" + System.Convert.ToString(hostCharLvl);
        defFloor.text = System.Convert.ToString(startFloor);

        // Closed rooms get no join button.
        join.gameObject.SetActive(room.IsOpen);
        int classIndex;
        // Going through a string accepts hostClass whether it is stored as an int or a string; an
        // unparsable or out-of-range index leaves the icon's current sprite.
        if (int.TryParse(System.Convert.ToString(hostClass), out classIndex)
            && classIndex >= 0 && classIndex < PhotonRoom.Instance.classIcons.Count())
            charIcon.sprite = PhotonRoom.Instance.classIcons[classIndex];

        this.room = room;
    }

    public void JoinRoom() {

        // Counts come from the cached RoomInfo, so a room seen as full only hides its button
        // instead of joining.
        if (room.PlayerCount < room.MaxPlayers) {
            Photon.Pun.PhotonNetwork.JoinRoom(room.Name);
            WorldNetworkManager.Instance.ShowProgressText("Подключение к комнате");
        } else join.gameObject.SetActive(false);
    }
}
