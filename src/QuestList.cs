/*
 * Keeps the player's main and daily quest lists and the pool of main quests that can be handed
 * out. AddQuest registers a quest once, keyed by questID in FileBasedPrefs. LoadRadiantQuests
 * rebuilds today's daily quests from the saved string through QuestManager. CheckQuestsList places
 * quests into three followed slots by their saved "_inList" numbers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class QuestList : MonoBehaviour
{
    public List<Quest> questsMain;
    public List<Quest> questsRadiant;
    public List<Quest> questsMainList;

    [Header("Effects")]
    public AudioClip GetMainQuest;
    public AudioClip GetRadiantQuest;


    public void AddQuest(Quest q)
    {
        // A nonzero value under questID means the quest was already given, so a repeat call does
        // nothing; daily quests store their target there and main quests store 1.
        if (FileBasedPrefs.GetInt(q.questID, 0) == 0)
        {
            if (q.daily)
            {
                questsRadiant.Add(q);

                FileBasedPrefs.SetInt(q.questID, q.conditionValue);
                FileBasedPrefs.SetInt(q.questID + "_reward", q.rewardValue);

                FindObjectOfType<GameManager>().ShowMessage(LanguageManager.Instance.GetTextValue("questGet1") + " \"" + q.DescriptionID() + "\"", GetRadiantQuest);
            }
            else
            {
                q.InitBaseDescr();
                questsMain.Add(q);
                FileBasedPrefs.SetInt(q.questID, 1);

                FindObjectOfType<GameManager>().ShowMessage(LanguageManager.Instance.GetTextValue("questGet1") + " \"" + LanguageManager.Instance.GetTextValue(q.questID) + "\"", GetMainQuest);
            }
        }   
    }

    public void CheckQuests(ref List<Quest> main, ref List<Quest> radiant)
    {
        foreach(Quest q in questsMain)
        {
            // Each main quest with a positive stored number goes into main, with conditionValue
            // overwritten by that number; radiant is not touched here.
            int value = FileBasedPrefs.GetInt(q.questID, 0);
            if(value > 0)
            {
                q.conditionValue = value;
                main.Add(q);
            }
        }
    }

    public void LoadRadiantQuests()
    {
        // Nothing loads while no daily IDs are saved, and duplicates are skipped by questID, so
        // repeated calls keep one entry per quest.
        if(FileBasedPrefs.GetString("radiantToday", "") != "")
        {
            List<Quest> lst = FindObjectOfType<QuestManager>().GetRadiantQuestsList();

            foreach (Quest q in lst)
            {
                bool add = true;
                foreach (Quest existing in questsRadiant)
                {

                    if (q.questID == existing.questID)
                    {
                        add = false;
                        break;
                    }
                }

                if(add)
                    questsRadiant.Add(q);
            }
        }
    }

    public Quest[] CheckQuestsList(List<Quest> main, List<Quest> radiant)
    {
        Quest[] questFollowed = new Quest[3];

        int slot = 0;

        // Slot numbers 1 to 3 map to indexes 0 to 2, and other values are ignored; radiant quests
        // are read after main ones, so on a shared slot the last quest read wins.
        foreach (Quest q in main)
        {
            slot = FileBasedPrefs.GetInt(q.questID + "_inList", 0);
            if(slot == 1)
            {
                questFollowed[0] = q;
            }else if (slot == 2)
            {
                questFollowed[1] = q;
            }else if (slot == 3)
            {
                questFollowed[2] = q;
            }
        }
        foreach (Quest q in radiant)
        {
            slot = FileBasedPrefs.GetInt(q.questID + "_inList", 0);

            if (slot == 1)
            {
                questFollowed[0] = q;
            }
            else if (slot == 2)
            {
                questFollowed[1] = q;
            }
            else if (slot == 3)
            {
                questFollowed[2] = q;
            }
        }

        return questFollowed;
    }
}
