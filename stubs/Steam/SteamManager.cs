// Stand-in for the Steamworks.NET SteamManager: Steam is not there, so it is never initialised.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}
