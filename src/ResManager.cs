/*
 * Loads sprite atlases from Resources and caches their sprites in static dictionaries keyed by
 * sprite name, so UI code can look them up. LoadPeople, LoadOther and LoadFactories fill the
 * long-lived caches, LoadScene swaps the per-city scene sprites, and LoadLanguage picks an atlas
 * by the saved language. Most caches are filled with Dictionary.Add, which throws on a repeated
 * key, so a second call of those loaders throws. LoadScene clears its caches first, and the
 * material and mask loop checks keys, so those parts can repeat. ShopAtlas and languageAtlas are
 * kept whole and read through LoadShopSprite and LoadLanguageSprite, each of which needs its
 * loader to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.U2D;

public static class ResManager
{
    //箱子图片资源
    public static Dictionary<string, Sprite> boxesRes = new Dictionary<string, Sprite>();
    //背景图片资源
    public static Dictionary<string, Sprite> backgroundsRes = new Dictionary<string, Sprite>();
    //机器图片资源
    public static Dictionary<string, Sprite> machinesRes = new Dictionary<string, Sprite>();
    //原料图片资源
    public static Dictionary<string, Sprite> materialsRes = new Dictionary<string, Sprite>();
    //未解锁图片资源
    public static Dictionary<string, Sprite> masksRes = new Dictionary<string, Sprite>();

    //投资者图片资源
    public static Dictionary<string, Dictionary<string, Sprite>> investorRes = new Dictionary<string, Dictionary<string, Sprite>>();

    // Worker Panel
    public static Dictionary<string, Sprite> workerRes = new Dictionary<string, Sprite>();
    public static Dictionary<string, Sprite> directorRes = new Dictionary<string, Sprite>();
    
    //特效图片资源  特效名称  特效数量
    private static Dictionary<string, int> effectDic = new Dictionary<string, int>()
    {
        {"TransferRobot",3 },
        {"StarEffect",9}
    };
    /// <summary>
    /// Filled by LoadEffect from effectDic's name and count pairs, for example TransferRobot1 to
    /// TransferRobot3 and StarEffect1 to StarEffect9.
    /// </summary>
    public static Dictionary<string, Sprite> effectRes = new Dictionary<string, Sprite>();

    //Scene图片资源
    public static Dictionary<string, Sprite> sceneRes = new Dictionary<string, Sprite>();

    //Scene地区图片资源
    public static Dictionary<string, Sprite> outerRes = new Dictionary<string, Sprite>();

    //改变场景的按钮
    public static Dictionary<string, Sprite> uiRes = new Dictionary<string, Sprite>();

    //商城界面资源控制
    public static SpriteAtlas ShopAtlas;

    //称号界面资源
    public static Dictionary<string, Sprite> titleRes = new Dictionary<string, Sprite>();

    public static SpriteAtlas titleAtlas;

    public static SpriteAtlas languageAtlas;

    //资源分配-员工
    public static void LoadPeople()
    {
        // LoadUI runs here as part of LoadPeople, so calling it again separately repeats its Add
        // calls and throws.
        LoadInvestor();
        LoadWorkers();
        LoadDirectors();
        LoadUI();
    }

    //资源分配-其他
    public static void LoadOther()
    {
        LoadEffect();
        LoadTitles();
        LoadShopRes();
    }

    //资源分配-工厂
    public static void LoadFactories()
    {
        //UI
        List<Dictionary<string, string>> productPipelineDataList = GameData.getRecords("ProductPipeline");
        SpriteAtlas atlasMaterials = Resources.Load<SpriteAtlas>("SpriteAtlas/Materials");
        for (int i = 0; i < productPipelineDataList.Count; i++)
        {
            Dictionary<string, string> item = productPipelineDataList[i];

            // Each pipeline row yields two material sprites, name1 and name2, plus one unlock
            // mask. The ContainsKey checks let several rows name the same material or mask without
            // throwing.
            string material = item["Material"];
            string unlockMask = item["UnlockMask"];
            for (int j = 1; j <= 2; j++)
            {
                if (!materialsRes.ContainsKey(material + j))
                {
                    materialsRes.Add(material + j, atlasMaterials.GetSprite(material + j));
                }
            }
            if (!masksRes.ContainsKey(unlockMask))
            {
                masksRes.Add(unlockMask, atlasMaterials.GetSprite(unlockMask));
            }
        }

        //factory
        SpriteAtlas atlasFactory = Resources.Load<SpriteAtlas>("SpriteAtlas/Factories");
        // Boxes and machines are numbered 1 to 6, while backgrounds run from bg0 to bg6, seven in
        // all.
        for (int i = 1; i <= 6; i++)
        {
            string boxName = "Box" + i;
            boxesRes.Add(boxName, atlasFactory.GetSprite(boxName));

            string machineName = "Machine" + i;
            machinesRes.Add(machineName, atlasFactory.GetSprite(machineName));
        }

        for (int j = 0; j <= 6; j++)
        {
            string bgName = "bg" + j;
            backgroundsRes.Add(bgName, atlasFactory.GetSprite(bgName));
        }
    }

    //加载投资者资源包
    private static void LoadInvestor()
    {
        List<Dictionary<string, string>> records = GameData.getRecords("Investor");
        SpriteAtlas atlas = Resources.Load<SpriteAtlas>("SpriteAtlas/Investor");

        for (int i = 0; i < records.Count; i++)
        {
            Dictionary<string, Sprite> temp_Sprites = new Dictionary<string, Sprite>();
            for (int j = 1; j <= 5; j++)
            {
                // Each investor row adds five sprites, Res_1 to Res_5, grouped under the row's ID.
                // A repeated ID makes the outer Add throw.
                string str = records[i]["Res"] + "_" + j;
                temp_Sprites.Add(str, atlas.GetSprite(str));
            }
            investorRes.Add(records[i]["ID"], temp_Sprites);
        }
    }
	//加载员工资源包
    private static void LoadWorkers()
    {
        SpriteAtlas atlas = Resources.Load<SpriteAtlas>("SpriteAtlas/Workers");
        // Worker and director sprites share workerRes, and each number gives a body, a head and a
        // small head. 14 workers and 12 directors make 78 entries, and LvBack1 to LvBack4 from the
        // worker atlas bring the total to 82.
        for (int i = 1; i <= 14; i++)
        {
            string bodyName = "Worker" + i;
            workerRes.Add(bodyName, atlas.GetSprite(bodyName));

            string headName = "WorkerHead" + i;
            workerRes.Add(headName, atlas.GetSprite(headName));

            string smallHeadName = "WorkerSmallHead" + i;
            workerRes.Add(smallHeadName, atlas.GetSprite(smallHeadName));
        }

        SpriteAtlas directorAtlas = Resources.Load<SpriteAtlas>("SpriteAtlas/Directors");
        for (int i = 1; i <= 12; i++)
        {
            string bodyName = "Director" + i;
            workerRes.Add(bodyName, directorAtlas.GetSprite(bodyName));

            string headName = "DirectorHead" + i;
            workerRes.Add(headName, directorAtlas.GetSprite(headName));

            string smallHeadName = "DirectorSmallHead" + i;
            workerRes.Add(smallHeadName, directorAtlas.GetSprite(smallHeadName));
        }

        for (int i = 1; i <= 4; i++)
        {
            string str = "LvBack" + i;
            workerRes.Add(str, atlas.GetSprite(str));
        }
    }
	//加载商业顾问资源包
    private static void LoadDirectors()
    {
    }
    //加载特效资源包
    private static void LoadEffect()
    {
        SpriteAtlas atlas = Resources.Load<SpriteAtlas>("SpriteAtlas/Effect");
        foreach (KeyValuePair<string, int> item in effectDic)
        {
            for (int i = 1; i <= item.Value; i++)
            {
                string key = item.Key + i;
                effectRes.Add(key, atlas.GetSprite(key));
            }
        }
    }

    /// <summary>
    /// 加载场景UI资源
    /// </summary>
    public static void LoadScene(string cityID)
    {
        //清空旧资源并释放未使用的资源
        sceneRes.Clear();
        outerRes.Clear();
        // Clearing first drops these dictionaries' references to the previous city's sprites
        // before UnloadUnusedAssets runs.
        Resources.UnloadUnusedAssets();
        // The atlas path ends with the city ID, so city 2 loads SpriteAtlas/Scene/Scene2.
        // Scene_Change_0 to 3 and Outer_1 to 3 are taken from it.
        SpriteAtlas atlas = Resources.Load<SpriteAtlas>("SpriteAtlas/Scene/Scene" + cityID);
        for (int i = 0; i < 4; i++)
        {
            string str = "Scene_Change_" + i;
            sceneRes.Add(str, atlas.GetSprite(str));
        }
        for (int i = 1; i <= 3; i++)
        {
            string str = "Outer_" + i;
            outerRes.Add(str, atlas.GetSprite(str));
        }
    }

    public static void LoadUI()
    {
        SpriteAtlas atlas = Resources.Load<SpriteAtlas>("SpriteAtlas/ChangeUI");
        // Every sprite in this atlas but the three WorkerSmallHeadBack ones below is named
        // ChangeFactoryUI_n, so those three are left out of the count.
        for (int i = 1; i <= atlas.spriteCount - 3; i++)
        {
            // For example, an atlas of 13 sprites yields ChangeFactoryUI_1 to ChangeFactoryUI_10.
            string str = "ChangeFactoryUI_" + i;
            uiRes.Add(str, atlas.GetSprite(str));
        }
        for (int i = 1; i <= 3; i++)
        {
            string str = "WorkerSmallHeadBack" + i;
            uiRes.Add(str, atlas.GetSprite(str));
        }
    }

    //初始化商城资源
    public static void LoadShopRes()
    {
        // LoadShopSprite depends on this having run, and LoadOther runs it.
        ShopAtlas = Resources.Load<SpriteAtlas>("SpriteAtlas/Shop");
    }

    public static Sprite LoadShopSprite(string resName)
    {
        return ShopAtlas.GetSprite(resName);
    }

    //初始化称号界面
    public static void LoadTitles()
    {
        titleAtlas = Resources.Load<SpriteAtlas>("SpriteAtlas/Titles");
    }

    public static void LoadLanguage()
    {
        // Atlas is chosen by the saved language name, so a language without a matching atlas
        // folder leaves languageAtlas null.
        languageAtlas = Resources.Load<SpriteAtlas>("SpriteAtlas/Language/"+GameSave.Instance().saveData.Language);
    }

    public static Sprite LoadLanguageSprite(string name)
    {
        // Needs LoadLanguage to have run first.
        return languageAtlas.GetSprite(name);
    }
}
