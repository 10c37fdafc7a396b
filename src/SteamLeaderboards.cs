/*
 * Connects Steam leaderboards to the leaderboard popup. UpdateScore maps a location index to a
 * board name and opens the "steam_leaderboard" popup on that board. When asked, it also requests
 * the scores around the current user. That request's callback, and the OnDownloadedScores handler
 * subscribed in Start and removed in OnDestroy, each take the first entry flagged as the current
 * user's and pass it to the popup's userData tree browser. The static callback reaches a component
 * through FindObjectOfType, so a SteamLeaderboards and a SteamLeaderboardsPopup must be in the
 * scene when results arrive.
 */
using LapinerTools.Steam.Data;
using LapinerTools.Steam.UI;
using LapinerTools.uMyGUI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class SteamLeaderboards : MonoBehaviour
{
    public Sprite[] heroIcons;
    private static List<string> logs = new List<string>();
    /// <summary>
    /// Current user's entry, written by OnDownloadedScores or by an UpdateScore callback; it keeps
    /// its old value when a result has no entry for the user.
    /// </summary>
    public LapinerTools.Steam.Data.LeaderboardsScoreEntry m_userScore;


    /// <summary>
    /// Static copy of the user's GlobalRank, set only by the UpdateScore callbacks.
    /// </summary>
    public static int playerNumber;
    void Start()
    {
        // Reads the library singleton through SteamMainBase each time rather than caching it.
        LapinerTools.Steam.SteamMainBase<LapinerTools.Steam.SteamLeaderboardsMain>.Instance.IsDebugLogEnabled = true;
        LapinerTools.Steam.SteamMainBase<LapinerTools.Steam.SteamLeaderboardsMain>.Instance.OnDownloadedScores += OnDownloadedScores;
    }

    void OnEnable()
    {
        // OnEnable runs before Start, so the details length is already 64 when the handler is
        // subscribed and again after each re-enable.
        LapinerTools.Steam.SteamMainBase<LapinerTools.Steam.SteamLeaderboardsMain>.Instance.ScoreDownloadDetailsLength = 64;
    }

    /// <summary>
    /// Handles every score download the library reports, not only the ones UpdateScore starts.
    /// </summary>
    private void OnDownloadedScores(LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs)
    {
        Debug.Log("count: " + p_leaderboardArgs.Scores.Count);
        foreach (LapinerTools.Steam.Data.LeaderboardsScoreEntry entry in p_leaderboardArgs.Scores)
        {
            // ignore it when it's not ours
            if (entry.IsCurrentUserScore == false)
            {
                continue;
            }

            // The first entry flagged as the user's wins, and break ends the loop. If no entry is
            // flagged, nothing is stored and the popup is not touched.
            m_userScore = entry;

            Debug.Log("User stuff:" + m_userScore.ToString());

            Debug.Log("Got details: " + m_userScore.DetailsDownloadedAsString);
            // Throws if no SteamLeaderboardsPopup exists in the scene when the event fires.
            FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(m_userScore);
            break;
        }
    }

    void OnDestroy()
    {
        // Reads Instance only when one is set, so teardown does not depend on the singleton still
        // existing.
        if (LapinerTools.Steam.SteamMainBase<LapinerTools.Steam.SteamLeaderboardsMain>.IsInstanceSet == true)
        {
            LapinerTools.Steam.SteamMainBase<LapinerTools.Steam.SteamLeaderboardsMain>.Instance.OnDownloadedScores -= OnDownloadedScores;
        }
    }

    /// <summary>
    /// The argument is a location index, since WorldManager passes locationIndex. Only 1, 2,
    /// 5, 7, 9 and 12 have boards. Any other index does nothing, and the popup does not open.
    /// </summary>
    public static void UpdateScore(int locationIndex, bool loadUser = true)
    {
        switch (locationIndex)
        {
            // Each case pairs one index with one board name; for example WorldManager with
            // locationIndex 5 uses "loc_prison". After the optional user request, every case shows
            // the popup, casts it to SteamLeaderboardsPopup and starts DownloadScores on the same
            // board. The popup registered as "steam_leaderboard" must be of that type, or the cast
            // throws.
            case 1:
                            // loadUser false skips only the around-user request; the popup still
                            // opens and downloads the board.
                            if (loadUser)
                            {
                // Requests "loc_crypt1" around the current user, passing 12. The delegate first
                // hides the "loading" popup, even when no returned entry belongs to the user.
                LapinerTools.Steam.SteamMainBase<LapinerTools.Steam.SteamLeaderboardsMain>.Instance.DownloadScoresAroundUser("loc_crypt1", 12, delegate (LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs) {
                    uMyGUI_PopupManager.Instance.HidePopup("loading");
                    foreach (LapinerTools.Steam.Data.LeaderboardsScoreEntry entry in p_leaderboardArgs.Scores)
                    {
                        // ignore it when it's not ours
                        if (entry.IsCurrentUserScore == false)
                        {
                            continue;
                        }
                        // A static method has no instance, so the entry goes to whichever
                        // SteamLeaderboards FindObjectOfType returns. The popup is then fed from
                        // that same field.
                        FindObjectOfType<SteamLeaderboards>().m_userScore = entry;
                        SteamLeaderboards.playerNumber = entry.GlobalRank;
                        FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(FindObjectOfType<SteamLeaderboards>().m_userScore);
                        break;
                    }
                });
                            }
                ((SteamLeaderboardsPopup)uMyGUI_PopupManager.Instance.ShowPopup("steam_leaderboard")).LeaderboardUI.DownloadScores("loc_crypt1");
                break;
            // Same steps as case 1, on the "loc_catacombs" board.
            case 2:
                if (loadUser)
                {
                    LapinerTools.Steam.SteamMainBase<LapinerTools.Steam.SteamLeaderboardsMain>.Instance.DownloadScoresAroundUser("loc_catacombs", 12, delegate (LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs) {
                        uMyGUI_PopupManager.Instance.HidePopup("loading");
                        foreach (LapinerTools.Steam.Data.LeaderboardsScoreEntry entry in p_leaderboardArgs.Scores)
                        {
                            // ignore it when it's not ours
                            if (entry.IsCurrentUserScore == false)
                            {
                                continue;
                            }
                            FindObjectOfType<SteamLeaderboards>().m_userScore = entry;
                            SteamLeaderboards.playerNumber = entry.GlobalRank;
                            FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(FindObjectOfType<SteamLeaderboards>().m_userScore);
                            break;
                        }
                    });
                }
                ((SteamLeaderboardsPopup)uMyGUI_PopupManager.Instance.ShowPopup("steam_leaderboard")).LeaderboardUI.DownloadScores("loc_catacombs");
                break;
            // Same steps as case 1, on the "loc_prison" board.
            case 5:
                if (loadUser)
                {
                    LapinerTools.Steam.SteamMainBase<LapinerTools.Steam.SteamLeaderboardsMain>.Instance.DownloadScoresAroundUser("loc_prison", 12, delegate (LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs) {
                        uMyGUI_PopupManager.Instance.HidePopup("loading");
                        foreach (LapinerTools.Steam.Data.LeaderboardsScoreEntry entry in p_leaderboardArgs.Scores)
                        {
                            // ignore it when it's not ours
                            if (entry.IsCurrentUserScore == false)
                            {
                                continue;
                            }

                            FindObjectOfType<SteamLeaderboards>().m_userScore = entry;
                            SteamLeaderboards.playerNumber = entry.GlobalRank;
                            FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(FindObjectOfType<SteamLeaderboards>().m_userScore);
                            break;
                        }
                    });
                }
                ((SteamLeaderboardsPopup)uMyGUI_PopupManager.Instance.ShowPopup("steam_leaderboard")).LeaderboardUI.DownloadScores("loc_prison");
                break;
            // Same steps as case 1, on the "loc_tomb" board.
            case 7:
                if (loadUser)
                {
                    LapinerTools.Steam.SteamMainBase<LapinerTools.Steam.SteamLeaderboardsMain>.Instance.DownloadScoresAroundUser("loc_tomb", 12, delegate (LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs) {
                        uMyGUI_PopupManager.Instance.HidePopup("loading");
                        foreach (LapinerTools.Steam.Data.LeaderboardsScoreEntry entry in p_leaderboardArgs.Scores)
                        {
                            // ignore it when it's not ours
                            if (entry.IsCurrentUserScore == false)
                            {
                                continue;
                            }

                            FindObjectOfType<SteamLeaderboards>().m_userScore = entry;
                            SteamLeaderboards.playerNumber = entry.GlobalRank;
                            FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(FindObjectOfType<SteamLeaderboards>().m_userScore);
                            break;
                        }
                    });
                }
                ((SteamLeaderboardsPopup)uMyGUI_PopupManager.Instance.ShowPopup("steam_leaderboard")).LeaderboardUI.DownloadScores("loc_tomb");
                break;
            // Same steps as case 1, on the "loc_garden" board.
            case 9:
                if (loadUser)
                {
                    LapinerTools.Steam.SteamMainBase<LapinerTools.Steam.SteamLeaderboardsMain>.Instance.DownloadScoresAroundUser("loc_garden", 12, delegate (LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs) {
                        uMyGUI_PopupManager.Instance.HidePopup("loading");
                        foreach (LapinerTools.Steam.Data.LeaderboardsScoreEntry entry in p_leaderboardArgs.Scores)
                        {
                            // ignore it when it's not ours
                            if (entry.IsCurrentUserScore == false)
                            {
                                continue;
                            }

                            FindObjectOfType<SteamLeaderboards>().m_userScore = entry;
                            SteamLeaderboards.playerNumber = entry.GlobalRank;
                            FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(FindObjectOfType<SteamLeaderboards>().m_userScore);
                            break;
                        }
                    });
                }
                ((SteamLeaderboardsPopup)uMyGUI_PopupManager.Instance.ShowPopup("steam_leaderboard")).LeaderboardUI.DownloadScores("loc_garden");
                break;
            // Same steps as case 1, on the "loc_borderlands" board.
            case 12:
                if (loadUser)
                {
                    LapinerTools.Steam.SteamMainBase<LapinerTools.Steam.SteamLeaderboardsMain>.Instance.DownloadScoresAroundUser("loc_borderlands", 12, delegate (LapinerTools.Steam.Data.LeaderboardsDownloadedScoresEventArgs p_leaderboardArgs) {
                        uMyGUI_PopupManager.Instance.HidePopup("loading");
                        foreach (LapinerTools.Steam.Data.LeaderboardsScoreEntry entry in p_leaderboardArgs.Scores)
                        {
                            // ignore it when it's not ours
                            if (entry.IsCurrentUserScore == false)
                            {
                                continue;
                            }

                            FindObjectOfType<SteamLeaderboards>().m_userScore = entry;
                            SteamLeaderboards.playerNumber = entry.GlobalRank;
                            FindObjectOfType<SteamLeaderboardsPopup>().userData.uMyGUI_TreeBrowser_InitNode(FindObjectOfType<SteamLeaderboards>().m_userScore);
                            break;
                        }
                    });
                }
                ((SteamLeaderboardsPopup)uMyGUI_PopupManager.Instance.ShowPopup("steam_leaderboard")).LeaderboardUI.DownloadScores("loc_borderlands");

                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Waits 0.1 seconds of unscaled time, so the wait also ends while Time.timeScale is 0.
    /// </summary>
    IEnumerator ShowScore(int score, bool loadUser)
    {
        yield return new WaitForSecondsRealtime(.1f);
    }
}
