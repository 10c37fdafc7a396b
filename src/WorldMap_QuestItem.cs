/*
 * Fills one quest row on the world map from a Quest. The icon comes from the quest type's index
 * into defaultIcons, so the array must follow the enum order in the tooltip. The title comes from
 * a localized "questType_" key, and the reward is shown with a leading "+".
 */
using UnityEngine;
using UnityEngine.UI;


public class WorldMap_QuestItem : MonoBehaviour {

    public Image icon;
    [Tooltip("KILLING_MONSTERS, KILLING_MONSTERS_CLASS, FIND_ITEM, MOVE_TO_FLOOR, TELL_WITH_NPC")]
    public Sprite[] defaultIcons = new Sprite[5];
    public Text title;
    public Text description;
    public Text reward;

    public void Set(Quest quest)
    {
        icon.sprite = defaultIcons[(int)quest.QType];
        title.text = SmartLocalization.LanguageManager.Instance.GetTextValue("questType_" + quest.QType.ToString());
        description.text = quest.DescriptionID();
        reward.text = "+" + quest.rewardValue;
    }
}
