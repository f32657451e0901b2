/*
 * A clickable coin that, on click, passes the click's screen position and the stored money rate to
 * the callback set by InitCallback, then destroys itself.
 */
using UnityEngine;
using PathologicalGames;
using System;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.EventSystems;
//掉落金币
public class DropMoney : MonoBehaviour, IPointerClickHandler
{
    private Action<Vector3, float> _callback;
    private float _moneyRate;
    public void OnPointerClick(PointerEventData eventData)
    {
        _callback(eventData.position, _moneyRate);
        Destroy(gameObject);
    }

    /// <summary>
    /// Must run before any click, because OnPointerClick invokes _callback directly.
    /// </summary>
    public void InitCallback(Action<Vector3, float> callback, float moneyRate)
    {
        _callback = callback;
        _moneyRate = moneyRate;
    }

    private void test()
    {
        Destroy(gameObject);
    }
}
