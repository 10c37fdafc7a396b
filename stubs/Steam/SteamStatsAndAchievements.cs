// Stand-in for the Steamworks.NET SteamStatsAndAchievements helper: without Steam an achievement is not unlocked.
using UnityEngine;

public class SteamStatsAndAchievements : MonoBehaviour
{
    public static void UnlockAchievement(string id)
    {
    }
}
