/*
 * Holds the game's shared tuning values as static fields and constants, read directly by other
 * classes. Most are timings, multipliers and offline-earning limits. The offline limits are in
 * seconds, because CityData compares them with a TimeSpan's TotalSeconds. goodsPosList maps
 * product numbers 1 to 45 to fixed Vector3 offsets.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// maxOfflineTime is 3600 * 2 = 7200 seconds, and CityData caps offline time there; minOfflineTime
/// is the 60 seconds CityData requires before offering an offline award; offlineParam scales
/// CityData's offline and secretary income. In goodsPosList, each run of keys restarts at (0, 0,
/// 0). Inside a run, x sits at 0 or ±33 or ±67, and y steps by 58 (0, 58, 116).
/// </summary>
public class BattleConfig
{
    //预备工厂个数
    public static int preloadFactoryNum = 1;
    //闸门运动时间
    public static float doorMoveTime = 0.5f;
    //闸门锁定时间
    public static float doorLockTime = 2f;
    //流水线移动时间
    public static float productPipelineMoveTime = 2f;
    //1倍数
    public const float levelUpMultiple = 5f;
    //离线倍数
    public const float offlineMultiple = 5f;
    //投资人倍数
    public const float investorMultiple = 5f;
    //最小离线时间
    public static int minOfflineTime = 60;
    //最大离线时间
    public static int maxOfflineTime = 3600 * 2;
    //离线工作参数
    public static float offlineParam = 0.1f;
    public static int workerRepeatInvertal = 10;
    public static int workerSpeed = 7;
    //新手引导奖励
    public static double GuideMoney = 20;
    //产品坐标列表
    public static Dictionary<int, Vector3> goodsPosList = new Dictionary<int, Vector3>() {
        { 1, new Vector3(0, 0, 0) },
        { 2, new Vector3(-33,0,0) }, { 3, new Vector3(33,0,0) }, { 4, new Vector3(-33,0,0) }, { 5, new Vector3(33,0,0) }, { 6, new Vector3(0,58,0) }, { 7, new Vector3(-33,0,0) }, { 8, new Vector3(33,0,0) }, { 9, new Vector3(-33,58,0) }, { 10, new Vector3(33,58,0) },
        { 11, new Vector3(0, 0, 0) },
        { 12, new Vector3(-67, 0, 0) }, { 13, new Vector3(67, 0, 0) }, { 14, new Vector3(-33, 58, 0) }, { 15, new Vector3(33, 58, 0) },
        { 16, new Vector3(0, 0, 0) },
        { 17, new Vector3(-67, 0, 0) }, { 18, new Vector3(67,0, 0) }, { 19, new Vector3(-33,58,0) }, { 20, new Vector3(33,58,0) }, { 21, new Vector3(0,116,0) },
        { 22, new Vector3(0, 0, 0) },
        { 23, new Vector3(-67,0,0) }, { 24, new Vector3(67,0,0) }, { 25, new Vector3(0,58,0) }, { 26, new Vector3(-67,58,0) }, { 27, new Vector3(67,58,0) }, { 28, new Vector3(0,116,0) },
        { 29, new Vector3(0,0,0) },
        { 30, new Vector3(-67,0,0) }, { 31, new Vector3(67,0,0) }, { 32, new Vector3(0,58,0) }, { 33, new Vector3(-67,58,0) }, { 34, new Vector3(67,58,0) }, { 35, new Vector3(-33,116,0)}, { 36, new Vector3(33,116,0) },
        { 37, new Vector3(0,0,0) },
        { 38, new Vector3(-67,0,0) }, { 39, new Vector3(67,0,0) }, { 40, new Vector3(0,58,0) }, { 41, new Vector3(-67,58,0) }, { 42, new Vector3(67,58,0) }, { 43, new Vector3(0,116,0)}, { 44, new Vector3(-67,116,0) }, { 45, new Vector3(67,116,0)},
    };
}
