/*
 * Forwards a click on its object to a callback, passing the bound manager data and the pointer
 * position. Clicks do nothing until InitCallback has run.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class WorkerClick : MonoBehaviour, IPointerClickHandler
{
    private Action<ManagerData, Vector3> _callback;
    private ManagerData _data;

    public void OnPointerClick(PointerEventData eventData)
    {
        if (_callback != null)
        {
            _callback(_data, eventData.position);          
        }
    }

    public void InitCallback(Action<ManagerData, Vector3> callback, ManagerData data)
    {
        _callback = callback;
        _data = data;
    }

    /// <summary>
    /// Clears both, so later clicks are ignored.
    /// </summary>
    public void RemoveCallback()
    {
        if (_callback != null)
        {
            _callback = null;
            _data = null;
        }
    }
}
