// Stand-in for the Facebook Unity SDK (Facebook.Unity): Init, ActivateApp and app events are recorded
// in FB.Sent as "Name key=value ..."; nothing leaves the machine.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static readonly List<string> Sent = new List<string>();

        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            Sent.Add("Init");
            if (onInitComplete != null) onInitComplete();
        }

        public static void ActivateApp()
        {
            Sent.Add("ActivateApp");
        }

        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
            string line = logEvent;
            if (valueToSum != null) line += " " + valueToSum.Value;
            if (parameters != null)
            {
                foreach (KeyValuePair<string, object> kv in parameters) line += " " + kv.Key + "=" + kv.Value;
            }
            Sent.Add(line);
        }
    }
}
