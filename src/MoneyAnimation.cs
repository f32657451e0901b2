/*
 * Plays a coin-burst effect. Play starts three looping DOTween sequences that spawn pooled coins
 * near a start point and fly each one to an end point, then calls the callback after a fixed half
 * second.
 */
using DG.Tweening;
using PathologicalGames;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
//金币动画
public class MoneyAnimation : MonoBehaviour
{
    SpawnPool moneyPool;
	// Use this for initialization
	void Start()
    {
        moneyPool = gameObject.GetComponent<SpawnPool>();
    }

    public void Play(Vector3 startPos, Vector3 endPos, Action callback)
    {
        print("startPos:" + startPos + ", endPos:" + endPos);

        moneySeq(startPos, endPos, 0.2f);
        moneySeq(startPos + new Vector3(30, 0, 0), endPos, 0.3f);
        moneySeq(startPos + new Vector3(-30, 0, 0), endPos, 0.5f);
        
        Sequence seq = DOTween.Sequence();
        // The callback runs at 0.5 s, while coins keep flying for one second, so it does not wait
        // for them to land.
        seq.AppendInterval(0.5f).OnComplete(() => {
            callback();
        });
    }

    Sequence moneySeq(Vector3 startPos, Vector3 endPos, float interval)
    {
        Sequence seq = DOTween.Sequence();
        seq.AppendCallback(() => {
            Transform _tempItem = moneyPool.Spawn("Product");
            // Integer Random.Range excludes its upper bound, so the sprite suffix is 1, 2 or 3.
            _tempItem.Find("Image").GetComponent<Image>().sprite = Resources.Load<Sprite>("Images/MoneyEffect" + UnityEngine.Random.Range(1, 4));
            _tempItem.Find("Image").GetComponent<Image>().SetNativeSize();
            // Each coin is jittered up to ±20 units in x and y.
            _tempItem.position = startPos + new Vector3(20 * UnityEngine.Random.Range(-1.0f, 1.0f), 20 * UnityEngine.Random.Range(-1.0f, 1.0f), 0);
            _tempItem.DOMove(endPos, 1);
            moneyPool.Despawn(_tempItem, 1);
        });
        seq.AppendInterval(interval);
        // Repeats for the whole number of intervals in one second, truncated: 0.3 gives 3 spawns
        // and 0.5 gives 2.
        seq.SetLoops((int)(1 / interval));
        return seq;
    }
}
