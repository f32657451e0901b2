/*
 * Loads and writes the player's save as indented JSON in the persistent data folder and holds it
 * in one NewSaveData object. The first Instance call makes sure the folder and newsave.json exist.
 * If a save.json in the older SaveData format is present, it reads that file, deletes it, converts
 * it with GenerateNewSaveData and writes the result at once. Otherwise newsave.json is
 * deserialized, and defaults are used when that yields null. Callers change saveData, often
 * through the Save helpers, and nothing reaches disk until SetData runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

public class GameSave
{
	private static GameSave _instance = null;
	private string filePath;
	private SaveData oldData;
    public NewSaveData saveData;

    private GameSave()
	{
		_init ();
	}

	public static GameSave Instance()
	{
		if (_instance == null) {
			_instance = new GameSave ();
		}

		return _instance;
	}

	private void _init()
	{
        // InitFile must run first, because it sets filePath and oldData, which InitSaveData reads.
        InitFile();
        InitSaveData();
	}

    private void InitSaveData()
	{
        if (oldData != null)
        {
            saveData = GenerateNewSaveData(oldData);
            SetData();
        }
        else
        {
            saveData = GetData<NewSaveData>(filePath);
            // CreateFile leaves a new newsave.json empty, and Newtonsoft yields null for empty
            // text, so a first launch lands here.
            if (saveData == null)
            {
                saveData = new NewSaveData();
            }
        }
    }

    private void InitFile()
    {
        string saveDir = Application.persistentDataPath + "/GameSave";
        CreateDirectory(saveDir);
        string oldPath = saveDir + "/save.json";
        string newPath = saveDir + "/newsave.json";
        if (File.Exists(oldPath))
        {
            // The old file is deleted right after reading. InitSaveData writes the converted data
            // to newsave.json at once.
            oldData = GetData<SaveData>(oldPath);
            File.Delete(oldPath);
        }
        filePath = newPath;

        // This makes sure the file exists, so the reading branch can open it.
        CreateFile(newPath);
    }
    private void CreateDirectory(string dirName)
    {
        if (Directory.Exists(dirName))
            return;
        Directory.CreateDirectory(dirName);
    }

    private void CreateFile(string fileName)
    {
        if (File.Exists(fileName))
            return;
        // File.Create returns an open stream; closing it releases the file for the reads and
        // writes that follow.
        File.Create(fileName).Close();
    }

    public void SetData()
    {
        string jsonContent = JsonConvert.SerializeObject(saveData, Formatting.Indented);
        // File.CreateText truncates the file, so each call replaces the whole save.
        StreamWriter sw = File.CreateText(filePath);
        sw.Write(jsonContent);
        sw.Close();
    }

    private T GetData<T>(string path) {
        StreamReader reader = File.OpenText(path);
        string content = reader.ReadToEnd();
        reader.Close();
        return JsonConvert.DeserializeObject<T>(content);
    }

    private NewSaveData GenerateNewSaveData(SaveData oldData)
    {
        NewSaveData saveData = new NewSaveData();
        saveData.ProductList = oldData.ProductList;
        saveData.WorkerList = oldData.WorkerList;
        saveData.DirectorList = oldData.DirectorList;
        saveData.Diamond = oldData.Diamond;
        // Bought medals merge into the one total. For example, 40 earned plus 12 bought gives 52.
        saveData.Medal = oldData.Medal + oldData.BuyMedal;
        saveData.CurrentCity = "1";
        saveData.FirstLogin = oldData.FirstLogin;
        saveData.LastLogout = oldData.LastLogout;
        // Old names map onto new ones here; the continuous-login count becomes Day.
        saveData.Day = oldData.CoutinuousLoginQuantity;
        saveData.TurnTableTimesByAds = oldData.TurntableAdsRotateQuantity;
        saveData.FreeDiamondTimesByAds = oldData.ShopAdsAwardQuantity;
        saveData.TurnTableBoxAwardTimes = oldData.TurntableBoxAwardQuantity;
        saveData.IsEvaluated = oldData.IsEvaluated;
        saveData.Language = oldData.Language;
        saveData.Music = oldData.Music;
        saveData.Sound = oldData.Sound;
        saveData.GuideId = oldData.GuideId;
        saveData.IsVIP = oldData.Vip;
        Dictionary<string, Dictionary<string, float>> tempShopList = new Dictionary<string, Dictionary<string, float>>();
        // Each old shop entry is stored under its old key plus one. It keeps only a WarehouseMoney
        // value of 1 and the Rate that buying that warehouse item stores; its old value is dropped.
        foreach (var kvp in oldData.ShopList)
        {
            Dictionary<string, float> tempDic = new Dictionary<string, float>();
            tempDic.Add("WarehouseMoney", 1f);
            // The old key must parse as an integer, or int.Parse throws.
            string shopKey = (int.Parse(kvp.Key) + 1).ToString();
            List<Dictionary<string, string>> shopRows = GameData.getRecords("Shop", new string[] { "ItemID", shopKey, "ProductType", "WarehouseMoney" });
            // With no matching row, the entry keeps only WarehouseMoney.
            if (shopRows.Count > 0)
                tempDic.Add("Rate", float.Parse(shopRows[0]["Vaule"], CultureInfo.InvariantCulture));
            tempShopList.Add(shopKey, tempDic);
        }
        // This converts a fraction to purchases of 0.01 above the base 0.01. For example, 0.05
        // becomes 4.
        float bonusPerFame = Mathf.RoundToInt(oldData.BounsPerFame / 0.01f) - 1;
        Dictionary<string, float> bonusItem = new Dictionary<string, float>()
        {
            {"BonusPerFame", bonusPerFame}
        };
        // Shop key "10" holds the bonus, in place of an entry that an old shop key produced there.
        tempShopList["10"] = bonusItem;
        saveData.ShopList = tempShopList;
        Dictionary<string, object> globalDic = new Dictionary<string, object>();
        globalDic.Add("totalMoney", oldData.AllTotalMoney);
        globalDic.Add("totalUnlock", oldData.TotalAllUnlockPipeline);
        globalDic.Add("totalAdvance", oldData.TotalAllUnlockAdvance);
        globalDic.Add("playTime", oldData.PlayTime);
        saveData.StatisticsGlobal = globalDic;

        // The city count is the larger of the saved unlock count, rounded down, and one city per
        // ten products, rounded up. For example, 23 products and an old count of 2.0 give max(2,
        // 3) = 3 cities.
        int unlockSceneQuantity = Mathf.FloorToInt(oldData.UnlockSceneQuantity);
        int productSceneQuantity = Mathf.CeilToInt(oldData.ProductList.Count / 10f);
        unlockSceneQuantity = Mathf.Max(unlockSceneQuantity, productSceneQuantity);
        Dictionary<string, Dictionary<string, object>> tempCity = new Dictionary<string, Dictionary<string, object>>();
        Dictionary<string, Dictionary<string, object>> tempWareHouse = new Dictionary<string, Dictionary<string, object>>();
        Dictionary<string, Dictionary<string, object>> tempStatisticsByCity = new Dictionary<string, Dictionary<string, object>>();
        // Cities are keyed "1" up to the count, which matches the CurrentCity of "1" set above.
        // Each city gets the same old money, level, experience and warehouse level, because the
        // old data holds one scalar of each.
        for (int i = 1; i <= unlockSceneQuantity; i++)
        {
            string cityIdStr = i.ToString();
            Dictionary<string, object> cityDic = new Dictionary<string, object>();
            cityDic.Add("money", oldData.Money);
            cityDic.Add("level", oldData.PlayerLevel);
            cityDic.Add("experience", oldData.Experience);
            cityDic.Add("leaveTime", oldData.LastLogout);
            cityDic.Add("unlockVideo", oldData.UnlockVideo);
            cityDic.Add("resetQuantity", 0);
            tempCity.Add(cityIdStr, cityDic);

            Dictionary<string, object> warehouseDic = new Dictionary<string, object>();
            warehouseDic.Add("level", oldData.TransferLevel);
            // Robot end time is set to the moment of migration, with type None.
            warehouseDic.Add("robotEndTime", DateTime.Now);
            warehouseDic.Add("robotType", RobotTimeScaleType.None);
            tempWareHouse.Add(cityIdStr, warehouseDic);

            Dictionary<string, object> statisticsDic = new Dictionary<string, object>();
            // Per-city totals take the old per-scene totals, while the All totals above went into
            // StatisticsGlobal.
            statisticsDic.Add("totalMoney", oldData.TotalMoney);
            statisticsDic.Add("totalUnlock", oldData.TotalUnlockPipeline);
            statisticsDic.Add("totalAdvance", oldData.TotalUnlockAdvance);
            tempStatisticsByCity.Add(cityIdStr, statisticsDic);
        }
        saveData.City = tempCity;
        saveData.WareHouse = tempWareHouse;
        saveData.StatisticsByCity = tempStatisticsByCity;

        return saveData;
    }

    /// <summary>
    /// Upserts one property of the entry under id and creates that entry as a new dictionary when
    /// it is missing. Changes stay in memory until SetData.
    /// </summary>
    public void Save(Dictionary<string, Dictionary<string, object>> target, string id, string property, object value)
    {
        if (target.ContainsKey(id))
        {
            Dictionary<string, object> dictionary = target[id];
            if (dictionary.ContainsKey(property))
            {
                dictionary[property] = value;
            }
            else
            {
                dictionary.Add(property, value);
            }
        }
        else
        {
            Dictionary<string, object> temp = new Dictionary<string, object>();
            temp.Add(property, value);
            target.Add(id, temp);
        }
    }

    /// <summary>
    /// Replaces the entry under id as a whole, so properties not in value are lost.
    /// </summary>
    public void Save(Dictionary<string, Dictionary<string, object>> target, string id,
        Dictionary<string, object> value)
    {
        if (target.ContainsKey(id))
        {
            target[id] = value;
        }
        else
        {
            target.Add(id, value);
        }
    }

    /// <summary>
    /// Upserts one key of a flat dictionary such as StatisticsGlobal.
    /// </summary>
    public void Save(Dictionary<string, object> target, string property, object value)
    {
        if (target.ContainsKey(property))
        {
            target[property] = value;
        }
        else
        {
            target.Add(property, value);
        }
    }

	public void Clear(){
		// Resets the active city through CityManager; saveData is not written to disk here.
		CityManager.Instance ().GetActiveCity ().Reset ();
	}
}
