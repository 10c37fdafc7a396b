/*
 * Rebuilds the world map's quest list. Each build takes the radiant quests from the scene's
 * QuestManager, destroys any existing rows and adds one WorldMap_QuestItem row for every quest
 * that is not ready. Initialize can be called again to refresh the list.
 */
using UnityEngine;
using System.Collections.Generic;


public class WorldMap_QuestList : MonoBehaviour {

    public GameObject QuestItem_Prefab;
    public Transform QuestList_Parent;
    List<Quest> quests;

    public void Start()
    {
        Initialize();
    }

    public void Initialize()
    {
        quests = new List<Quest>();
        quests = FindObjectOfType<QuestManager>().GetRadiantQuestsList();

        if (QuestList_Parent.childCount > 0)
            for (int i = QuestList_Parent.childCount - 1; i >= 0; i--)
                Destroy(QuestList_Parent.GetChild(i).gameObject);

        foreach (Quest q in quests)
        {
            if (!q.IsReady) {
                Instantiate(QuestItem_Prefab, QuestList_Parent).GetComponent<WorldMap_QuestItem>().Set(q);
            }
        }
    }
}
