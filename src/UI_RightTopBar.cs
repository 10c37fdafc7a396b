/*
 * Controls the top-right tab bar that shows the minimap, quests or pets panel, or none, and the
 * fullscreen map. The enum values double as indices into buttons and bars, so 0 is no tab, 1
 * minimap, 2 quests and 3 pets. Awake restores the saved tab from "RTB_state" and falls back to no
 * tab when the minimap or quests buttons are unavailable. HasPets and UpdMinimapLvl can later hide
 * buttons and reset the tab. ChangeTab skips hidden buttons, toggles the chosen tab and saves it,
 * and UpdateTabs then shows the matching bar and highlights its button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UI_RightTopBar : MonoBehaviour
{
    public enum States
    {
        disabled,
        minimap,
        quests,
        pets,
    }

    public States cur_state = States.minimap;


    public GameObject MinimapPrefab;
    public Button[] buttons;
    public GameObject[] bars;
    public GameObject MapFullscreen;
    public GameObject FOW_go;
    /// <summary>
    /// Map unlock level: "bld_map", or 4 with the minimap artifact; 0 hides the minimap tab.
    /// </summary>
    int canShowMapIndex;

    PlayerInputManager PIM;

    MinimapController minimap;

    void Awake()
    {
        minimap = Instantiate(MinimapPrefab).GetComponent<MinimapController>();
        UpdMinimapLvl();
        // Fog is hidden only when the player has the minimap artifact and "bld_map" is at least 1.
        if (GameManager.Instance.Player_Mine() && GameManager.Instance.Player_Mine().art_Minimap && FileBasedPrefs.GetInt("bld_map", 0) >= 1)
            FOW_go.SetActive(false);

        cur_state = (States)FileBasedPrefs.GetInt("RTB_state", 0);
        // A boss arena forces the map level to 0, so the next block hides the minimap tab and the
        // fog there.
        if (GameManager.Instance.BossArena)
        {
            canShowMapIndex = 0;
        }

        if (canShowMapIndex == 0)
        {
            buttons[1].gameObject.SetActive(false);
            FOW_go.SetActive(false);
            if (cur_state == States.minimap)
                cur_state = States.disabled;
        }

        // The quests tab stays hidden until "maxRaids" exceeds 5.
        if (FileBasedPrefs.GetInt("maxRaids", 0) <= 5)
        {
            buttons[2].gameObject.SetActive(false);
            if (cur_state == States.quests)
                cur_state = States.disabled;
        }

        UpdateTabs();

        ShowMapScreen(false);
    }

    public void UpdMinimapLvl() 
    {
        canShowMapIndex = FileBasedPrefs.GetInt("bld_map", 0);
        if (GameManager.Instance.Player_Mine() && GameManager.Instance.Player_Mine().art_Minimap)
            canShowMapIndex = 4;
        buttons[1].gameObject.SetActive(canShowMapIndex > 0);
        if (canShowMapIndex == 0 && cur_state == States.minimap)
        {
            cur_state = States.disabled;
            UpdateTabs();
        }
    }

    void Start()
    {
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player)
            HasPets(player.GetComponent<PlayerController>().HasPets());
    }

    public void HasPets(bool has)
    {
        if (has)
        {
            buttons[3].gameObject.SetActive(true);
            // "OldPetsTab" records that the pets tab was open when the pets were lost. It is
            // restored when pets return only if no tab is open, and is cleared otherwise.
            if (FileBasedPrefs.GetInt("OldPetsTab", 0) == 1 && cur_state == States.disabled)
            {
                cur_state = States.pets;
                UpdateTabs();
            } else
                FileBasedPrefs.SetInt("OldPetsTab", 0);
        }
        else
        {
            buttons[3].gameObject.SetActive(false);
            if (cur_state == States.pets)
            {
                cur_state = States.disabled;
                UpdateTabs();
                FileBasedPrefs.SetInt("OldPetsTab", 1);
            }
        }
    }

    public void ChangeTab(int index)
    {
        if (GameManager.Instance.screenState == GameManager.ScreenStates.INPUT_SETTINGS)
            return;
        // With four States, any index of 4 or more wraps to 0.
        if (index >= System.Enum.GetValues(typeof(States)).Length)
            index = 0;

        // A minimap request while the map is locked jumps from no tab to the first visible of
        // quests or pets; from any open tab it closes the bar.
        if (index == 1 && canShowMapIndex == 0)
        {
            if (cur_state == States.disabled)
            {
                if (buttons[2].gameObject.activeInHierarchy)
                    index = 2;
                else if (buttons[3].gameObject.activeInHierarchy)
                    index = 3;
                else
                    index = 0;
            } else
                index = 0;
        }
        else
        {
            // Moves forward past hidden buttons. For example, index 2 with quests hidden becomes 3
            // if pets are visible; with both hidden it reaches 4 and wraps to 0. A null button
            // slot stops the search.
            while (buttons[index] != null && !buttons[index].gameObject.activeInHierarchy)
            {
                index++;
                if (index >= System.Enum.GetValues(typeof(States)).Length)
                {
                    index = 0;
                    break;
                }
            }
        }

        // Picking the open tab again closes it.
        if (cur_state == (States)index)
            cur_state = States.disabled;
        else
            cur_state = (States)index;

        FileBasedPrefs.SetInt("RTB_state", (int)cur_state);
        FileBasedPrefs.SetInt("OldPetsTab", 0);

        UpdateTabs();
        ShowMapScreen(false);
    }

    public void UpdateTabs()
    {
        for (int i = 0; i < bars.Length; i++)
            bars[i].SetActive(i == (int)cur_state);

        for (int i = 0; i < buttons.Length; i++)
            if (buttons[i] != null)
                buttons[i].GetComponentInChildren<Image>(true).color = i == (int)cur_state ? Color.white : Color.grey;
    }

    bool resetOnHide = false;
    float oldScale = 0;
    public void ShowMapScreen(bool show)
    {
        // When a reset is pending and the map is being hidden, this restores follow and the saved
        // FOV after a short delay.
        if (resetOnHide == true && show == false)
        {
            StartCoroutine(ResetFullscreenCoroutine());
            resetOnHide = false;
        }

        if (show == true && !MapFullscreen.activeInHierarchy)
            MapFullscreen.SetActive(true);
        minimap.fullscreen = show;
        minimap.UpdateMapBorder(true);
        if (show)
        {
            MapFullscreen.GetComponent<PRUI_Controller>().OnEnable();
            GameManager.Instance.ChangeState(show ? GameManager.ScreenStates.MAP : GameManager.ScreenStates.GAME);
        }
        else
            MapFullscreen.GetComponent<PRUI_Controller>().Hide();

        GameManager.Instance.ChangeState(show ? GameManager.ScreenStates.MAP : GameManager.ScreenStates.GAME);
    }

    IEnumerator ResetFullscreenCoroutine()
    {
        minimap.EnableFollow(false);

        yield return new WaitForSecondsRealtime(0.3f);

        minimap.EnableFollow(true);
        minimap.SetFov((int)oldScale);
    }

    public void ShowFullMap()
    {
        // Zooms the minimap out four steps before opening the fullscreen map.
        for (int i = 0; i < 4; i++)
            MinimapZoom(false);

        ShowMapScreen(true);
    }

    public void MinimapZoom(bool zoomIn)
    {
        if (zoomIn)
            minimap.ButtonZoomIn();
        else
            minimap.ButtonZoomOut();
    }

    public void ClearMapFog()
    {
        FOW_go.SetActive(false);
    }
}
