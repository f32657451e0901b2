/*
 * Shows a spinning icon while in-app purchasing initializes. It closes when initialization
 * succeeds, or after ten seconds opens a "LinkedNetworkFailed" warning and closes. OnShow starts
 * the timeout coroutine by name and then checks for success at once, so a purchaser that is
 * already initialized closes the panel immediately. Otherwise initializationSuccessfulEvent runs
 * the same check later.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;

public class LoadingPanel : BaseUI
{
    [SerializeField]
    private Image m_LoadingIcon;
    [SerializeField]
    private Tween m_RotateTween;

    protected override void OnShow(params object[] param)
    {
        base.OnShow(param);
        RegisterEvent();
        StartCoroutine("LoadingFailed");
        LoadingSuccessful();
    }

    private void Update()
    {
        LoadingAnimation();
    }

    private void LoadingAnimation()
    {
        // Turns the icon two degrees about the negative Z axis each frame, so the spin speed
        // follows the frame rate.
        m_LoadingIcon.transform.Rotate(-Vector3.forward * 2);
    }

    private void RegisterEvent()
    {
        Purchaser.instance.initializationSuccessfulEvent += LoadingSuccessful;
    }

    private void RemoveEvent()
    {
        Purchaser.instance.initializationSuccessfulEvent -= LoadingSuccessful;
    }

    private void LoadingSuccessful()
    {
        if (Purchaser.instance.isInitializationSuccessful)
        {
            UIManager.Instance().Close("LoadingPanel");
            StopCoroutine("LoadingFailed");
        }
    }

    private IEnumerator LoadingFailed()
    {
        yield return new WaitForSeconds(10);
        UIManager.Instance().Open("WarningPanel", "LinkedNetworkFailed");
        UIManager.Instance().Close("LoadingPanel");
    }

    protected override void OnHide()
    {
        base.OnHide();
        RemoveEvent();
        StopCoroutine("LoadingFailed");
        m_RotateTween.Kill();
    }
}
