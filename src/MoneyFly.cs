/*
 * Plays a burst of pooled money images flying from a start position to an end position, both read
 * from the parameters as world positions. Three streams start 30 units apart horizontally. Each
 * stream spawns one image per interval, jitters it by up to 20 units, flies it to the end in one
 * second and returns it to the pool.
 */
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using DG.Tweening;

public class MoneyFly : BaseEffect
{
    public SpawnPool moneyPool;
    public Sprite[] money;

    protected override void OnPlay(object[] param, System.Action callback)
    {
        base.OnPlay(param, callback);
        Vector3 startPos = (Vector3)param[0];
        Vector3 endPos = (Vector3)param[1];
        moneySeq(startPos, endPos, 0.1f);
        moneySeq(startPos + new Vector3(30, 0), endPos, 0.1f);
        moneySeq(startPos + new Vector3(-30, 0), endPos, 0.1f);
    }

    Sequence moneySeq(Vector3 startPos, Vector3 endPos, float interval)
    {
        Sequence moneySeq = DOTween.Sequence();
        moneySeq.AppendCallback(() => {
            Transform money_ = moneyPool.Spawn("Material");
            Image img = money_.GetComponent<Image>();
            img.sprite = money[Random.Range(0,money.Length)];
            img.SetNativeSize();
            money_.position = startPos + new Vector3(20 * Random.Range(-1f, 1f), 20 * Random.Range(-1f, 1f));
            money_.DOMove(endPos, 1f).OnComplete(() => {
                if(money_.gameObject.activeSelf)
                {
                    moneyPool.Despawn(money_);
                }
            });
        });
        moneySeq.AppendInterval(interval);
        // With an interval of 0.1 each stream spawns about 15 images over about 1.5 seconds.
        moneySeq.SetLoops(((int)(1.5f / interval)));
        return moneySeq;
    }
}
