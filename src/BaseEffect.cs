/*
 * Play passes its data and callback on to OnPlay, which does nothing unless a subclass overrides
 * it.
 */
using UnityEngine;

public abstract class BaseEffect : MonoBehaviour
{
    public void Play(object[] data = null, System.Action callback = null)
    {
        OnPlay(data, callback);
    }

    protected virtual void OnPlay(object[] param, System.Action callback)
    {

    }
}
