/*
 * Keeps a registry of cities keyed by string id, built from the save, and tracks which city is
 * selected. Entering a city starts it together with its warehouse, global directors, robot and
 * investor data; changing city stops those for the old one, pauses all tweens and loads the
 * Loading scene. Unlocking adds the next numbered city with its first stage and warehouse. The
 * event helpers attach listeners to whichever city is active at the time of the call.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CityManager
{
    private static CityManager _instance = null;
    /// <summary>
    /// Read from the save in Init; GetActiveCity and WareHouseManager's active lookups go through
    /// it.
    /// </summary>
    public String SelectedCity { get; private set; }
    private Dictionary<string, CityData> _cityDic = new Dictionary<string, CityData>();
    
    private CityManager()
    {
    
    }
    
    public static CityManager Instance()
    {
	    if (_instance == null)
        {
		    _instance = new CityManager();
        }
	    return _instance;
    }
  
    public event Action ChangeResetScene;
    public event Action ChangeCityScene;

    public void Init()
    {
        Dictionary<string, Dictionary<string, object>> cityDic = GameSave.Instance().saveData.City;
        // An empty save yields only city "1".
        if (cityDic.Count == 0)
        {
            AddCity("1");
        }
        else
        {
            foreach (KeyValuePair<string, Dictionary<string, object>> pair in cityDic)
            {
                AddCity(pair.Key);
            }
        }

        SelectedCity = GameSave.Instance().saveData.CurrentCity;
    }

    private void AddCity(string id)
    {
        CityData city = new CityData();
        city.Init(id);
        _cityDic.Add(id, city);
    }

    public Dictionary<string, CityData> GetCities()
    {
        return _cityDic;
    }

    public CityData GetCity(string cityID)
    {
        if (_cityDic.ContainsKey(cityID))
        {
            return _cityDic[cityID];
        }
        return null;
    }

    public CityData GetActiveCity()
    {
        if (_cityDic.ContainsKey(SelectedCity))
        {
            return _cityDic[SelectedCity];
        }
        return null;
    }

    public void EnterCity(string cityID)
    {
        if (_cityDic.ContainsKey(cityID))
        {
            SelectedCity = cityID;
            _cityDic[cityID].Start();
            // SelectedCity is set first because the active warehouse is looked up through it.
            WareHouseManager.Instance().GetActiveWareHouse().Start();
            ManagerManager.Instance().StartVIPdirectors();
            RobotData.Instance().Start();
            InvestorData.Instance().Start();
        }
    }

    public void ChangeCity(string cityID)
    {
        if (_cityDic.ContainsKey(cityID))
        {
            // The old city is stopped while SelectedCity still names it, and CurrentCity is
            // written so the save matches the new selection.
            LeaveCity(SelectedCity);
            SelectedCity = cityID;
            DOTween.PauseAll();
            SceneManager.LoadScene("Loading");
            GameSave.Instance().saveData.CurrentCity = SelectedCity;
        }
    }

    public void ResetCity(string cityID) {
        if (_cityDic.ContainsKey(cityID))
        {
            CityData cityData = _cityDic[cityID];
            cityData.Reset();
            // The reset count goes to the city that was reset, which may differ from the active city.
            cityData.AddResetQuantity();
            ChangeResetCitySprite();
        }
    }

    public void ChangeCitySceneSprite() {
        if (ChangeCityScene != null)
        {
            ChangeCityScene();
        }
    }

    public void ChangeResetCitySprite() {
        if (ChangeResetScene != null)
        {
            ChangeResetScene();
        }
    }

    public void LeaveCity(string cityID)
    {
        if (_cityDic.ContainsKey(cityID))
        {
            _cityDic[cityID].Stop();
        }
        // Requires a warehouse for cityID; the dictionary indexer inside GetWareHouseByCity throws
        // otherwise.
        WareHouseManager.Instance().GetWareHouseByCity(cityID).Stop();
        ManagerManager.Instance().StopVIPdirectors();
        InvestorData.Instance().Stop();
        RobotData.Instance().Stop();

        UIMain.instance.Hide();
    }

    public void UnlockCity()
    {
        // New ids follow the count: with 2 cities the new one is "3", up to the number of City
        // records.
        if (_cityDic.Count < GameData.getRecords("City").Count)
        {
            string cityId = (_cityDic.Count + 1).ToString();
            CityData city = new CityData();
            city.Init(cityId);
            _cityDic.Add(cityId, city);

            // AddNext gives the new city its first stage.
            StageManager.Instance().AddNext(cityId);

            WareHouseManager.Instance().UnlockWareHouse(cityId);
        }
    }

    public bool IsUnlockNewCity()
    {
        // Walks ids "1" through the city count and returns true when any city other than the
        // selected one has exactly one stage.
        for (int i = 1; i <= _cityDic.Count; i++)
        {
            if (i.ToString() != SelectedCity && GetCity(i.ToString()).GetStageCount() == 1)
            {
                return true;
            }
        }
        return false;
    }

    public void AddMoneyEvent(Action action)
    {
        // Attaches to the city active now, so the matching Remove call must run before the active
        // city changes to detach the same handler.
        GetActiveCity().MoneyEvent += action;
    }

    public void RemoveMoneyEvent(Action action)
    {
        GetActiveCity().MoneyEvent -= action;
    }

    public void AddExperienceEvent(Action action)
    {
        GetActiveCity().ExperienceEvent += action;
    }

    public void RemoveExperienceEvent(Action action)
    {
        GetActiveCity().ExperienceEvent -= action;
    }

    public void AddLevelEvent(Action action)
    {
        GetActiveCity().LevelEvent += action;
    }

    public void RemoveLevelEvent(Action action)
    {
        GetActiveCity().LevelEvent -= action;
    }

    public int GetCityLevel(string cityID)
    {
        CityData city = GetCity(cityID);
        if (city != null)
        {
            // Unknown ids give level 0.
            return city.data.level;
        }
        else
        {
            return 0;
        }        
    }
}
