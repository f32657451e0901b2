using System.Collections.Generic;
using System.Threading.Tasks;
using Firebase.RemoteConfig;

/// <summary>
/// Remote settings: the values the game ships as defaults, replaced by Firebase Remote Config's
/// values once a fetch has been activated.
/// </summary>
public class RemoteConfig
{
    private static RemoteConfig s_Instance;

    private Dictionary<string, object> m_Dic = new Dictionary<string, object>
    {
        // 插屏广告间隔(秒)
        { "mega_factory_interstitial_times", 180 }
    };
    private Task m_FetchTask;

    public static RemoteConfig Instance()
    {
        if (s_Instance == null)
        {
            s_Instance = new RemoteConfig();
            FirebaseRemoteConfig.SetDefaults(s_Instance.m_Dic);
            s_Instance.m_FetchTask = FirebaseRemoteConfig.FetchAsync();
        }
        return s_Instance;
    }

    public Dictionary<string, object> getDic()
    {
        // A finished fetch is activated once; its values replace the defaults.
        if (m_FetchTask != null && m_FetchTask.IsCompleted)
        {
            m_FetchTask = null;
            if (FirebaseRemoteConfig.ActivateFetched())
            {
                foreach (string key in new List<string>(m_Dic.Keys))
                {
                    m_Dic[key] = FirebaseRemoteConfig.GetValue(key).StringValue;
                }
            }
        }
        return m_Dic;
    }
}
