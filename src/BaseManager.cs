using System;
using UnityEngine;
using UnityEngine.UI;

// The base scene: money and gem counters, and the daily quests panel. A new day (PP
// year/month/day, which a new game sets a year back) brings a fresh set of daily quests.
public class BaseManager : MonoBehaviour
{
    public static BaseManager Instance;

    public Text moneyText;
    public Text gemsText;

    [Header("Daily quests")]
    public GameObject dailyQuestsPanel;
    public Transform questsListRoot;
    public QuestBaseMenuButton questButtonPrefab;
    public int dailyQuestsCount = 3;

    [Header("Flying gems")]
    public Transform coinsRoot;
    public RectTransform gemsCounter;

    void Awake()
    {
        Instance = this;
        UpdateMoneyText();
    }

    public void UpdateMoneyText()
    {
        if (moneyText) moneyText.text = FileBasedPrefs.GetInt("money", 0).ToString();
        if (gemsText) gemsText.text = FileBasedPrefs.GetInt("gems", 0).ToString();
    }

    // Spawns count flying gems worth one each; every gem is credited when it reaches the counter.
    public void GemsSpawn(GameObject prefab, Vector3 position, int count)
    {
        for (int i = 0; i < count; i++)
        {
            BaseCoinsUpper gem = Instantiate(prefab, position + (Vector3)UnityEngine.Random.insideUnitCircle * 20f, Quaternion.identity, coinsRoot).GetComponent<BaseCoinsUpper>();
            gem.value = 1;
            gem.active = true;
            if (gemsCounter) gem.targetPosition = gemsCounter.localPosition;
            gem.Initialize();
        }
    }

    public void ShowDailyQuestsWithoutChangeState(bool show)
    {
        dailyQuestsPanel.SetActive(show);
        if (show) CheckTodayQuestsToList();
    }

    // Generates today's quests on a new day, then lists the quests of "radiantToday".
    public void CheckTodayQuestsToList()
    {
        QuestManager qm = FindObjectOfType<QuestManager>();
        DateTime now = DateTime.Now;
        if (new DateTime(PlayerPrefs.GetInt("year", 1), Math.Max(1, PlayerPrefs.GetInt("month", 1)), Math.Max(1, PlayerPrefs.GetInt("day", 1))) < now.Date)
        {
            string today = "";
            for (int i = 0; i < dailyQuestsCount; i++)
                today += qm.GenerateQuest(FileBasedPrefs.GetInt("consecutive", 0)).questID + "*";
            FileBasedPrefs.SetString("radiantToday", today);
            FileBasedPrefs.SetInt("todayCompleted", 0);
            PlayerPrefs.SetInt("year", now.Year);
            PlayerPrefs.SetInt("month", now.Month);
            PlayerPrefs.SetInt("day", now.Day);
            PlayerPrefs.SetInt("hour", now.Hour);
        }

        foreach (Transform row in questsListRoot)
            Destroy(row.gameObject);
        foreach (Quest q in qm.GetRadiantQuestsList())
            Instantiate(questButtonPrefab, questsListRoot).Initialize(q);
    }
}
