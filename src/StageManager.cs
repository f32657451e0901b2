/*
 * Registers production stages by id and tells listeners when one is unlocked, upgraded or
 * advanced. Init builds each city's stages in order from the save, and AddNext appends a city's
 * following stage from its City record.
 */
using System;
using System.Collections.Generic;

public class StageManager
{
    private static StageManager _instance = null;
    private Dictionary<string, ProductPipeline> _stageDic = new Dictionary<string, ProductPipeline>();

    public Action OnAddStage;
    public Action<int> OnUnlockStage;
    public Action<int> OnUpgradeStage;
    public Action<int> OnAdvanceStage;

    private StageManager()
    {
        
    }

    public static StageManager Instance()
    {
        if (_instance == null)
        {
            _instance = new StageManager();
        }
        return _instance;
    }

    public void Init()
    {
        Dictionary<string, Dictionary<string, object>> stageData = GameSave.Instance().saveData.ProductList;

        Dictionary<string, CityData> cityDatas = CityManager.Instance().GetCities();
        foreach (KeyValuePair<string, CityData> pair in cityDatas)
        {
            string cityId = pair.Key;
            Dictionary<string, string> city = GameData.getRecord("City", cityId);
            // Walks S1 to S10: saved stages load their data, and the first unsaved stage is
            // created fresh and ends the walk. With S1 and S2 saved, the city gets S1, S2 and a
            // new S3.
            for (int i = 1; i <= 10; i++)
            {
                string stageId = city["S" + i.ToString()];                
                ProductPipeline stage = AddStage(stageId);
                stage.city = cityId;
                pair.Value.AddStage(stage);

                if (!stageData.ContainsKey(stageId))
                {
                    stage.Init();
                    break;
                }
                else
                {
                    stage.Init(stageData[stageId]);
                }
            }
        }
    }

    private ProductPipeline AddStage(string stageId)
    {
        ProductPipeline stage = new ProductPipeline(stageId);
        // Throws on a duplicate stage id.
        _stageDic.Add(stageId, stage);
        return stage;
    }

    public bool AddNext(string cityId)
    {
        CityData city = CityManager.Instance().GetCity(cityId);
        if (city.HasUnlockAllStage())
        {
            DebugUtil.Log("no next stage");
            return false;
        }
        Dictionary<string, string> cityRecord = GameData.getRecord("City", cityId);
        // The column follows the stage count: a city with 3 stages reads S4.
        string stageId = cityRecord["S" + (city.GetStageCount() + 1).ToString()];
        // When GameData.isNull reports the column empty, no stage is added, yet the method still
        // returns true.
        if (!GameData.isNull(stageId))
        {
            ProductPipeline stage = AddStage(stageId);
            stage.city = cityId;
            city.AddStage(stage);
            stage.Init();
        }
        return true;
    }

    public ProductPipeline GetStage(string stageId)
    {
        if (_stageDic.ContainsKey(stageId))
        {
            return _stageDic[stageId];
        }
        return null;
    }

    public void UpgradeStage(string id)
    {
        // Requires a known id and a subscribed OnUpgradeStage; the indexer or the delegate call
        // throws otherwise.
        OnUpgradeStage(_stageDic[id].index);
    }

    public void UnlockStage(string id)
    {
        DebugUtil.Log("unlock stage: " + id + "   " + _stageDic[id].index);
        // Shows the unlock effect popup with the stage's advance value before notifying listeners.
        UIManager.Instance().Open("PopupPanel", "UnlockEffect", id, _stageDic[id].advance);
        OnUnlockStage(_stageDic[id].index);
    }

    public void AdvanceStage(string id)
    {
        UIManager.Instance().Open("PopupPanel", "UnlockEffect", id, _stageDic[id].advance);
        OnAdvanceStage(_stageDic[id].index);
    }

    public void RemoveStage(string id)
    {
        if (_stageDic.ContainsKey(id))
        {
            // Clear runs before the stage is dropped from the registry.
            _stageDic[id].Clear();
            _stageDic.Remove(id);
        }
    }
}
