using System.Collections.Generic;

/// <summary>
/// The game's AppsFlyer events: purchases and ad opens ("1" rewarded video, "2" interstitial).
/// </summary>
public static class AppsflyerEvent
{
    public static void PurchaseEvent(ProductData data)
    {
        AppsFlyer.trackRichEvent("af_purchase", new Dictionary<string, string>
        {
            { "af_content_id", data.ProductName },
            { "af_revenue", data.Price }
        });
    }

    public static void AdOpen(string adType)
    {
        AppsFlyer.trackRichEvent("ad_open", new Dictionary<string, string> { { "type", adType } });
    }
}
