// Stand-in for Unity's social platform (Social, UnityEngine.SocialPlatforms) and Unity Analytics: no game
// service is reachable here, so a local user signs in, scores stay in memory, and both print what they are asked.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string id { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

namespace UnityEngine
{
    public static class Social
    {
        private static readonly LocalUser user = new LocalUser();
        private static readonly Dictionary<string, long> bestScores = new Dictionary<string, long>();

        public static ILocalUser localUser
        {
            get { return user; }
        }

        // Keeps the best score of each board; succeeds only for a signed-in user.
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (user.authenticated)
            {
                long best;
                bestScores[board] = bestScores.TryGetValue(board, out best) ? Math.Max(best, score) : score;
                Console.WriteLine("Social: ReportScore " + score + " to " + board + " (best " + bestScores[board] + ")");
            }
            else
            {
                Console.WriteLine("Social: ReportScore " + score + " to " + board + " refused: not signed in");
            }
            if (callback != null)
            {
                callback(user.authenticated);
            }
        }

        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("Social: ShowLeaderboardUI");
        }

        private sealed class LocalUser : ILocalUser
        {
            public string id
            {
                get { return authenticated ? Environment.UserName : string.Empty; }
            }

            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Console.WriteLine("Social: authenticated local user " + id);
                if (callback != null)
                {
                    callback(true);
                }
            }
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Console.WriteLine("Analytics: " + customEventName + " " + string.Join(", ",
                eventData.Select(p => p.Key + "=" + Convert.ToString(p.Value, CultureInfo.InvariantCulture))));
            // Always Ok in this stub; Unity Analytics can return other results, for example when
            // analytics is disabled or the event carries too many parameters.
            return AnalyticsResult.Ok;
        }
    }
}
