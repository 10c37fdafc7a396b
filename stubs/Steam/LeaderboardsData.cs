// Stand-in for LapinerTools.Steam.Data: the leaderboard event arguments and score entries.
using System;
using System.Collections.Generic;

namespace LapinerTools.Steam.Data
{
    /// <summary>
    /// Empty here; the library's version carries IsError and ErrorMessage.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
    }

    public class LeaderboardsDownloadedScoresEventArgs : ErrorEventArgs
    {
        public List<LeaderboardsScoreEntry> Scores { get; set; } = new List<LeaderboardsScoreEntry>();
    }

    public class LeaderboardsScoreEntry
    {
        public int GlobalRank { get; set; }
        public bool IsCurrentUserScore { get; set; }
        public string DetailsDownloadedAsString { get; set; }
    }
}
