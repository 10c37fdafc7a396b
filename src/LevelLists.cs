/*
 * Serializable wrapper around a list of mob prefabs, embedded in other components.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
[System.Serializable]
public class LevelLists
{
    [FormerlySerializedAs("mobsList")]
    public List<GameObject> mobsList;
}
