// Stand-in for the Unity engine's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms):
// the local user signs in as the machine's user.
using System;

namespace UnityEngine.SocialPlatforms {
    public interface ILocalUser {
        bool authenticated { get; }
        string userName { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }
    public interface IScore {
        long value { get; }
    }
    public interface ILeaderboard {
        IScore localUserScore { get; }
    }
    public interface ISocialPlatform {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
    }

    /// <summary>Sign-in answers true for the machine's user.</summary>
    public class LocalUser : ILocalUser {
        public bool authenticated { get; private set; }
        public string userName { get { return Environment.UserName; } }
        public string id { get { return Environment.UserName + "@" + Environment.MachineName; } }
        public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }
    }
}

namespace UnityEngine {
    using UnityEngine.SocialPlatforms;

    public static class Social {
        /// <summary>
        /// Active is a plain field, null until set, so localUser and ReportScore throw before then;
        /// Unity's Social.Active falls back to a default platform.
        /// </summary>
        public static ISocialPlatform Active;
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
    }
}
