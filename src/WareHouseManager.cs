/*
 * Keeps one warehouse per city id, loaded from the save, and finds the active one through
 * CityManager's selected city. It listens for the setDragState event and forwards the flag to the
 * active warehouse. Newly unlocked warehouses are written into the save.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

public class WareHouseManager
{
    private static WareHouseManager _instance = null;
    private Dictionary<string, WareHouseData> _wareHouseDic = new Dictionary<string, WareHouseData>();

    private WareHouseManager()
    {
        
    }

    public static WareHouseManager Instance()
    {
        if (_instance == null)
        {
            _instance = new WareHouseManager();
        }
        return _instance;
    }

    public void Init()
    {
        Dictionary<string, Dictionary<string, object>> wareHouseList = GameSave.Instance().saveData.WareHouse;
        // An empty save gets warehouse "1" with default data, matching CityManager's default city.
        if (wareHouseList.Count == 0)
        {
            WareHouseData wareHouseData = AddWareHouse("1");
            wareHouseData.SetData();
        }
        else
        {
            foreach (KeyValuePair<string, Dictionary<string, object>> pair in wareHouseList)
            {
                WareHouseData wareHouseData = AddWareHouse(pair.Key);
                wareHouseData.SetData(pair.Value);
            }
        }

        // The setDragState events sent by TransferDrag's swipe arrive here.
        EventManager.Instance().Register("setDragState", SetDragState);
    }

    public WareHouseData AddWareHouse(string id)
    {
        WareHouseData wareHouseData = new WareHouseData();
        wareHouseData.Init(id);
        _wareHouseDic.Add(id, wareHouseData);
        return wareHouseData;
    }

    public void UnlockWareHouse(string id)
    {
        WareHouseData wareHouse = AddWareHouse(id);
        wareHouse.SetData();
        // Serializing the data model and reading it back turns its public fields into a
        // name-to-value dictionary for GameSave.Save.
        string json = JsonConvert.SerializeObject(wareHouse.data);
        Dictionary<string, object> wareHouseInfo = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
        GameSave.Instance().Save(GameSave.Instance().saveData.WareHouse, id, wareHouseInfo);
    }

    public void AddCapacityEvent(Action action)
    {
        GetActiveWareHouse().CapacityEvent += action;
    }

    public void RemoveCapacityEvent(Action action)
    {
        GetActiveWareHouse().CapacityEvent -= action;
    }

    public void AddMoneyEvent(Action action)
    {
        GetActiveWareHouse().MoneyEvent += action;
    }

    public void RemoveMoneyEvent(Action action)
    {
        GetActiveWareHouse().MoneyEvent -= action;
    }

    public WareHouseData GetWareHouseByCity(string cityId)
    {
        // Throws KeyNotFoundException for a city without a warehouse.
        return _wareHouseDic[cityId];
    }

    public WareHouseData GetActiveWareHouse()
    {
        return _wareHouseDic[CityManager.Instance().SelectedCity];
    }
    
    private void SetDragState(object[] args)
    {
        DebugUtil.Log("ware house manager set drag state");
        // args[0] must be a bool; the flag goes to the warehouse of the city selected at dispatch
        // time.
        _wareHouseDic[CityManager.Instance().SelectedCity].SetDragState((bool)args[0]);
    }

    public void ResetWareHouse(string id) {
        if (_wareHouseDic.ContainsKey(id))
        {
            WareHouseData warehouse = _wareHouseDic[id];
            warehouse.Reset();
        }
    }
}
