/*
 * Creates daily quests, rebuilds them from saved data and routes game events into quest progress.
 * GenerateQuest rolls a type and target and scales the count by the day. It then writes the
 * target, a zero counter and the reward under keys built from the new questID.
 * GetRadiantQuestsList reads those keys back for each ID in "radiantToday". SendCondition advances
 * each unfinished matching quest in QuestList, pays daily completions in XP and redraws the
 * followed rows in QuestManagerUI.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SmartLocalization;

public class QuestManager : MonoBehaviour
{
    #region Arrays
    [Header("Data")]
    public List<Mob> mobsNames;
    public List<Mob.MobClassess> mobClasses;
    public List<Item> itemsArray;
    public List<Locations> locationsArray;
    #endregion
    #region Difficulty
    /// <summary>
    /// Chance that a kill quest names a single mob rather than a mob class.
    /// </summary>
    [Range(.05f, .95f)]
    public float mobsName_mobClassesCHANCE = .5f;
    private static QuestManagerUI QUI;
    #endregion
    #region Counts
    /// <summary>
    /// Target counts are drawn by uniform index, so repeated values are more likely; suffixes 1 to
    /// 3 are the tiers that GenerateQuest picks per type.
    /// </summary>
    private int[] countsEnumKills1 = new[] { 3, 5, 5, 5, 5, 7, 7, 7, 7, 8, 8, 8, 10, 10, 12, 12, 12, 15, 15, 20 };
    private int[] countsEnumKills2 = new[] { 2, 2, 3, 3, 3, 4, 4, 5, 5, 5, 5, 5, 5, 6, 6, 8, 8, 10, 12 };
    private int[] countsEnumKills3 = new[] { 1, 1, 1, 1, 2, 2, 2, 3, 3, 3, 4, 5 };

    private int[] countsEnumItems1 = new[] { 3, 3, 4, 4, 5, 5, 5, 5 };
    private int[] countsEnumItems2 = new[] { 2, 2, 3, 3, 3, 3, 4, 4, 4 };
    private int[] countsEnumItems3 = new[] { 1, 1, 1, 2, 2, 2, 2, 2, 3, 3 };

    private int[] countsEnumFloor1 = new[] { 4, 4, 5, 5, 5, 6, 6, 6, 6, 7, 7, 7, 8, 8, 10, 12 };
    private int[] countsEnumFloor2 = new[] { 3, 3, 3, 4, 4, 5, 5, 5, 6, 6, 6, 7, 8 };
    private int[] countsEnumFloor3 = new[] { 3, 3, 3, 3, 4, 4, 4, 4, 5, 5, 6, 6 };
    #endregion

    #region Audio
    [Header("Audio")]
    public AudioClip QuestDoneSound;
    #endregion


    private QuestList QL;
    private Character Char;

    private void Awake()
    {
        QL = FindObjectOfType<QuestList>();
        QUI = FindObjectOfType<QuestManagerUI>();
        Char = FindObjectOfType<Character>();
    }

    #region Methods

    public Quest GenerateQuest(int day)
    {
        Quest q = ScriptableObject.CreateInstance<Quest>();

        int id = 0;

        q.rewardStr = "gems";

        float value;

        int loop = 0;
        float coef = 1f;

        // Days 0 to 8 scale the count from 0.5 to 2.5 in steps of 0.25, and any other day,
        // negatives included, uses 3; day 3 turns a drawn 7 into floor(8.75) = 8.
        switch (day)
        {
            case 0:
                coef = .5f;
                break;
            case 1:
                coef = .75f;
                break;
            case 2:
                coef = 1f;
                break;
            case 3:
                coef = 1.25f;
                break;
            case 4:
                coef = 1.5f;
                break;
            case 5:
                coef = 1.75f;
                break;
            case 6:
                coef = 2f;
                break;
            case 7:
                coef = 2.25f;
                break;
            case 8:
                coef = 2.5f;
                break;
            default:
                coef = 3;
                break;
        }
        

        // Rerolls while the ID is already stored with a positive value, while a kill target's
        // creatureID key reads 0, or while a floor target's location plus "Endless" key reads 0;
        // after 125 tries the last roll is kept anyway.
        do
        {
            // A single roll splits the types 55% kill, 20% floor and 25% item.
            float r = UnityEngine.Random.value;
            if (r < 0.55f) //Kill Monsters 
            {
                if (UnityEngine.Random.value < mobsName_mobClassesCHANCE) // Kill someone
                {
                    id = UnityEngine.Random.Range(0, mobsNames.Count);
                    q.QType = QuestTypes.KILLING_MONSTERS;
                    q.conditionString = mobsNames[id].creatureID;
                }
                else // Kill someone someone class
                {
                    id = UnityEngine.Random.Range(0, mobClasses.Count);
                    q.QType = QuestTypes.KILLING_MONSTERS_CLASS;
                    q.conditionString = mobClasses[id].ToString();
                }

                // Only a named mob's tier lowers the target; a class quest counts any mob of its
                // class and takes the first tier.
                if (q.QType == QuestTypes.KILLING_MONSTERS && mobsNames[id].mobPriority == Mob.MobPriority.elite)
                {
                    q.conditionValue = countsEnumKills3[UnityEngine.Random.Range(0, countsEnumKills3.Length)];
                }
                else if (q.QType == QuestTypes.KILLING_MONSTERS && mobsNames[id].normalLvl >= 10)
                {
                    q.conditionValue = countsEnumKills2[UnityEngine.Random.Range(0, countsEnumKills2.Length)];
                }
                else
                {
                    q.conditionValue = countsEnumKills1[UnityEngine.Random.Range(0, countsEnumKills1.Length)];
                }

                q.conditionValue = Mathf.FloorToInt(q.conditionValue * coef);

                // Integer Random.Range excludes its upper bound, so the reward base is the count
                // times 2 or 3 here, 2 to 4 for floors and 3 or 4 for items.
                value = q.conditionValue * UnityEngine.Random.Range(2, 4);
            }
            else if (r < 0.75f) //Move to Floor
            {
                id = UnityEngine.Random.Range(0, locationsArray.Count);
                q.QType = QuestTypes.MOVE_TO_FLOOR;
                q.conditionString = locationsArray[id].ToString();

                // The floor tier follows the location's enum value: below 5, below 10, then the
                // rest.
                if ((int)locationsArray[id] < 5)
                {
                    q.conditionValue = countsEnumFloor1[UnityEngine.Random.Range(0, countsEnumFloor1.Length)];
                }
                else if ((int)locationsArray[id] < 10)
                {
                    q.conditionValue = countsEnumFloor2[UnityEngine.Random.Range(0, countsEnumFloor2.Length)];
                }
                else
                {
                    q.conditionValue = countsEnumFloor3[UnityEngine.Random.Range(0, countsEnumFloor3.Length)];
                }

                q.conditionValue = Mathf.FloorToInt(q.conditionValue * coef);

                value = q.conditionValue * UnityEngine.Random.Range(2, 5);
            }
            else //Find Item
            {
                id = UnityEngine.Random.Range(0, itemsArray.Count);
                q.QType = QuestTypes.FIND_ITEM;
                q.conditionString = itemsArray[id].Name;

                // The item tier follows PriceNormal: under 200, under 500, then the rest.
                if (itemsArray[id].PriceNormal < 200)
                {
                    q.conditionValue = countsEnumItems1[UnityEngine.Random.Range(0, countsEnumItems1.Length)];
                }
                else if (itemsArray[id].PriceNormal < 500)
                {
                    q.conditionValue = countsEnumItems2[UnityEngine.Random.Range(0, countsEnumItems2.Length)];
                }
                else
                {
                    q.conditionValue = countsEnumItems3[UnityEngine.Random.Range(0, countsEnumItems3.Length)];
                }

                q.conditionValue = Mathf.FloorToInt(q.conditionValue * coef);

                value = q.conditionValue * UnityEngine.Random.Range(3, 5);
            }

            // The ID is the type number, '~', then the target name; GetRadiantQuestsList splits it
            // back on '~'.
            q.questID = ((int)q.QType).ToString() + "~" + q.conditionString;

            
            loop++;
        }
        while ((FileBasedPrefs.GetInt(q.questID, 0) > 0 || (q.QType == QuestTypes.KILLING_MONSTERS && FileBasedPrefs.GetInt(mobsNames[id].creatureID, 0) == 0) || (q.QType == QuestTypes.MOVE_TO_FLOOR && FileBasedPrefs.GetInt(locationsArray[id].ToString() + "Endless", 0) == 0)) && loop < 125);

        // The clamp comes after the reward base was taken, so the reward follows the unclamped
        // count; on day 0 a drawn 1 becomes floor(0.5) = 0, then 3 here, with a reward base of 0.
        q.conditionValue = Mathf.Clamp(q.conditionValue, 3, 26);

        value /= 1f;
        // Rounds the base down to a multiple of 2.5, rounds up and then clamps to 5..50; a base of
        // 24 gives floor(9.6) = 9, then 22.5, then 23, while a base of 0 gives 5.
        value = Mathf.FloorToInt(value / 2.5f);
        value *= 2.5f;
        value = Mathf.Ceil(value);
        q.rewardValue = Mathf.Clamp((int)value, 5, 50);

        // The 1.2 bonus comes after the clamp, so the reward can reach ceil(50 × 1.2) = 60.
        if (FileBasedPrefs.GetInt("Ultimate", 0) == 1)
        {
            q.rewardValue = Mathf.CeilToInt(q.rewardValue * 1.2f);
        }

        q.InitBaseDescr();

        // GetRadiantQuestsList and Quest.CurrentValue read these keys back, and the stored target
        // also marks the ID as taken for later rolls.
        FileBasedPrefs.SetInt(q.questID, q.conditionValue);
        FileBasedPrefs.SetInt(q.questID + "_value", 0);
        FileBasedPrefs.SetInt(q.questID + "_reward", q.rewardValue);

        return q;
    }

    /// <summary>
    /// Builds a fresh Quest for each nonempty '*'-separated ID in "radiantToday", typed from the
    /// number before '~' and filled from that ID's saved target and reward; an empty string gives
    /// an empty list.
    /// </summary>
    public List<Quest> GetRadiantQuestsList()
    {
        List<Quest> qList = new List<Quest>();

        string radiant = FileBasedPrefs.GetString("radiantToday", "");

        if (radiant != "")
        {
            string[] strs = radiant.Split('*');
            foreach (string src in strs)
            {
                if (src != "")
                {
                    string[] signStr = src.Split('~');
                    Quest q = ScriptableObject.CreateInstance<Quest>();

                    q.questID = src;
                    // int.Parse throws if the text before '~' is not a number, and an ID without
                    // '~' makes signStr[1] throw.
                    q.QType = (QuestTypes)(int.Parse(signStr[0].ToString()));
                    q.conditionString = signStr[1];
                    q.conditionValue = FileBasedPrefs.GetInt(src, 0);
                    q.rewardStr = "gems";
                    q.rewardValue = FileBasedPrefs.GetInt(src + "_reward", 0);
                    q.daily = true;

                    q.InitBaseDescr();
                    qList.Add(q);
                }
            }
        }
        return qList;
    }

    public void SendMainQuest(int index)
    {
        // Only indexes above the saved "questMainIndex" are handed out; this method does not write
        // that key.
        if (index > FileBasedPrefs.GetInt("questMainIndex", 0))
        {
            QL.AddQuest(QL.questsMainList[index]);
            // The journal lists its rows when it starts, and main quests come later: list them anew.
            QUI.LoadQuestsUI();
        }
    }

    /// <summary>
    /// A nonzero valueINT sets progress to that absolute amount, and zero adds one; quests already
    /// ready are skipped.
    /// </summary>
    public void SendCondition(QuestTypes type, string value, int valueINT = 0)
    {
        if (!Char)
        {
            Char = FindObjectOfType<Character>();
        }

        if (QL.questsMain.Count > 0)
        {
            foreach (Quest q in QL.questsMain)
            {
                if (q.QType == type && q.conditionString == value && !q.IsReady)
                {
                    if (valueINT != 0)
                    {
                        q.SetValue(valueINT);
                    }
                    else
                    {
                        q.PlusOne();
                    }

                    // Checked after the write, so the message fires on the call that completes the
                    // quest.
                    if (q.IsReady)
                    {
                        GameManager.Instance.ShowMessage(LanguageManager.Instance.GetTextValue("quest") + " \"" + LanguageManager.Instance.GetTextValue("questType_" + q.QType.ToString()) + "\" " + LanguageManager.Instance.GetTextValue("questReady"), QuestDoneSound);
                    }
                    
                }
            }
        }
        if (QL.questsRadiant.Count > 0)
        {
            foreach (Quest q in QL.questsRadiant)
            {
                if (q.QType == type && q.conditionString == value && !q.IsReady)
                {
                    if (valueINT != 0)
                    {
                        q.SetValue(valueINT);
                    }
                    else
                    {
                        q.PlusOne();
                    }

                    if (q.IsReady)
                    {
                        GameManager.Instance.ShowMessage(LanguageManager.Instance.GetTextValue("quest") + " \"" + LanguageManager.Instance.GetTextValue("questType_" + q.QType.ToString()) + "\" " + LanguageManager.Instance.GetTextValue("questReady"), QuestDoneSound);
                        print("Daily Quest Reward: " + q.rewardValue);
                        // A daily completion pays rewardValue × 10 XP, so a reward of 15 gives
                        // 150.
                        Char.AddXP(q.rewardValue * 10);


                        // если это дневное задание - плюсуем УЖЕ ВЫПОЛНЕННЫЕ ЗАДАНИЯ
                        if (q.daily)
                        {
                            FileBasedPrefs.SetInt("todayCompleted", FileBasedPrefs.GetInt("todayCompleted", 0) + 1);
                            // Because this tests for equality, the day and the streak are recorded
                            // only on the second completion, and a third completion the same day
                            // leaves them alone.
                            if (FileBasedPrefs.GetInt("todayCompleted", 0) == 2)
                            {
                                FileBasedPrefs.SetInt("radiantQuest_DAY_COMPLETED", DateTime.Now.DayOfYear);
                                FileBasedPrefs.SetInt("consecutive", FileBasedPrefs.GetInt("consecutive", 0) + 1);
                            }
                        }
                    }  
                }
            }
        }

        // QUI is static, so a reference to a destroyed scene object tests false here and is looked
        // up again.
        if (!QUI)
        {
            QUI = FindObjectOfType<QuestManagerUI>();
        }

        QUI.UpdateFollowedQuests(); 
    }
    #endregion
}
