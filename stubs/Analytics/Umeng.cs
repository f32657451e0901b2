// Stand-in for the Umeng analytics Unity SDK (Umeng.Analytics): the session start is recorded in
// Analytics.Sent; nothing leaves the machine.
using System.Collections.Generic;

namespace Umeng
{
    public static class Analytics
    {
        public static readonly List<string> Sent = new List<string>();

        public static void StartWithAppKeyAndChannelId(string appKey, string channelId)
        {
            Sent.Add("StartWithAppKeyAndChannelId " + appKey + " " + channelId);
        }
    }
}
