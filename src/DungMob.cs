/*
 * Saved mob record that extends DungObject with a level, a float current health and a mercenary
 * flag, taking position, rotation and scale from a Transform.
 */
using UnityEngine;

[System.Serializable]
public class DungMob : DungObject
{
    public int lvl;
    public float hp_cur;
    public bool mercenary;//наемник

    public DungMob()
    {

    }
    public DungMob(Transform t, string path, int lvl, float hp, bool mercenary)
    {
        this.SetTransform(t);
        this.path = path;
        this.lvl = lvl;
        this.hp_cur = hp;
        this.mercenary = mercenary;
    }
    
}
