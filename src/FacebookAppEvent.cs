/*
 * Sends the game's analytics events to Facebook. Each public method names one event, puts its
 * values (if it has any) into a dictionary keyed by parameter name, and hands both to Log, which
 * forwards them to FB.LogAppEvent. The class holds no state, so the calls may come in any order,
 * and each one logs exactly one event.
 */
using System.Collections.Generic;
using Facebook.Unity;

/// <summary>
/// The game's Facebook app events: each call logs one event with its values.
/// </summary>
public static class FacebookAppEvent
{
    private static void Log(string eventName, Dictionary<string, object> parameters = null)
    {
        // The null goes in as valueToSum, so no event here carries a summed amount; events without
        // values pass parameters as null.
        FB.LogAppEvent(eventName, null, parameters);
    }

    public static void AdOpen()
    {
        Log("AdOpen");
    }

    public static void AdvanceVideoClick()
    {
        Log("AdvanceVideoClick");
    }

    public static void AwardPanelShow(AwardPanelType type, bool videoReady, bool networkAvailable)
    {
        Log("AwardPanelShow", new Dictionary<string, object>
        {
            { "type", type },
            { "videoReady", videoReady },
            { "network", networkAvailable }
        });
    }

    public static void DiamondConsume(DiamondConsumeType type, string id)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object> { { "type", type } };
        // id is optional: with a null id the key is left out rather than logged empty, so
        // DiamondConsume(DiamondConsumeType.Robot, null) logs only type.
        if (id != null)
        {
            parameters.Add("id", id);
        }
        Log("DiamondConsume", parameters);
    }

    public static void DragEvent()
    {
        Log("DragEvent");
    }

    public static void FactoryVideoClick()
    {
        Log("FactoryVideoClick");
    }

    public static void FactoryVideoReady()
    {
        Log("FactoryVideoReady");
    }

    public static void InvestorEnter()
    {
        Log("InvestorEnter");
    }

    public static void Prestige(float medal)
    {
        Log("Prestige", new Dictionary<string, object> { { "medal", medal } });
    }

    public static void ProductPipeLineEvent(string id, int level, int advance)
    {
        Log("ProductPipeLineEvent", new Dictionary<string, object>
        {
            { "id", id },
            { "level", level },
            { "advance", advance }
        });
    }

    public static void PurchaseEvent(string productName)
    {
        Log("PurchaseEvent", new Dictionary<string, object> { { "product", productName } });
    }

    public static void RobotVideoClick(bool video)
    {
        Log("RobotVideoClick", new Dictionary<string, object> { { "video", video } });
    }

    public static void WorkerLevelEvent(string id, int level)
    {
        Log("WorkerLevelEvent", new Dictionary<string, object>
        {
            { "id", id },
            { "level", level }
        });
    }
}
