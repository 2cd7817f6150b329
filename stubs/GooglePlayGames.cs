// Stand-in for Google Play Games (PlayGamesPlatform, BasicApi): sign-in answers true for the
// machine's user; a leaderboard holds only the scores that were reported to it, and its scores
// come on a later frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi {
    public enum LeaderboardStart { TopScores, PlayerCentered }
    public enum LeaderboardCollection { Public, Social }
    public enum LeaderboardTimeSpan { Daily, Weekly, AllTime }
}

namespace GooglePlayGames {
    using GooglePlayGames.BasicApi;

    public class PlayGamesScore : IScore {
        public long value { get; internal set; }
    }
    public class LeaderboardScoreData {
        public bool Valid { get; internal set; }
        public IScore PlayerScore { get; internal set; }
        public IScore[] Scores { get; internal set; }
    }

    public class PlayGamesPlatform : ISocialPlatform {
        public static PlayGamesPlatform Instance { get; private set; }
        readonly LocalUser user = new LocalUser();
        readonly Dictionary<string, long> boards = new Dictionary<string, long>();
        public ILocalUser localUser { get { return user; } }

        public static PlayGamesPlatform Activate() {
            if (Instance == null) Instance = new PlayGamesPlatform();
            Social.Active = Instance;
            return Instance;
        }
        /// <summary>Keeps the player's best (lowest) time score on the board.</summary>
        public void ReportScore(long score, string board, Action<bool> callback) {
            if (!boards.TryGetValue(board, out long best) || score < best) boards[board] = score;
            callback?.Invoke(true);
        }
        /// <summary>Answers on a later frame, as the service does.</summary>
        public void LoadScores(string board, LeaderboardStart start, int rowCount, LeaderboardCollection collection,
                LeaderboardTimeSpan timeSpan, Action<LeaderboardScoreData> callback) {
            Action answer = null;
            answer = () => {
                Engine.beforeUpdate -= answer;
                // The board's only player is this machine's user, so its top score is theirs.
                bool has = user.authenticated && boards.TryGetValue(board, out long score);
                IScore mine = has ? new PlayGamesScore { value = boards[board] } : null;
                callback(new LeaderboardScoreData { Valid = has, PlayerScore = mine, Scores = has ? new[] { mine } : new IScore[0] });
            };
            Engine.beforeUpdate += answer;
        }
        public void ShowLeaderboardUI(string board) { Debug.Log("leaderboard " + board); }
    }
}
