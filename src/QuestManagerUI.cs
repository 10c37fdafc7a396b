/*
 * Draws the quest journal, the detail panel for the selected quest and up to three followed
 * quests. Start loads the lists first, then restores the followed slots from "questInList0" to
 * "questInList2", because those slots are matched against the loaded quests. It then clears the
 * detail panel. ButtonFollowThisQuest moves the selected quest into or out of a slot and saves the
 * change. UpdateFollowedQuests redraws the slots and the follow button's label.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class QuestManagerUI : MonoBehaviour
{
    #region UI objects
    [Header("UI - Objects")]
    public Transform MainQuestsContainer;
    public Transform RadiantQuestsContainer;
    public GameObject QuestButton_Prefab;
    public GameObject QuestListItem_Prefab;
    #endregion

    #region UI -  Quest Description
    [Header("UI - Quest Description")]
    public Text QuestTitle;
    public Text QuestGoal;
    public Text QuestReward;
    public Text QuestDescription;
    public GameObject FollowButton;
    #endregion

    [Header("UI - Followed Quests")]
    [SerializeField]
    private Text[] questTexts = new Text[3];

    /// <summary>
    /// Slot i is saved under "questInList" + i as the quest's ID, and an empty string means the
    /// slot is free.
    /// </summary>
    private Quest[] questItems = new Quest[3];

    private QuestList QL;

    public Quest selected;

    private bool slotChanged;
   

    void Start()
    {
        questItems = new Quest[3];
        QL = FindObjectOfType<QuestList>();
        LoadQuestsUI();
        LoadFollowedQuests();

        SelectQuest(null);
        UpdateFollowedQuests();
    }

    #region Methods
    public void LoadQuestsUI()
    {
        // Daily quests are loaded into QuestList before its lists are turned into buttons.
        QL.LoadRadiantQuests();

        if (MainQuestsContainer.childCount > 0)
        {
            // Children are destroyed from the last index down and a button is built for each
            // quest, so every call starts from an empty container.
            for (int i = MainQuestsContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(MainQuestsContainer.GetChild(i).gameObject);
            }
        }
        if (RadiantQuestsContainer.childCount > 0)
        {
            for (int i = RadiantQuestsContainer.childCount - 1; i >= 0; i--)
            {
                Destroy(RadiantQuestsContainer.GetChild(i).gameObject);
            }
        }

        if (QL.questsMain.Count > 0)
        {
            foreach (Quest q in QL.questsMain)
            {
                GameObject go = Instantiate(QuestButton_Prefab, MainQuestsContainer);
                go.GetComponent<QuestButton>().SetQuest(q);
            }
        }
        if (QL.questsRadiant.Count > 0)
        {
            foreach (Quest q in QL.questsRadiant)
            {
                GameObject go = Instantiate(QuestButton_Prefab, RadiantQuestsContainer);
                go.GetComponent<QuestButton>().SetQuest(q);
            }
        }
    }


    /// <summary>
    /// Each quest is tested against the three saved IDs in slot order, and one that matches a slot
    /// is not tested against later slots; a saved ID with no loaded quest leaves its slot empty.
    /// </summary>
    void LoadFollowedQuests()
    {
        foreach (Quest q in QL.questsMain)
        {
            if (FileBasedPrefs.GetString("questInList0", "") != "" && FileBasedPrefs.GetString("questInList0", "") == q.questID)
            {
                questItems[0] = q;
                continue;
            }

            if (FileBasedPrefs.GetString("questInList1", "") != "" && FileBasedPrefs.GetString("questInList1", "") == q.questID)
            {
                questItems[1] = q;
                continue;
            }

            if (FileBasedPrefs.GetString("questInList2", "") != "" && FileBasedPrefs.GetString("questInList2", "") == q.questID)
            {
                questItems[2] = q;
                continue;
            }
        }
        foreach (Quest q in QL.questsRadiant)
        {
            if (FileBasedPrefs.GetString("questInList0", "") != "" && FileBasedPrefs.GetString("questInList0", "") == q.questID)
            {
                questItems[0] = q;
                continue;
            }

            if (FileBasedPrefs.GetString("questInList1", "") != "" && FileBasedPrefs.GetString("questInList1", "") == q.questID)
            {
                questItems[1] = q;
                continue;
            }

            if (FileBasedPrefs.GetString("questInList2", "") != "" && FileBasedPrefs.GetString("questInList2", "") == q.questID)
            {
                questItems[2] = q;
                continue;
            }
        }
    }

    public void ButtonFollowThisQuest()
    {
        slotChanged = false;

        if (questItems[0])
            print("selected: \"" + selected.questID + "\"\nquestItems[0]: \"" + questItems[0].questID + "\"");

        // A free slot takes the selected quest if it is not followed yet, or the slot holding it
        // is cleared, and either case ends the loop. With slots A, empty, empty, selecting B fills
        // slot 1 and selecting A clears slot 0. With three full slots and a new quest, nothing
        // changes.
        for (int i = 0; i < 3; i++)
        {
            if (questItems[i] == null && !FollowedContains(selected))
            {
                questItems[i] = selected;
                FileBasedPrefs.SetString("questInList" + i, questItems[i].questID);
                Debug.Log("index " + i + " is null, break");
            }
            else
            if (questItems[i] != null && string.Equals(questItems[i].questID, selected.questID))
            {
                questItems[i] = null;
                FileBasedPrefs.SetString("questInList" + i, "");
                Debug.Log("index " + i + " equals himself, break");
            }
            else
            {
                Debug.Log("continue... [" + i + "]");
                continue;
            }

            slotChanged = true;
            break;
        }

        UpdateFollowedQuests();
    }

    public void UpdateFollowedQuests()
    {
         for (int i = 0; i < questItems.Length; i++)
        {
            // A slot's parent object is shown only while the slot holds a quest, and its first
            // grandchild marks a ready quest.
            questTexts[i].transform.parent.gameObject.SetActive(questItems[i] != null);
            if (questItems[i] != null)
            {
                questTexts[i].text = questItems[i].DescriptionID();
                questTexts[i].transform.parent.GetChild(0).GetChild(0).gameObject.SetActive(questItems[i].IsReady);
            }
        }

        // The follow button reads OFF when the selected quest is already followed and ON
        // otherwise.
        if(FollowedContains(selected))
        {
            FollowButton.GetComponentInChildren<Text>(true).text = LanguageManager.Instance.GetTextValue("questFollowOFF");
        }
        else
        {
            FollowButton.GetComponentInChildren<Text>(true).text = LanguageManager.Instance.GetTextValue("questFollowON");
        }
    }

    bool FollowedContains(Quest q)
    {
        if(q != null)
        {
            for(int i = 0; i < questItems.Length; i++)
            {
                if (questItems[i] != null && questItems[i].questID == q.questID)
                {
                    return true;
                }
            }
        }

        return false;
    }

    public void SelectQuest(Quest q)
    {  
        // A null quest clears the panel and hides the follow button, but returns before selected
        // is set, so the previous selection stays.
        if(q == null)
        {
            QuestTitle.text = "";
            QuestGoal.text = "";
            QuestReward.text = "";
            QuestDescription.text = "";
            FollowButton.SetActive(false);
            return;
        }

        QuestTitle.text = LanguageManager.Instance.GetTextValue("questType_" + q.QType.ToString());
        QuestGoal.text = "<color=#FFB900FF>" + LanguageManager.Instance.GetTextValue("quest_GOAL") + "</color>" + q.DescriptionID();
        QuestReward.text = "<color=#FFB900FF>" + LanguageManager.Instance.GetTextValue("quest_REWARD") + "</color> +" + q.rewardValue + " " + LanguageManager.Instance.GetTextValue("ui_" + q.rewardStr);
        if (q.daily)
        {
            // Hours left are 24 minus the current hour, so at 15:40 it shows 9.
            QuestDescription.text = "<color=#FFB900FF>" + LanguageManager.Instance.GetTextValue("quest_DESCRIPTION") + "</color>" + LanguageManager.Instance.GetTextValue("quest_DAILY") + " " + (24 - DateTime.Now.Hour) + " " + LanguageManager.Instance.GetTextValue("ui_hours") + ")";
        }
        else
        {
            QuestDescription.text = "<color=#FFB900FF>" + LanguageManager.Instance.GetTextValue("quest_DESCRIPTION") + "</color>" + q.ToString();
        }

        FollowButton.SetActive(true);

        selected = q;

        // Relabels the follow button for the new selection.
        UpdateFollowedQuests();
    }
    #endregion
}
