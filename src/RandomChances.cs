/*
 * Two weighted random pickers. WeightedRandom_GameObject.GetRandomItem picks a prefab, and an
 * entry flagged weightOfChilds stands for each child of its item at the same weight.
 * ManualRoomChances.GetRandomItem picks a hand-made palace room allowed at the current depth. Both
 * add weights into a running total and return the first entry whose running sum exceeds a random
 * roll.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Tilemaps;

using R_type = PalaceRoom;

[System.Serializable]
public class WeightedRandom_GameObject
{
    public GameObject item;
    public bool weightOfChilds = false;

    [Range(0, 100)]
    public int value = 50;

    public WeightedRandom_GameObject(GameObject item, int value)
    {
        this.item = item;
        this.value = value;
    }

    public static WeightedRandom_GameObject GetRandomItem(WeightedRandom_GameObject[] array)
    {
        var list = new List<WeightedRandom_GameObject>();
        var maxValue = 0;
        foreach (WeightedRandom_GameObject entry in array)
        {
            if (!entry.weightOfChilds)
            {
                list.Add(entry);
                maxValue += entry.value;
            }
        }

        // Child entries are appended after all plain entries, so they always come last in the roll
        // order.
        foreach (WeightedRandom_GameObject entry in array)
        {
            if (entry.weightOfChilds)
                for (int j = 0; j < entry.item.transform.childCount; j++)
                {
                    list.Add(new WeightedRandom_GameObject(entry.item.transform.GetChild(j).gameObject, entry.value));
                    maxValue += entry.value;
                }
        }

        Debug.Log("WR_GO - array:" + array.Length + ", list: " + list.Count);

        // Example: plain weights 50 and 30, plus a parent of weight 20 with two children, give 50,
        // 30, 20, 20 and maxValue 120. Then r 0–49 picks the first, 50–79 the second, and 80–99
        // and 100–119 the two children.
        var r = Random.Range(0, maxValue);

        Debug.Log("WR_GO - r:" + r + ", maxValue: " + maxValue);

        maxValue = 0;
        for (int i = 0; i < list.Count; i++)
        {
            maxValue += list[i].value;
            if (maxValue > r)
            {
                Debug.Log("WR_GO: " + i + " : " + list[i].item.name);
                return list[i];
            }
        }
        // Reached when the weights add up to zero, since no running sum can then exceed r.
        return null;
    }
}

[System.Serializable]
public class ManualRoomChances
{
    [Range(0, 15)]
    [Header("Manual Room")]
    public int value = 5;
    public R_type ManualRoom;
    public int minFloor;

    /// <summary>
    /// Only rooms with minFloor at or below curDeep and at least one door take part; with none, it
    /// returns null.
    /// </summary>
    public static R_type GetRandomItem(ManualRoomChances[] array)
    {
        var list = new List<ManualRoomChances>();
        var maxValue = 1;
        // The depth comes from the PlayerPrefs key "curDeep", defaulting to 1 when unset.
        var curdeep = PlayerPrefs.GetInt("curDeep", 1);
        foreach (ManualRoomChances entry in array)
        {
            if (entry.minFloor <= curdeep)
            {
                if (entry.ManualRoom.DoorEst > -1 ||
                    entry.ManualRoom.DoorNorth > -1 || 
                    entry.ManualRoom.DoorSouth > -1 || 
                    entry.ManualRoom.DoorWest > -1)
                {
                    list.Add(entry);
                    maxValue += entry.value;
                }
            }
        }
        // Example: weights 5, 3 and 4 give maxValue 13 and r in 0–11. Then r 0–4 picks the first
        // room, 5–7 the second, and 8–11 the third.
        int r = UnityEngine.Random.Range(0, (maxValue - 1));
        maxValue = 0;
        for (int i = 0; i < list.Count; i++)
        {
            maxValue += list[i].value;
            if (maxValue > r)
            {
                return list[i].ManualRoom;
            }
        }
        return null;
    }
}
