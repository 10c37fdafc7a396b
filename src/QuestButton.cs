/*
 * Shows one quest as a journal button and passes it to QuestManagerUI when pressed; the icon and
 * text are refreshed on SetQuest and each time the button is enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class QuestButton : MonoBehaviour
{
    public Image Icon;
    public Text Title;
    public Text Description;

    [TooltipAttribute("KILLING_MONSTERS, KILLING_MONSTERS_CLASS, FIND_ITEM, MOVE_TO_FLOOR, TELL_WITH_NPC")]
    public Sprite[] defaultIcons = new Sprite[5];

    public Quest quest;

    private void OnEnable()
    {
          UpdateDescription();
    }

    public void SetQuest(Quest q)
    {
        quest = q;
        UpdateDescription();
    }

    void UpdateDescription()
    {
        if (quest)
        {
            if (quest.daily)
            {
                // Indexed by the QuestTypes value, so defaultIcons must follow the enum order
                // given in the tooltip.
                Icon.sprite = defaultIcons[(int)quest.QType];
                Title.text = LanguageManager.Instance.GetTextValue("questType_" + quest.QType.ToString());
            }
            else
            {
                Icon.sprite = quest.icon;
                Title.text = "NO TRANSLATE";
            }

            if (quest.IsReady)
            {
                // A finished quest shows the localized done text instead of its progress.
                Description.text = LanguageManager.Instance.GetTextValue("questDONE");
            }
            else
            {
                Description.text = quest.DescriptionID();
            }
        }
    }

    public void SelectQuestButton()
    {
        FindObjectOfType<QuestManagerUI>().SelectQuest(quest);
    }
}
