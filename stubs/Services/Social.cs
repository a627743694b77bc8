// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (a plain stand-in, the platform
// service is not rebuilt): a local player signs in through the active platform (until a platform
// such as PlayGamesPlatform is activated, Social.Active is a local platform); scores, achievement
// progress and the requests to show the platform's UI are recorded in public lists tests can read.
// Achievement reports are printed, and so are the achievements and leaderboard views when shown.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        bool authenticated { get; }
        /// <summary>
        /// Unity's ILocalUser also has an Authenticate overload that takes only an
        /// Action&lt;bool&gt;, so calls to it do not compile against this stub.
        /// </summary>
        void Authenticate(Action<bool, string> callback);
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportScore(long score, string board, Action<bool> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>The player of this device; signs in unless Social.SignInFails is set.</summary>
    public class LocalUser : ILocalUser
    {
        public string userName { get; internal set; } = "Player";
        public string id { get; internal set; } = "local-player";
        public bool authenticated { get; internal set; }

        public void Authenticate(Action<bool, string> callback)
        {
            authenticated = !Social.SignInFails;
            Debug.Log(authenticated ? "Social: signed in as " + userName : "Social: sign-in failed");
            callback?.Invoke(authenticated, authenticated ? null : "Sign-in failed");
        }
    }

    /// <summary>The platform active by default; records what it is given and prints its views.</summary>
    public class Local : ISocialPlatform
    {
        readonly LocalUser user = new LocalUser();
        public ILocalUser localUser => user;
        internal void SignOutUser() => user.authenticated = false;

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok) Social.ReportedScores.Add((board, score));
            callback?.Invoke(ok);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated;
            if (ok)
            {
                Social.ReportedProgress.Add((achievementID, progress));
                Debug.Log($"Social: achievement {achievementID} at {progress}%");
            }
            callback?.Invoke(ok);
        }

        public virtual void ShowAchievementsUI() => ShowAchievements(new List<(string, int)>());
        public virtual void ShowLeaderboardUI() => ShowLeaderboard(null);

        /// <summary>Prints each achievement with its progress: the highest percent reported, the steps incremented.</summary>
        protected void ShowAchievements(List<(string id, int steps)> increments)
        {
            Social.ShownUI.Add("achievements");
            var shown = Social.ReportedProgress.GroupBy(p => p.id).Select(g => $"\n  {g.Key}: {g.Max(p => p.progress)}%")
                .Concat(increments.GroupBy(i => i.id).Select(g => $"\n  {g.Key}: {g.Sum(i => i.steps)} steps")).ToList();
            Debug.Log("Achievements:" + (shown.Count == 0 ? " none yet" : string.Concat(shown)));
        }

        /// <summary>Prints the board (every board when null) with the player's scores, best first.</summary>
        protected void ShowLeaderboard(string board)
        {
            Social.ShownUI.Add(board == null ? "leaderboard" : "leaderboard:" + board);
            var boards = Social.ReportedScores.Where(s => board == null || s.board == board).GroupBy(s => s.board).ToList();
            if (boards.Count == 0) Debug.Log($"Leaderboard {board ?? "(all)"}: no scores yet");
            foreach (var b in boards)
                Debug.Log($"Leaderboard {b.Key}:" + string.Concat(b.Select(s => s.score).OrderByDescending(s => s)
                    .Select((score, i) => $"\n  {i + 1}. {user.userName} {score}")));
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        public static ISocialPlatform Active { get; set; } = new Local();
        public static ILocalUser localUser => Active.localUser;

        /// <summary>Host/test switch: when true, Authenticate reports failure.</summary>
        public static bool SignInFails;
        /// <summary>Recorded calls: (board, score), (achievement id, progress), UI shown ("achievements", "leaderboard[:id]").</summary>
        public static readonly List<(string board, long score)> ReportedScores = new List<(string, long)>();
        public static readonly List<(string id, double progress)> ReportedProgress = new List<(string, double)>();
        public static readonly List<string> ShownUI = new List<string>();

        public static void ReportScore(long score, string board, Action<bool> callback) => Active.ReportScore(score, board, callback);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Active.ReportProgress(achievementID, progress, callback);
        public static void ShowAchievementsUI() => Active.ShowAchievementsUI();
        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();
    }
}
