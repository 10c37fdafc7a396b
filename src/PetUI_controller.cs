/*
 * Shows and spends upgrade points for the current character's pet. Every value lives in
 * FileBasedPrefs: the character index comes from "curChar", the spendable points from "curPoints"
 * plus that index, and each pet stat level from the pet name, the index and a suffix _hp, _dmg or
 * _def. SelectPet loads the pet, fills the panel and calls CheckUPD to enable the plus buttons.
 * Upd and ResetCurrentPet change the stored levels and points, then call SelectPet again so the
 * panel and the character manager's point display agree.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class PetUI_controller : MonoBehaviour
{
    public Image icon;

    public Text[] stats_value;
    public Text[] stats_percent;
    public Text[] stats_price;
    public Text[] stats_plus;
    public Slider[] stats_slider;

    public Text lvl;
    public Text Title;

    public Button[] upd_buttons;

    /// <summary>
    /// Set by SelectPet. Upd, CheckUPD and ResetCurrentPet build their keys from it, so a pet has
    /// to be selected first.
    /// </summary>
    PetsDB.Pets curPet;

    public void CheckMyPet()
    {
        if (PetsDB.Instance)
        {
            // The saved "pet" plus index string is compared with each pet prefab's creatureID with
            // the index appended. The first match is selected by its array position, cast to a
            // PetsDB.Pets value.
            for (int i = 0; i<PetsDB.Instance.AllPets.Length; i++)
            {
                if (FileBasedPrefs.GetString("pet" + FileBasedPrefs.GetInt("curChar", 0), "") == PetsDB.Instance.AllPets[i].GetComponent<Mob>().creatureID + FileBasedPrefs.GetInt("curChar", 0).ToString())
                {
                    SelectPet((PetsDB.Pets)i, FileBasedPrefs.GetInt("curPoints" + FindObjectOfType<ChoseCharsManager>().classIndex));
                    return;
                }
            }
        }
        // If there is no pets database or no match, the panel is left blank.
        SelectPet();
    }

    /// <summary>
    /// Blanks the panel: clears the icon, level and title, and hides the stats block found two
    /// parents above the first value text.
    /// </summary>
    public void SelectPet()
    {
        icon.color = Color.clear;
        stats_value[0].transform.parent.parent.gameObject.SetActive(false);
        lvl.text = "";
        Title.text = "";
    }

    public void ResetCurrentPet()
    {
        //Back points
        if(FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") > 0)
        {
            // Upgrading to level k costs k points, so a stat at level n cost n+(n-1)+...+1 in
            // total. This loop refunds exactly that amount; for example, level 3 gives back 3+2+1
            // = 6 points. The level is then set to zero.
            for (int i = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp"); i > 0; i--)
            {
                FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0)) + i);
            }
            FileBasedPrefs.SetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", 0);
        }

        // The same refund for the damage level.
        if (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") > 0)
        {
            for (int i = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg"); i > 0; i--)
            {
                FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0)) + i);
            }
            FileBasedPrefs.SetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", 0);
        }

        // The same refund for the defence level.
        if (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") > 0)
        {
            for (int i = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def"); i > 0; i--)
            {
                FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0)) + i);
            }
            FileBasedPrefs.SetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", 0);
        }

        // Redraws the panel with the new balance and tells the character manager, so its point
        // counter matches.
        SelectPet(curPet, FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0)));

        FindObjectOfType<ChoseCharsManager>().UpdateSkillPoints();
    }

    public void SelectPet(PetsDB.Pets pet, int curPoints)
    {
        curPet = pet;
        stats_value[0].transform.parent.parent.gameObject.SetActive(true);

        // LoadPet is called with false, and the returned object's Mob supplies the base icon,
        // level and stats shown below.
        GameObject go = PetsDB.Instance.LoadPet(pet, false);

        Mob m = go.GetComponent<Mob>();

        icon.color = Color.white;
        icon.sprite = m.icon;

        lvl.text = m.lvl.ToString();

        Title.text = LanguageManager.Instance.GetTextValue("mobName_" + pet);

        stats_value[0].text = LanguageManager.Instance.GetTextValue("skillUI_hp0") +": " + m.HP_max.ToString("F1");
        stats_value[1].text = LanguageManager.Instance.GetTextValue("itemStats_weaponDamage") + ": " + m.attackDamage.ToString("F2");
        // The defence label is picked directly from "lang", with 1 giving Russian. It is followed
        // by the armour value and the damage reduction from CharacterStatsManager.ArmorPersent
        // shown as a percent.
        stats_value[2].text = (FileBasedPrefs.GetInt("lang") == 1 ? "Защита: " : "Defence: ") + m.Armor.ToString("F0") + "\n-" + (CharacterStatsManager.ArmorPersent(m) * 100).ToString("F1") + "%";

        // Bonus per level: 7% health, 12% damage and 5 defence, the last shown without a percent
        // sign. For example, health level 2 shows +14%.
        stats_percent[0].text = "+" + (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") * 7).ToString() + "%";
        stats_percent[1].text = "+" + (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") * 12).ToString() + "%";
        stats_percent[2].text = "+" + (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") * 5).ToString() + "";

        stats_slider[0].value = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp");
        stats_slider[1].value = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg");
        stats_slider[2].value = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def");

        // The shown price is the level + 1, which is the cost of the next upgrade that Upd will
        // deduct.
        stats_price[0].text = (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") + 1).ToString();
        stats_price[1].text = (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") + 1).ToString();
        stats_price[2].text = (FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") + 1).ToString();

        CheckUPD();
    }

    public void CheckUPD()
    {
        // A plus button is enabled when the points cover the next level (level + 1) and the total
        // of all three levels after this upgrade stays below ten times "bld_animals". For example,
        // with bld_animals 2 and levels 5, 6, 7, the total after upgrading is 19 < 20, so it is
        // allowed. Levels 6, 6, 7 would reach 20, so that upgrade is blocked.
        upd_buttons[(int)Stats.hp].interactable = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") + 1 <= FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0)) &&
        1 + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") < FileBasedPrefs.GetInt("bld_animals") * 10;
        stats_plus[(int)Stats.hp].text = upd_buttons[(int)Stats.hp].interactable ? "+" : "";

        upd_buttons[(int)Stats.dmg].interactable = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") + 1 <= FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0)) &&
        1 + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") < FileBasedPrefs.GetInt("bld_animals") * 10;
        stats_plus[(int)Stats.dmg].text = upd_buttons[(int)Stats.dmg].interactable ? "+" : "";

        upd_buttons[(int)Stats.def].interactable = FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") + 1 <= FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0)) &&
        1 + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") + FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") < FileBasedPrefs.GetInt("bld_animals") * 10;
        stats_plus[(int)Stats.def].text = upd_buttons[(int)Stats.def].interactable ? "+" : "";
    }

    /// <summary>
    /// The index follows Stats. Each branch raises one level by one and subtracts the new level
    /// from the points, so going from 2 to 3 costs 3. Upd itself checks no balance.
    /// </summary>
    public void Upd(int index)
    {
        if(index == (int)Stats.hp)
        {
            FileBasedPrefs.SetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp", FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp") + 1);
            FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0)) - FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_hp"));
        }
        else if (index == (int)Stats.dmg)
        {
            FileBasedPrefs.SetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg", FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg") + 1);
            FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FindObjectOfType<ChoseCharsManager>().classIndex) - FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_dmg"));
        }
        else if (index == (int)Stats.def)
        {
            FileBasedPrefs.SetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def", FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def") + 1);
            FileBasedPrefs.SetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0), FileBasedPrefs.GetInt("curPoints" + FindObjectOfType<ChoseCharsManager>().classIndex) - FileBasedPrefs.GetInt(curPet.ToString() + FileBasedPrefs.GetInt("curChar", 0).ToString() + "_def"));
        }

        SelectPet(curPet, FileBasedPrefs.GetInt("curPoints" + FileBasedPrefs.GetInt("curChar", 0)));

        FindObjectOfType<ChoseCharsManager>().UpdateSkillPoints();
    }

    /// <summary>
    /// Indexes the texts, sliders and buttons arrays and selects the branch in Upd: index 0 of each
    /// array is health, 1 is damage and 2 is defence.
    /// </summary>
    public enum Stats
    {
        hp = 0,
        dmg = 1,
        def = 2,
    }
}
