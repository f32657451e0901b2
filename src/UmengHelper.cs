/*
 * Keeps this object alive across scene loads and starts Umeng analytics with the Android channel
 * when the object starts.
 */
using UnityEngine;
public class UmengHelper : MonoBehaviour
{
	void Awake () {
        DontDestroyOnLoad(this.gameObject);
    }
	void Start () {
        Umeng.Analytics.StartWithAppKeyAndChannelId("YOUR_UMENG_APP_KEY", "Android");
	}
}
