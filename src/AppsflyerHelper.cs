using UnityEngine;

/// <summary>
/// Starts AppsFlyer tracking for the session.
/// </summary>
public class AppsflyerHelper : MonoBehaviour
{
    void Start()
    {
        AppsFlyer.init("YOUR_APPSFLYER_DEV_KEY");
    }
}
