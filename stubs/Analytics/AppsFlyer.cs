// Stand-in for the AppsFlyer Unity SDK (its AppsFlyer class): start and rich events are recorded in
// AppsFlyer.Sent as "name key=value ..."; nothing leaves the machine.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static readonly List<string> Sent = new List<string>();

    public static void init(string devKey)
    {
        Sent.Add("init");
    }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
    {
        string line = eventName;
        foreach (KeyValuePair<string, string> kv in eventValues) line += " " + kv.Key + "=" + kv.Value;
        Sent.Add(line);
    }
}
