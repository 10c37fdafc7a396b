// Stand-in for LapinerTools.Steam.UI's leaderboard popup, board and score row: with Steam absent the board stays empty.
using LapinerTools.uMyGUI;
using UnityEngine;

namespace LapinerTools.Steam.UI
{
    public class SteamLeaderboardsPopup : uMyGUI_Popup
    {
        public SteamLeaderboardsScoreEntryNode userData;

        public SteamLeaderboardsUI LeaderboardUI => GetComponentInChildren<SteamLeaderboardsUI>();
    }

    public class SteamLeaderboardsUI : MonoBehaviour
    {
        public void DownloadScores(string p_leaderboardName)
        {
            SteamLeaderboardsMain.Instance.DownloadScoresAroundUser(p_leaderboardName, 0, null);
        }
    }

    public class SteamLeaderboardsScoreEntryNode : MonoBehaviour, IuMyGUI_TreeBrowser_Node
    {
        public void uMyGUI_TreeBrowser_InitNode(object p_data)
        {
        }
    }
}
