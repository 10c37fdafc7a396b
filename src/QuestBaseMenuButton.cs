/*
 * Fills one row of a quest list and pays out its reward. Initialize must run first, because
 * GetReward reads the quest it stores. GetReward drops that quest's ID from the saved
 * "radiantToday" string, spawns the gem effect at the reward button, destroys the row and can
 * schedule a list rebuild on BaseManager.
 */
using SmartLocalization;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class QuestBaseMenuButton : MonoBehaviour
{
    public GameObject checkmark;
    public Text questDescription;
    public GameObject getRewardButton;
    public Text rewardValue;
    public Image rewardIcon;

    private Quest q;

    public Vector2 minDescrPosition;
    public Vector2 maxDescrPosition;

    public GameObject FloatGemPREFAB;

    public void Initialize(Quest q)
    {
        // A ready quest shows its checkmark and reward button and takes the min layout, where x
        // sets the description's left offset and y its width; otherwise the max values are used.
        if (q.IsReady)
        {
            checkmark.SetActive(true);
            getRewardButton.SetActive(true);

            questDescription.rectTransform.offsetMin = new Vector2(minDescrPosition.x, questDescription.rectTransform.offsetMin.y);
            questDescription.rectTransform.sizeDelta= new Vector2(minDescrPosition.y, questDescription.rectTransform.sizeDelta.y);
        }
        else
        {
            checkmark.SetActive(false);
            getRewardButton.SetActive(false);

            questDescription.rectTransform.offsetMin = new Vector2(maxDescrPosition.x, questDescription.rectTransform.offsetMin.y);
            questDescription.rectTransform.sizeDelta = new Vector2(maxDescrPosition.y, questDescription.rectTransform.sizeDelta.y);
        }

        questDescription.text = q.DescriptionID();
        rewardValue.text = "+" + q.rewardValue.ToString();

        this.q = q;
    }

    /// <summary>
    /// Rebuilds "radiantToday" without this questID and the empty entry after the last '*',
    /// keeping the '*' separator after each kept entry.
    /// </summary>
    public void GetReward(bool reload = true)
    {
        // For example, "1~a*3~b*" with questID "1~a" splits into "1~a", "3~b" and an empty entry,
        // and is saved back as "3~b*".
        string[] readyToday = FileBasedPrefs.GetString("radiantToday", "").Split('*');
        string str = "";

        foreach(string id in readyToday)
        {
            if(id != "" && id != q.questID)
            {
                str += id + "*";
            }
        }
        FileBasedPrefs.SetString("radiantToday", str);

        BaseManager.Instance.GemsSpawn(FloatGemPREFAB, getRewardButton.GetComponent<RectTransform>().position, q.rewardValue);

        q.DeleteQuest();
        // The rebuild below is invoked 0.015 s from now, so it runs after this row's 0.01 s
        // destroy delay has passed.
        Destroy(gameObject, 0.01f);

        if (reload)
        {
            BaseManager.Instance.Invoke("CheckTodayQuestsToList", 0.015f);
        }
    }
    /// <summary>
    /// Hides and re-shows the daily quest panel 0.2 s apart; it only waits when started as a
    /// coroutine.
    /// </summary>
    IEnumerator ReloadDailyQuests()
    {
        Debug.Log("hide");
        BaseManager.Instance.ShowDailyQuestsWithoutChangeState(false);
        yield return new WaitForSeconds(0.2f);
        Debug.Log("show");
        BaseManager.Instance.ShowDailyQuestsWithoutChangeState(true);
    }
    void ShowDailyQuestsWithoutChangeState()
    {
        BaseManager.Instance.ShowDailyQuestsWithoutChangeState(true);
    }
}
