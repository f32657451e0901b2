// Stand-in for the Firebase Unity SDK (Firebase, Firebase.RemoteConfig): the default app is created on
// request, and Remote Config holds the defaults it is given and has nothing remote to give: a fetch
// completes at once with nothing fetched, so every value is its default. Nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Firebase
{
    public sealed class FirebaseApp
    {
        static FirebaseApp defaultInstance;

        public static FirebaseApp DefaultInstance
        {
            get
            {
                if (defaultInstance == null) defaultInstance = new FirebaseApp();
                return defaultInstance;
            }
        }
    }
}

namespace Firebase.RemoteConfig
{
    public struct ConfigValue
    {
        public string StringValue { get; internal set; }
    }

    public static class FirebaseRemoteConfig
    {
        static readonly Dictionary<string, object> defaults = new Dictionary<string, object>();

        public static void SetDefaults(IDictionary<string, object> values)
        {
            defaults.Clear();
            foreach (KeyValuePair<string, object> kv in values) defaults[kv.Key] = kv.Value;
        }

        public static Task FetchAsync()
        {
            return Task.FromResult(true);
        }

        /// <summary>Returns whether fetched values were activated: there are never any.</summary>
        public static bool ActivateFetched()
        {
            return false;
        }

        public static ConfigValue GetValue(string key)
        {
            object value;
            defaults.TryGetValue(key, out value);
            return new ConfigValue { StringValue = value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture) };
        }
    }
}
