// Stand-in for LapinerTools' SteamMainBase and SteamLeaderboardsMain: Steam is not initialised, so no scores come back.
using System;
using LapinerTools.Steam.Data;
using UnityEngine;

namespace LapinerTools.Steam
{
    public abstract class SteamMainBase<T> : MonoBehaviour where T : SteamMainBase<T>
    {
        static T instance;

        public static bool IsInstanceSet => instance != null;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }

        public bool IsDebugLogEnabled { get; set; }
    }

    public class SteamLeaderboardsMain : SteamMainBase<SteamLeaderboardsMain>
    {
        public event Action<LeaderboardsDownloadedScoresEventArgs> OnDownloadedScores;

        public int ScoreDownloadDetailsLength { get; set; }

        /// <summary>
        /// This stub always returns false and neither calls p_onDownloadedScores nor raises
        /// OnDownloadedScores. With Steam running, the library downloads the scores and reports
        /// them through these.
        /// </summary>
        public bool DownloadScoresAroundUser(string p_leaderboardName, int p_countAroundUser, Action<LeaderboardsDownloadedScoresEventArgs> p_onDownloadedScores)
        {
            if (IsDebugLogEnabled)
                Debug.Log("SteamLeaderboardsMain: Steam is not initialised, no scores for " + p_leaderboardName);
            return false;
        }
    }
}
