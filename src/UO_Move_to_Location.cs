/*
 * Sends the player to another scene: forward to targetSceneID after saving prefs and the current
 * floor, or, with _returnToDungeon set, back to the scene stored under "prevLocation". Initialize
 * removes the gate while a saved counter is below condition_int.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UO_Move_to_Location : IUO
{
    public string targetSceneID;
    public bool _returnToDungeon;

    public string condition_str;
    public int condition_int;
    public bool removeAfterUse;

    public override void Initialize()
    {
        // Example: with condition_int 3 and a stored value of 2 the object is destroyed, while a
        // value of 3 keeps it; an empty condition_str skips the check.
        if (!string.IsNullOrEmpty(condition_str) && FileBasedPrefs.GetInt(condition_str) < condition_int)
        {
            Destroy(gameObject);
        }
        else base.Initialize();
    }

    public override void OnUse()
    {
        if (removeAfterUse && GetComponent<SavingObject>())
            GetComponent<SavingObject>().active = false;

        if (!_returnToDungeon)
        {
            PlayerPrefs.SetInt("helloFromGates", 1);
            GameManager.Instance.SavePrefs();
            FileBasedPrefs.SetInt("NeedLoading", 1);
            GameManager.Instance.GetComponent<DungeonSaving>().SaveFloor(false);
            Fading.LoadScene(targetSceneID);
            PlayerPrefs.SetString("prevLocation", SceneManager.GetActiveScene().name);
        }
        else
        {
            Fading.LoadScene(PlayerPrefs.GetString("prevLocation"), false, true, true);
            PlayerPrefs.SetInt("helloFromGates", 0);
        }
    }
}
