using Facebook.Unity;
using UnityEngine;

/// <summary>
/// Starts the Facebook SDK and reports the app launch.
/// </summary>
public class FacebookHelper : MonoBehaviour
{
    void Start()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            FB.Init(OnInitComplete);
        }
    }

    private void OnInitComplete()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
    }
}
