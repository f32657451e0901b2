/*
 * Plays UI effects from a SpawnPool on top of the other panels. Callers open it with an effect
 * name followed by that effect's own arguments. "MoneyFly" and "DiamondFly" are spawned once in
 * OnInit and replayed. Any other name spawns a fresh instance under this panel and returns it to
 * the pool when it finishes.
 */
using UnityEngine;
using PathologicalGames;
using System.Timers;

public class EffectPanel : BaseUI {

    public SpawnPool effectPool;

    private Transform effectTransform;
    private Transform moneyFlyTransform;
    private Transform diamondTransform;
    protected override void OnInit()
    {
        base.OnInit();
        // The two flight effects are spawned once here and reused on every show.
        moneyFlyTransform = effectPool.Spawn("MoneyFly");
        diamondTransform = effectPool.Spawn("DiamondFly");
    }

    protected override void OnShow(object[] param)
    {
        base.OnShow(param);

        SetLastSibling();
        ShowEffect(param);
    }

    private void ShowEffect(object[] param)
    {
        string name = param[0] as string;
        // Drops the name and keeps the rest. ["MoneyFly", start, dest] becomes [start, dest] for
        // Play.
        object[] para = new object[param.Length - 1];
        System.Array.Copy(param, 1, para, 0, para.Length);

        if (name == "DiamondFly")
        {
            diamondTransform.GetComponent<BaseEffect>().Play(para);
        }
        else if (name == "MoneyFly")
        {
            moneyFlyTransform.GetComponent<BaseEffect>().Play(para);
        }
        else
        {
            // Each one-off effect despawns its own instance when it finishes.
            effectTransform = effectPool.Spawn(name, transform);
            // The local copy keeps the callback on this instance, because the field is overwritten
            // by the next show.
            Transform effect = effectTransform;
            effectTransform.GetComponent<BaseEffect>().Play(para, () => OnHideEffect(effect));
        }
        
    }

    private void OnHideEffect(Transform effect)
    {
        effectPool.Despawn(effect);
    }


    private void SetLastSibling()
    {
        // Moves the panel to the end of its parent's children so it is drawn above the other UI.
        transform.SetAsLastSibling();
    }
}
