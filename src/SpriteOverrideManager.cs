using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// A registry of SpriteOverride tiles keyed by position rounded to 0.5.
/// </summary>
public class SpriteOverrideManager : MonoBehaviour {

    public static SpriteOverrideManager Instance;

    public void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
    }

    public void Start()
    {
        // Every tile of the scene has registered in its Awake by now, so each one finds all its
        // neighbours in the dictionary.
        foreach (KeyValuePair<Vector2, SpriteOverride> p in dictionary)
        {
            p.Value.Initialize();
        }
    }

    public Dictionary<Vector2, SpriteOverride> dictionary = new Dictionary<Vector2, SpriteOverride>();
    public void AddToDictionary(Vector2 position, SpriteOverride SO)
    {
        Vector2 key = new Vector2(MercenaryController.RoundToFraction(position.x, 0.5f), MercenaryController.RoundToFraction(position.y, 0.5f));
        // The first tile at a key wins. Later duplicates and null are ignored.
        if (!dictionary.ContainsKey(key) && SO != null)
        {
            dictionary.Add(key, SO);
        }
    }
}
