/*
 * Detects a rightward swipe on its object, reports it, hides the main UI arrow and raises the drag
 * state. A reusable tween clears that state one second later.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;

public class TransferDrag : MonoBehaviour, IDragHandler, IBeginDragHandler, IEndDragHandler
{
    private float startDragPosX;
    private Sequence seq;

    private void Start()
    {
        seq = DOTween.Sequence();
        seq.AppendInterval(1);
        seq.AppendCallback(() => EventManager.Instance().Dispatch("setDragState", false));
        // Kept alive after finishing so Restart can rerun it; OnDestroy kills it.
        seq.SetAutoKill(false);
        seq.Pause();
    }

    private void OnDestroy()
    {
        seq.Kill();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        startDragPosX = eventData.position.x;
    }

    public void OnDrag(PointerEventData eventData)
    {

    }

    public void OnEndDrag(PointerEventData eventData)
    {
        float posX = eventData.position.x;
        // Only a swipe ending to the right of its start counts, and each one restarts the
        // one-second timer.
        if (posX > startDragPosX)
        {
            FacebookAppEvent.DragEvent();
            UIManager.Instance().GetPanel("UIMain").GetComponent<UIMain>().HideArrow();
            EventManager.Instance().Dispatch("setDragState", true);
            seq.Restart();
        }
    }
}
