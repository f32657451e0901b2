using UnityEngine;
using PathologicalGames;
using DG.Tweening;

public class PopupPanel : BaseUI
{
    public SpawnPool effectPool;
    private Transform spawnedEffect;

    /// <summary>
    /// Param order is effect name, stage id, advance (int or null), then an optional icon Sprite
    /// and description.
    /// </summary>
    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);
        var effect = param[0] as string;
        var id = param[1] as string;
        var advance = (int?)param[2];
        var icon = param.Length >= 4 ? (Sprite)param[3] : null;
        var description = param.Length >= 5 ? param[4] as string : null;

        // The spawned effect is kept in a field so that OnClose can return the same instance to the
        // pool.
        spawnedEffect = effectPool.Spawn(effect);
        spawnedEffect.localPosition = Vector3.zero;
        spawnedEffect.GetComponent<UnlockEffect>().Play(id, advance, OnClose, icon, description);
    }

    private void OnClose()
    {
        effectPool.Despawn(spawnedEffect);
        UIManager.Instance().Close(gameObject.name);
        // Guide step 3 is requested every time a popup is dismissed.
        GuideLogic.ShowGuidePanel(GuideIndex.WorkerDepartment);
    }
}
