/*
 * Plain serializable record of a run's state: player position and rotation, equipped item slots,
 * current stats and progress counters, the current location and its generated floor cells, and
 * per-location flags.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Dung
{
    public Vector2 position;
    public Quaternion rotation;
    public DungItem head, body, shield, weapon, shieldWeapon,  art1,art2,art3;

    /// <summary>
    /// Current hit points, mana and experience are whole numbers here, unlike DungMob, which keeps
    /// its hp_cur as a float.
    /// </summary>
    public int hp_cur, mp_cur, xp_cur, inv_mod;
    public bool fullSaving;
    public int deep;
    public int score;//очки
    public int killedMobs;
    
    public int location;//секция локации
    public int locationGen;//случайная локация в генераторе
    public string locationName;
    public string sceneName;
    public bool petAlive;



    public List<Vector2Int> floor;
    public Vector2Int floorSize;
    public bool staticLocation;
    public int maxMobs;

    public bool wasCleared, healingAvailable, teleportAvailable;
}
