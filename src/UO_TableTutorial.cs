/*
 * Shows help on use: custom text, English when the saved "lang" is 0 and Russian otherwise, or
 * else the help for tutorialID. A table with neither an id nor English text picks a random
 * tutorial id, and its first use shows instead the next entry of randomTutorials, counted across
 * tables by the saved "tutIndx".
 */
using UnityEngine;

public class UO_TableTutorial : IUO
{
    public string tutorialID;
    public string[] randomTutorials;
    [TextArea(3, 6)] public string customTxt_RU;
    [TextArea(3, 6)] public string customTxt_EN;
    bool inRange;
    bool useRandomText;

    public override void Initialize()
    {
        if(tutorialID == "" && customTxt_EN == "")
        {
            tutorialID = randomTutorials[Random.Range(0, randomTutorials.Length)];
            useRandomText = true;
        }
    }

    public override void OnUse()
    {
        if(customTxt_EN != "")
            GameManager.Instance.HelpShowCustom(FileBasedPrefs.GetInt("lang", 0) == 0 ? customTxt_EN : customTxt_RU);
        else if(useRandomText && PlayerPrefs.GetInt("tutIndx", 0) < randomTutorials.Length)
        {
            GameManager.Instance.HelpShow(randomTutorials[PlayerPrefs.GetInt("tutIndx", 0)]);
            PlayerPrefs.SetInt("tutIndx", PlayerPrefs.GetInt("tutIndx")+1);
            useRandomText = false;
        }
        else
            GameManager.Instance.HelpShow(tutorialID);

    }
}
