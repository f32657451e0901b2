/*
 * Reads whole tables from the bundled SQLite database once and serves them from a static in-memory
 * cache. The first getRecords call for a table opens a connection through Sqlite, reads every row
 * as a column-to-string dictionary, stores the rows and closes the connection. Later calls filter
 * the cached rows. getRecord finds one row by its ID column, and the isNull helpers treat null,
 * empty and "0" alike.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class GameData
{
	private static string dbName = "GameData.db";
	private static Sqlite db;
	private static Dictionary<string, List<Dictionary<string, string>>> cache = new Dictionary<string, List<Dictionary<string, string>>>();
	public static string openError;

	public GameData()
	{
	}

	public static string InitDBConnection()
	{
		if (db == null) {
			string path = "data source =" + GetDBPathByPlatform(dbName);
			db = new Sqlite();
			openError = db.OpenDB(path);
		}

		return openError;
	}

	public static void CloseDBConnection()
	{
		db.Close();
		db = null;
	}

	private static string GetDBPathByPlatform(string dbName)
	{
		RuntimePlatform platform = Application.platform;
		string dbPath = string.Empty;

		switch (platform) {
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.WindowsEditor:
			dbPath = Application.streamingAssetsPath + "/" + dbName;
			break;
		
		case RuntimePlatform.Android:
			string destPath = Application.persistentDataPath + "/" + dbName;
			// The Android copy is refreshed only when the stored Version preference differs from
			// the app version; otherwise an existing copy is kept.
			if(PlayerPrefs.HasKey("Version") && PlayerPrefs.GetString("Version") == Application.version)
				;
			else
				File.Delete(destPath);
			
			if (!File.Exists(destPath)) {
				// On Android the database sits inside the APK, so it is read through WWW, waited
				// on in a loop and written to persistent storage, where SQLite can open it.
				WWW www = new WWW("jar:file://" + Application.dataPath + "!/assets/" + dbName);
				while (!www.isDone) {}
				File.WriteAllBytes(destPath, www.bytes);
				PlayerPrefs.SetString("Version", Application.version);
			}
			dbPath = destPath;
			break;

		case RuntimePlatform.IPhonePlayer:
			dbPath = Application.streamingAssetsPath + "/" + dbName;
			break;

		default:
			break;
		}

		return dbPath;
	}

	public static List<Dictionary<string, string>> getRecords(string tableName, string[] conditions = null)
	{
		if (!cache.ContainsKey(tableName)) {
			string errMsg = InitDBConnection();
			if (errMsg == null) {
				return null;
			}

			List<Dictionary<string, string>> tempCache = db.readData(tableName);
			// An empty table is not cached, so every later call for it reads the database again.
			if (tempCache.Count <= 0) {
				return null;
			}

			cache[tableName] = tempCache;
			CloseDBConnection();
		}

		List<Dictionary<string, string>> result = new List<Dictionary<string, string>>();
		if (conditions != null) {
			for (int i = 0; i < cache[tableName].Count; i++) {
				Dictionary<string, string> tableData = cache[tableName][i];

				bool isAllMatch = true;
				// conditions alternate column and value, so {"ItemID", "3", "ProductType",
				// "WarehouseMoney"} keeps rows where both match. A column missing from a row
				// throws KeyNotFoundException.
				for (int j = 0; j < conditions.Length; j += 2) {
					string key = conditions[j];
					string value = conditions[j + 1];

					if (tableData[key] != value) {
						isAllMatch = false;
						break;
					}
				}

				if (isAllMatch) {
					result.Add(tableData);
				}
			}
		} else {
			// Without conditions the cached list itself is returned, so callers that change it
			// also change the cache.
			return cache[tableName];
		}

		return result;
	}

	public static Dictionary<string, string> getRecord(string tableName, string id)
	{
		List<Dictionary<string, string>> dataSource = getRecords(tableName);
		if (dataSource == null || dataSource.Count < 1) {
			return null;
		}

		foreach (Dictionary<string, string> item in dataSource)
		{
			string itemID = item["ID"];
			if (itemID == id) {
				return item;
			}
		}

		return null;
	}

	public static bool isNull(string v)
	{
		// "0" counts as empty, so an id or amount of 0 reads as no value.
		if (v == null || v == "0" || v == string.Empty) {
			return true;
		}

		return false;
	}

	public static bool isNull(object v)
	{
		if (v == null || v.ToString() == "0" || v.ToString() == string.Empty) {
			return true;
		}

		return false;
	}

	public static bool isValid(string v)
	{
		return !isNull(v);
	}
}
