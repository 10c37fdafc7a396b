/*
 * Draws one slot of the room screen. With both a room and a player it shows the player's name,
 * levels and class icon from their custom properties; otherwise it shows the slot as open when
 * given a room and closed when not. Kick, lock and unlock respond only for the master client and
 * never on the local player's slot.
 */
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Photon.Pun;
using Photon.Realtime;

public class PlayerContainer : MonoBehaviour
{
    public Text Title, lvl_Base, lvl;

    public Button btn_kick, btn_lock, btn_unlock;
    public Image charIcon;

    public void Initialize(Room room, Player player)
    {
        // A player passed without a room falls to the empty branch and is drawn as a closed slot.
        if (player != null && room != null)
        {
            Hashtable hash = player.CustomProperties;

            hash.TryGetValue("playerGuildLvl", out object _playerGuildLvl);
            hash.TryGetValue("playerCharLvl", out object _playerCharLvl);
            hash.TryGetValue("playerClass", out object _playerClass);
            hash.TryGetValue("playerPet", out object _playerPet);

            Debug.Log("playerGuildLvl : " + _playerGuildLvl);

            lvl_Base.text = _playerGuildLvl.ToString();
            lvl.text = _playerCharLvl.ToString();

            Title.text = player.NickName;
            btn_kick.gameObject.SetActive(true);
            btn_lock.gameObject.SetActive(false);
            btn_unlock.gameObject.SetActive(false);
            charIcon.gameObject.SetActive(true);
            // The class property is parsed as an index into PhotonRoom's icon array, so it must be
            // a whole number within that array.
            charIcon.sprite = PhotonRoom.Instance.classIcons[int.Parse(_playerClass.ToString())];

            if (player == PhotonNetwork.LocalPlayer)
            {
                Title.color = new Color(0.85f, 0.47f, 0.05f, 1f);
                GetComponent<Image>().color = new Color(0.5f, 0.5f, 0.5f, 0.45f);
            }
            else
            {
                Title.color = Color.white;
                GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.35f);
            }
        }
        else
        {
            Debug.Log("PlayerContainer initialized: player is null");

            lvl_Base.text = "";
            lvl.text = "";

            btn_kick.gameObject.SetActive(false);
            charIcon.gameObject.SetActive(false);

            if (room == null)
            {
                Title.text = "- ЗАКРЫТО -";
                GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.75f);
                btn_lock.gameObject.SetActive(false);
                btn_unlock.gameObject.SetActive(true);
            }
            else
            {
                Title.text = "- ОТКРЫТО -";
                GetComponent<Image>().color = new Color(0f, 0f, 0f, 0.52f);
                btn_lock.gameObject.SetActive(true);
                btn_unlock.gameObject.SetActive(false);
            }
        }

        // An empty slot has a null player, which never equals the local player, so the master can
        // still lock or unlock it.
        btn_kick.interactable = PhotonNetwork.IsMasterClient && player != PhotonNetwork.LocalPlayer;
        btn_lock.interactable = PhotonNetwork.IsMasterClient && player != PhotonNetwork.LocalPlayer;
        btn_unlock.interactable = PhotonNetwork.IsMasterClient && player != PhotonNetwork.LocalPlayer;
    }
}
