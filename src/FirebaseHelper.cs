using Firebase;
using UnityEngine;

/// <summary>
/// Starts Firebase once for the session; RemoteConfig reads its Remote Config.
/// </summary>
public class FirebaseHelper : MonoBehaviour
{
    private FirebaseApp app;

    void Start()
    {
        app = FirebaseApp.DefaultInstance;
    }
}
