/*
 * Animates goods leaving the warehouse on a conveyor and pays out their value when the trip ends.
 * For n goods, each one is spawned at its slot in the n-goods layout, slides 650 units right and
 * is despawned. A parallel sequence waits the same time, then adds the total to the active city's
 * money and shows it as fading text. Running tweens and sequences are tracked so their speed can
 * follow the warehouse time scale and Clear can stop them.
 */
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using DG.Tweening;
using UnityEngine.UI;

public class TransferFactory : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake keeps this reference, and later ones leave it unchanged.
    /// </summary>
    public static TransferFactory instance;

    SpawnPool transferPool;
    SpawnPool transferFadeTextPool;
    List<Tweener> tweenerList = new List<Tweener>();
    List<Sequence> sequenceList = new List<Sequence>();


    /// <summary>
    /// Maps layout count to slot number (from 1) to local position.
    /// </summary>
    Dictionary<int, Dictionary<int, Vector3>> productPos = new Dictionary<int, Dictionary<int, Vector3>>();

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }

    void Start()
    {
        transferPool = this.gameObject.GetComponent<SpawnPool>();
        transferFadeTextPool = transform.parent.Find("TransferFadeTextPool").GetComponent<SpawnPool>();
        InitPos();
    }

    void OnDestroy()
    {
        Clear();
    }

    public void Clear()
    {
        for (int i = 0; i < tweenerList.Count; i++)
        {
            tweenerList[i].Kill();
        }
        for (int i = 0; i < sequenceList.Count; i++)
        {
            sequenceList[i].Kill();
        }
        tweenerList.Clear();
        sequenceList.Clear();
        transferPool.DespawnAll();
        transferFadeTextPool.DespawnAll();
    }

    void InitPos()
    {
        // Counts take consecutive list entries from index 1: one good uses entry 1, two use 2 and
        // 3, and three use 4 to 6. The list therefore needs MaxGoodsNum*(MaxGoodsNum+1)/2 entries
        // after index 0.
        int index = 1;
        for (int i = 1; i <= WareHouseConfig.MaxGoodsNum; i++)
        {
            Dictionary<int, Vector3> itemDic = new Dictionary<int, Vector3>();
            for (int j = 1; j <= i; j++)
            {
                itemDic.Add(j, BattleConfig.goodsPosList[index]);
                index++;
            }
            productPos.Add(i, itemDic);
        }
    }

    public void RemoveGoodsFromHouse(List<Goods> removeList)
    {
        double totalMoney = 0;
        for (int i = 0; i < removeList.Count; i++)
        {
            totalMoney += removeList[i].GetPrice();
        }
        // Both the goods and the payout timer use this time, so the money arrives as the goods
        // reach the end.
        float time = WareHouseManager.Instance().GetActiveWareHouse().BaseInterval * WareHouseConfig.transferMoveTimes;
        for (int i = 0; i < removeList.Count; i++)
        {
            Goods item = removeList[i];
            Transform product = transferPool.Spawn("Product");
            product.Find("Box").GetComponent<Image>().sprite = ResManager.boxesRes["Box" + item.GetParentLevel()];
            product.Find("Box").GetComponent<Image>().SetNativeSize();
            Transform icon = product.Find("Box").Find("Icon");
            icon.GetComponent<Image>().sprite = ResManager.materialsRes[item.GetRes()];
            icon.GetComponent<Image>().SetNativeSize();
            icon.localScale = Vector3.one * 0.1f;
            // removeList.Count must be from 1 to MaxGoodsNum, because only those layouts exist.
            product.localPosition = productPos[removeList.Count][i + 1];
            Tweener tweener = product.DOBlendableLocalMoveBy(new Vector3(650, 0, 0), time).SetEase(Ease.Linear);
            tweener.OnComplete(() =>
            {
                transferPool.Despawn(product);
                tweenerList.Remove(tweener);
            });
            tweenerList.Add(tweener);
            // New tweens take the current warehouse time scale, and ChangeTimeScale updates those
            // already running.
            tweener.timeScale = WareHouseManager.Instance().GetActiveWareHouse().GetTimeScale();
        }

        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(time);
        seq.AppendCallback(() =>
        {
            // An empty list still runs the timer but pays nothing.
            if (totalMoney > 0)
            {
                if (BattleData.Instance().IsIncreasedRevenueEfficiency())
                {
                    // The boost triples the payout, so 100 becomes 300.
                    totalMoney *= 3;
                }
                SoundManager.instance.PlaySound("Money");
                CityManager.Instance().GetActiveCity().AddMoney(totalMoney);
                UIAnimationUtil.PlayFadeText(transferFadeTextPool, "FadeText", StringUtil.MoneyFormat(totalMoney, true), 80, 60);
            }
        });
        seq.OnComplete(() =>
        {
            sequenceList.Remove(seq);
        });
        seq.timeScale = WareHouseManager.Instance().GetActiveWareHouse().GetTimeScale();
        sequenceList.Add(seq);
    }
    public void ChangeTimeScale(float timeScale)
    {
        foreach (Tweener tweener in tweenerList)
        {
            tweener.timeScale = timeScale;
        }
        foreach (Sequence seq in sequenceList)
        {
            seq.timeScale = timeScale;
        }
    }
}
