using UnityEngine;
using PathologicalGames;
using DG.Tweening;

public class PopupPanel : BaseUI
{
    public SpawnPool effectPool;
    private Transform t;

    /// <summary>
    /// Param order is effect name, sound, diamond count (int or null), then an optional icon Sprite
    /// and description.
    /// </summary>
    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);
        var effect = param[0] as string;
        var sound = param[1] as string;
        var diamond = (int?)param[2];
        var icon = param.Length >= 4 ? (Sprite)param[3] : null;
        var description = param.Length >= 5 ? param[4] as string : null;

        // The spawned effect is kept in t so that OnClose can return the same instance to the
        // pool.
        t = effectPool.Spawn(effect);
        t.localPosition = Vector3.zero;
        t.GetComponent<UnlockEffect>().Play(sound, diamond, OnClose, icon, description);
    }

    private void OnClose()
    {
        effectPool.Despawn(t);
        UIManager.Instance().Close(gameObject.name);
        // Guide step 3 is requested every time a popup is dismissed.
        GuideLogic.ShowGuidePanel(GuideIndex.WorkerDepartment);
    }
}
