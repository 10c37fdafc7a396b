/*
 * Fills one skill row from an SO_Skill and lets the player buy its next level with character
 * levels. Initialize shows the icon, texts and price and enables the button when the player can
 * afford it. UpgradeSkill pays and raises the level, and Save writes the skill back.
 */
using UnityEngine;
using UnityEngine.UI;

public class SkillContainer : MonoBehaviour
{
    public Image IconBG;
    public Image Icon;
    public Text Title;
    public Text Description;
    public Text Price;
    public Button Upgrade;
    public Button HelpButton;

    public Help help;
    public SO_Skill skill;
    CharacterStatsManager CSM;
    public int lvl;

    public void SetCSM(CharacterStatsManager CSM)
    {
        // Only the first non-null manager is kept; later calls are ignored.
        if (CSM && this.CSM == null)
        {
            this.CSM = CSM;
        }
    }

    public void Initialize(SO_Skill skill)
    {
        // The skill is copied only once, so calling Initialize again keeps the copy's upgraded
        // level.
        if(this.skill == null)
        {
            SO_Skill.CopySkill(skill, out this.skill);
            this.skill.ReloadSkill();
        }

        Icon.sprite = this.skill.icon;
        Title.text = this.skill.Name;
        Description.text = this.skill.UpgrageClear;
        // The price is floor(skill level × 1.5); for example, skill level 3 costs floor(4.5) = 4
        // player levels.
        Price.text = Mathf.FloorToInt(this.skill.lvl * 1.5f).ToString();

        if (GameManager.Instance && GameManager.Instance.Player_Mine())
        {
            Upgrade.interactable = GameManager.Instance.Player_Mine() && GameManager.Instance.Player_Mine().lvl >= Mathf.FloorToInt(this.skill.lvl * 1.5f);
        }
        else
        {
            Upgrade.interactable = false;
        }

        Upgrade.transform.GetChild(1).GetComponentInChildren<Text>(true).text = Upgrade.interactable ? "+" : "";
    }

    public void ShowHelp()
    {
        help.HelpShow("skill_dsc_" + skill.nameID);
    }
    
    public void UpgradeSkill()
    {
        // The player's level is spent as currency, priced from the skill level before the
        // increment. CSM must have been set through SetCSM before this runs.
        GameManager.Instance.Player_Mine().lvl -= Mathf.FloorToInt(skill.lvl * 1.5f);
        skill.lvl++;
        Debug.Log($"Skill upgraded! ({skill.lvl})");
        CSM.UpgradeSkill();
    }

    public void Save()
    {
        skill.SaveSkill();
    }

   
}
