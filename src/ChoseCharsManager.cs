using UnityEngine;
using UnityEngine.UI;

// The character screen: the chosen class slot (FBP "curChar") and its free points.
public class ChoseCharsManager : MonoBehaviour
{
    public int classIndex;
    public Text skillPointsText;

    void Awake()
    {
        classIndex = FileBasedPrefs.GetInt("curChar", 0);
        UpdateSkillPoints();
    }

    public void UpdateSkillPoints()
    {
        if (skillPointsText) skillPointsText.text = FileBasedPrefs.GetInt("curPoints" + classIndex, 0).ToString();
    }
}
