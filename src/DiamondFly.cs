/*
 * Spawns pooled diamond images one every 0.05 seconds, places each at a random local offset and
 * tweens it to a fixed configured point. Each image goes back to the pool when its move ends.
 * OnPlay reads the count from the first parameter and runs the spawning as a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PathologicalGames;
using DG.Tweening;
using Newtonsoft.Json.Linq;

public class DiamondFly : BaseEffect
{
    public SpawnPool diamondPool;
    public Sprite diamondIcon;
    public Sprite medalIcon;

    protected override void OnPlay(object[] param, System.Action callback)
    {
        // With no parameters no diamonds are spawned.
        if (param.Length == 0)
        {
            return;
        }
        StartCoroutine(DiamondFlyAnimation((int)param[0]));
    }

    IEnumerator DiamondFlyAnimation(int value)
    {
        // Counts up to 5 are used as given and anything above becomes 15, so 3 spawns 3 diamonds
        // and 7 spawns 15.
        value = value > 5 ? 15 : value;
        for (int i = 0; i < value; i++)
        {
            yield return new WaitForSeconds(0.05f);
            Transform diamond = diamondPool.Spawn("Material");
            diamond.localPosition = new Vector2(Random.Range(150, -151), Random.Range(150, -151));
            Image diamondimage = diamond.GetComponent<Image>();
            diamondimage.sprite = diamondIcon;
            diamondimage.SetNativeSize();
            Tween diamondAnimatiom = diamond.DOLocalMove(VectorConfig.animation_Diamond_MovePosition,
                Random.Range(0.5f, 1.5f)).OnComplete(() => 
                {
                    // Skips an item that is no longer active, so an item the pool has already
                    // despawned is not despawned twice.
                    if(diamond.gameObject.activeSelf)
                    {
                        diamondPool.Despawn(diamond);
                    }
                });
            diamondAnimatiom.SetEase(Ease.OutSine).SetDelay(0.1f);
        }
    }
}
