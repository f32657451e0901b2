/*
 * Base for UI views: Unity's Awake runs OnAwake, UIInit runs OnInit, Show activates the object,
 * scale-opens it when type is Panel and then hands data to OnShow, and Hide runs OnHide.
 */
using UnityEngine;

public abstract class BaseUI : MonoBehaviour
{
    public UIType type;

    void Awake()
    {
        OnAwake();
    }

    public void UIInit()
    {
        OnInit();
    }

    public void Show(object[] data = null)
    {
        gameObject.SetActive(true);
        if (type == UIType.Panel)
        {
            UIAnimationUtil.UIScaleOpen(transform);
        }
        OnShow(data);
    }

    public void Hide()
    {
        OnHide();
    }
    
    protected virtual void OnAwake()
    {

    }

    protected virtual void OnInit()
    {

    }

    protected virtual void OnShow(object[] param)
    {

    }

    /// <summary>
    /// Overrides must call base.OnHide, or the object stays active.
    /// </summary>
    protected virtual void OnHide()
    {
        gameObject.SetActive(false);
    }
}
