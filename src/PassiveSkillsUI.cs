/*
 * Shows a pick-one panel of skills or starting classes, pausing play while it is open offline.
 * ShowUI reveals the Content objects and selects the default button. SelectSkill and
 * SelectStartClass each play a hide animation, then a shared coroutine hides the panel after one
 * real-time second, restores the time scale and clears the selection. SelectStartClass also
 * records the chosen class in saved prefs, and for two of its three choices it replaces the local
 * player with a new character that carries over inventory, level and experience.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PassiveSkillsUI : MonoBehaviour
{
    public static PassiveSkillsUI Instance;
    public GameObject[] Content;

    public HorizontalLayoutGroup group;
    public Text[] SkillsTitles;
    public Image[] SkillsIcons;
    public Text[] SkillsDescription;
    public Button DefaultSelection;

    Animator anim;
    Coroutine DisableTemp;

    private void Awake()
    {
        Instance = this;
        anim = GetComponent<Animator>();
        // Content starts inactive, so the first call to ShowUI opens the panel.
        foreach (var i in Content){i.SetActive(false);}
        group.enabled = false;
    }

    public void ShowUI()
    {
        // Opens only if there is content and the first Content object is inactive, so a second
        // call while the panel is open does nothing.
        if (Content.Length!=0 && !Content[0].activeInHierarchy)
        {
            anim.enabled = true;
            anim.SetTrigger("Show");
            foreach (var i in Content){i.SetActive(true);}
            //Update slots. Horisontal Group sucks. Needs tooo upd everytime!
            for (int i=0; i<group.transform.childCount; i++)
            {
                // Each child of the layout group gets centered anchors every time the panel opens.
                group.transform.GetChild(i).GetComponent<RectTransform>().anchorMin = new Vector2(0.5f, 0.5f);
                group.transform.GetChild(i).GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
            }
             
            // Time stops only when there is no GameManager or it is not connected, so an online
            // session keeps running under the panel.
            if (!GameManager.Instance || !GameManager.Instance.isConnected)
            {
                Time.timeScale = 0;
            }
            EventSystem.current.SetSelectedGameObject(DefaultSelection.gameObject);
        }
    }

    public void SelectSkill(int index)
    {
        anim.SetTrigger("Hide_"+index);
        // Any pending hide is stopped and restarted, so only one timer runs and the panel closes
        // one second after the latest choice.
        if (DisableTemp != null) StopCoroutine(DisableTemp);
        DisableTemp = StartCoroutine(DisableCoroutine());
    }
    public void SelectStartClass(int index)
    {
        anim.SetTrigger("Hide_"+index);
        if (DisableTemp != null) StopCoroutine(DisableTemp);
        DisableTemp = StartCoroutine(DisableCoroutine());

        // Index 0 sets curChar to 0 and keeps the current character; index 2 sets curChar to 1 and
        // spawns characters[1]; index 1 sets curChar to 2 and spawns characters[2].
        switch(index)
        {
            case 0:
                // bld_war is raised to 1 only when it is below 1, so a higher stored value is
                // kept.
                if (FileBasedPrefs.GetInt("bld_war", 0) < 1)
                {
                    FileBasedPrefs.SetInt("bld_war", 1);
                }
                FileBasedPrefs.SetInt("curChar", 0);
            break;
            case (2):
                // bld_war goes back to 0 only if it is exactly 1; bld_arch is then raised to 1 if
                // it is below 1.
                if (FileBasedPrefs.GetInt("bld_war", 0) == 1)
                {
                    FileBasedPrefs.SetInt("bld_war", 0);
                }
                if (FileBasedPrefs.GetInt("bld_arch", 0) < 1)
                {
                    FileBasedPrefs.SetInt("bld_arch", 1);
                }
                FileBasedPrefs.SetInt("curChar", 1);
                // Each occupied equipment slot is unequipped through the inventory before the
                // player's inventory list is copied.
                if (GameManager.Instance.Player_Mine().Weapon)
                {
                    GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Weapon);
                }
                if (GameManager.Instance.Player_Mine().Shield)
                {
                    GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Shield);
                }
                if (GameManager.Instance.Player_Mine().Body)
                {
                    GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Body);
                }
                if (GameManager.Instance.Player_Mine().Head)
                {
                    GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Head);
                }
                // The new character spawns at the old one's position and rotation and gets a new
                // list copied from the inventory. lvl is set before UpdateXPmax runs and xp_cur
                // after it, and the old player object is destroyed last because its values are
                // read up to that point.
                GameObject npc = (GameObject) Instantiate( FindObjectOfType<Generation>().characters[1], GameManager.Instance.Player_Mine().transform.position, GameManager.Instance.Player_Mine().transform.rotation );
                npc.GetComponent<Character>().inventory = new List<SO_Item>(GameManager.Instance.Player_Mine().inventory);
                npc.GetComponent<Character>().lvl = GameManager.Instance.Player_Mine().lvl;
                npc.GetComponent<Character>().UpdateXPmax();
                npc.GetComponent<Character>().xp_cur = GameManager.Instance.Player_Mine().xp_cur;
                Destroy(GameManager.Instance.Player_Mine().gameObject);
            break; 
            case (1):
                if (FileBasedPrefs.GetInt("bld_war", 0) == 1)
                {
                    FileBasedPrefs.SetInt("bld_war", 0);
                }
                if (FileBasedPrefs.GetInt("bld_wzrd", 0) < 1)
                {
                    FileBasedPrefs.SetInt("bld_wzrd", 1);
                }
                FileBasedPrefs.SetInt("curChar", 2);

                if (GameManager.Instance.Player_Mine().Weapon)
                {
                    GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Weapon);
                }
                if (GameManager.Instance.Player_Mine().Shield)
                {
                    GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Shield);
                }
                if (GameManager.Instance.Player_Mine().Body)
                {
                    GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Body);
                }
                if (GameManager.Instance.Player_Mine().Head)
                {
                    GameManager.Instance.Inventory.UnequipItem(EquipmentSlots.Head);
                }


                GameObject npc2 = (GameObject) Instantiate( FindObjectOfType<Generation>().characters[2], GameManager.Instance.Player_Mine().transform.position, GameManager.Instance.Player_Mine().transform.rotation );
                npc2.GetComponent<Character>().inventory = new List<SO_Item>(GameManager.Instance.Player_Mine().inventory);
                npc2.GetComponent<Character>().lvl = GameManager.Instance.Player_Mine().lvl;
                npc2.GetComponent<Character>().UpdateXPmax();
                npc2.GetComponent<Character>().xp_cur = GameManager.Instance.Player_Mine().xp_cur;
                Destroy(GameManager.Instance.Player_Mine().gameObject);
            break;
        }
    }

    IEnumerator DisableCoroutine()
    {
        // Uses a real-time wait, because ShowUI may have set timeScale to 0, which would stall a
        // scaled wait.
        yield return new WaitForSecondsRealtime(1f);
        foreach (var i in Content){i.SetActive(false);}
        // timeScale goes back to 1 whether or not ShowUI paused it.
        Time.timeScale = 1;
        EventSystem.current.SetSelectedGameObject(null);
    }
}
