/*
 * Android helpers: a reachability check, plus two calls that build Android Intents through Unity's
 * Java bridge and start them from the current Unity activity. One opens this app's Play Store page
 * and the other opens a mail composer.
 */
using UnityEngine;

public static class NetUtil {
    public static bool IsNetworkAvailable()
	{
		// Any reachability other than NotReachable, whether carrier data or a local network,
		// counts as available.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			return false;
		}
		return true;
	}

	public static void OpenAppMarket(){
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri");
		// The store URL is built from Application.identifier, the app's package name, so it points
		// at this app's own listing.
		AndroidJavaObject url = new AndroidJavaObject("java.lang.String", new object[] {"https://play.google.com/store/apps/details?id=" + Application.identifier});
		AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", new object[] { intentClass.GetStatic<AndroidJavaObject>("ACTION_VIEW"), uri.CallStatic<AndroidJavaObject>("parse", new object[] { url })});
		// Restricting the intent to the store package means ACTION_VIEW is resolved by the store
		// app rather than by a browser or another handler.
		intent.Call<AndroidJavaObject>("setPackage", new object[]{"com.android.vending"});
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intent);
	}
	
	public static void SendMail(){
		AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaClass uri = new AndroidJavaClass("android.net.Uri");
		AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent");
		// ACTION_SENDTO, combined with the mailto: URI set next, limits the handlers to email
		// apps.
		intent.Call<AndroidJavaObject>("setAction", intent.GetStatic<string>("ACTION_SENDTO"));
		AndroidJavaObject emaildata = uri.CallStatic<AndroidJavaObject>("parse", "mailto:feedback@mail.example");
		intent.Call<AndroidJavaObject>("setData", emaildata);
		string NowDate = System.DateTime.Now.ToString();
		// The subject joins product name, version, OS description and local time with no
		// separators, giving the recipient device and build context.
		intent.Call<AndroidJavaObject>("putExtra", intent.GetStatic<string>("EXTRA_SUBJECT"),Application.productName + Application.version + SystemInfo.operatingSystem + NowDate);
		AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intent);
		
	}
}
