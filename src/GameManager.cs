/*
 * Persistent game root that starts the third-party SDK helpers, loads resources and pumps the
 * event queue each frame.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager _instance;

    private SaveData saveData;
    private void Awake()
    {
        // The first instance is kept; any later copy destroys itself and returns before
        // DontDestroyOnLoad.
        if(_instance == null)
        {
            _instance = this;
        }
        else if(_instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Application.targetFrameRate = 60;
    }

    void Start () {
        // SDK helpers are attached as components first, then resources load, then Player checks
        // its reward time.
        InitGA();
        InitFirebase();
        InitAdmob();
        InitFacebook();
        InitAppsflyer();
        InitUMeng();
        ResManager.LoadPeople();
        ResManager.LoadOther();
        ResManager.LoadFactories();
        Player.Instance().IsGetRewardTime();
	}
	
	void Update () {
        // Events queued with EventManager.Dispatch are delivered here, on the main thread, once
        // per frame.
        EventManager.Instance().Update();
    }

    private void InitGA()
    {
        GameAnalytics.Initialize();
    }


    public void InitFirebase()
    {
        gameObject.AddComponent<FirebaseHelper>();
    }

    public void InitAdmob()
    {
        gameObject.AddComponent<GoogleMobileAdsHelper>();
    }

    public void InitFacebook()
    {
        gameObject.AddComponent<FacebookHelper>();
    }

    public void InitAppsflyer()
    {
        gameObject.AddComponent<AppsflyerHelper>();
    }

    public void InitUMeng()
    {
        gameObject.AddComponent<UmengHelper>();
    }
}
