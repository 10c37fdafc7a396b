/*
 * Serializable item entry storing a path, optional effect strings, a stack count and a quality
 * value.
 */
using UnityEngine;

[System.Serializable]
public class DungItem
{
    public string path;
    public string[] effects;
    public int count;
    public int quality;//качество для гильдейских предметов


    public DungItem(string path, int count = 1, string[] effects = null, int quality = 0)
    {
        this.path = path;
        // effects stays null when the argument is omitted, so code reading it may meet a null
        // array.
        this.effects = effects;
        this.count = count;
        this.quality = quality;
    }
}
