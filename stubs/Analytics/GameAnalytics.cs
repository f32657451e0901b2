// Stand-in for the GameAnalytics Unity SDK (GameAnalyticsSDK): records what the game sends in Sent;
// nothing leaves the machine.
using System.Collections.Generic;

namespace GameAnalyticsSDK
{
    public static class GameAnalytics
    {
        public static readonly List<string> Sent = new List<string>();

        public static void Initialize()
        {
            Sent.Add("Initialize");
        }
    }
}
