/*
 * Holds one quest's target, reward and display text, while its progress counter lives in
 * FileBasedPrefs under questID plus "_value" rather than on the asset. InitBaseDescr must run on
 * an instance before DescriptionID, because the localized sentence sits in a private field that
 * starts empty. DescriptionID then adds live progress to that sentence. SetValue and PlusOne write
 * the counter and repaint the attached followed row.
 */
using UnityEngine;
using SmartLocalization;

[CreateAssetMenu(menuName = "Quests/-QuestObj")]
public class Quest : ScriptableObject
{
    /// <summary>
    /// Private with no SerializeField, so Unity does not save it and every instance, loaded or
    /// created at runtime, has to be filled by InitBaseDescr.
    /// </summary>
    private string baseDescr;
    [Header("Description")]
    public string questID;
    public Sprite icon;
    public QuestTypes QType;

    [Header("Condition")]
    public string conditionString;
    public int conditionValue;
    public bool daily = false;

    [Header("Reward")]
    public bool instantReward = false;
    public string rewardStr;
    public int rewardValue;
    
    public GameObject followedListItem;

    public string DescriptionID()
    {
        string str = baseDescr;

        // Floor and NPC quests show no counter; a kill quest at 2 of 5 reads "<text> (2/5)".
        if (QType != QuestTypes.MOVE_TO_FLOOR && QType != QuestTypes.TELL_WITH_NPC)
        {
            str += " (" + CurrentValue + "/" + conditionValue + ")";
        }

        return str;
    }

    public int CurrentValue
    {
        get
        {
            return FileBasedPrefs.GetInt(questID + "_value", 0);
        }
    }

    public void InitBaseDescr()
    {
        baseDescr = "";
        // The sentence is two localized halves, keyed by the type name plus "1" and "2", with the
        // target count between them.
        baseDescr += LanguageManager.Instance.GetTextValue("questUI_" + QType.ToString() + "1") + " " + conditionValue + LanguageManager.Instance.GetTextValue("questUI_" + QType.ToString() + "2") + " ";
        // Appends the quoted localized target name, picking the key prefix by type; TELL_WITH_NPC
        // and any other type add nothing.
        switch (QType)
        {
            case QuestTypes.KILLING_MONSTERS:
                baseDescr += "\"" + LanguageManager.Instance.GetTextValue("mobName_" + conditionString) + "\"";
                break;
            case QuestTypes.KILLING_MONSTERS_CLASS:
                baseDescr += "\"" + LanguageManager.Instance.GetTextValue("mobClass_" + conditionString) + "\"";
                break;
            case QuestTypes.FIND_ITEM:
                baseDescr += "\"" + LanguageManager.Instance.GetTextValue("trash_" + conditionString) + "\"";
                break;
            case QuestTypes.MOVE_TO_FLOOR:
                baseDescr += "\"" + LanguageManager.Instance.GetTextValue("locations_" + conditionString) + "\"";
                break;
            default:
                break;
        }
    }

    public string Reward
    {
        get
        {
            string str = "";

            return str;
        }
    }

    public bool IsReady
    {
        get
        {
            // With conditionValue 0 or less, the quest counts as ready before any progress.
            if(CurrentValue >= conditionValue)
            {
                return true;
            }
            return false;
        }
    }

    public void CheckQuest()
    {
        // Adds rewardValue to the int stored under the key named by rewardStr, only when the
        // target is met and the quest pays instantly.
        if (CurrentValue >= conditionValue && instantReward)
        {
            FileBasedPrefs.SetInt(rewardStr, FileBasedPrefs.GetInt(rewardStr, 0) + rewardValue);
        }
    }

    public void SetValue(int value)
    {
        FileBasedPrefs.SetInt(questID + "_value", value);
        UpdateFollowed();
    }

    public void PlusOne()
    {
        FileBasedPrefs.SetInt(questID + "_value", FileBasedPrefs.GetInt(questID + "_value", 0) + 1);
        UpdateFollowed();
    }

    public void UpdateFollowed()
    {
        // Unity's bool test also treats a destroyed row as absent. The row's first grandchild acts
        // as the ready mark.
        if (followedListItem)
        {
            followedListItem.GetComponentInChildren<UnityEngine.UI.Text>().text = DescriptionID();
            followedListItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(IsReady);
        }
    }

    public void DeleteQuest()
    {
        Debug.Log("Delete quest: " + questID);
    }
}
