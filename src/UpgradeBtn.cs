/*
 * Adds pulse and press feedback to a button that has children named "Mask" and "BtnEffect".
 * SetEnabled hides the mask and starts an endless yoyo to 1.05 times the scale saved in Awake;
 * SetDisabled shows the mask, kills the tweens and restores that scale. Each does nothing when the
 * state already matches. Press shrinks to 0.9 times over 0.3 s and release restarts the pulse,
 * both only while enabled.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UpgradeBtn : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    private GameObject mask;
    private Button btn;
    private Vector3 scale;
    private Transform effect;
    private bool isEnabled;
    private float shakeInterval = .5f;
    void Awake()
    {
        mask = transform.Find("Mask").gameObject;
        btn = gameObject.GetComponent<Button>();
        // Every tween and reset uses this saved scale, so a later change to localScale from
        // elsewhere is overwritten.
        scale = transform.localScale;
        effect = transform.Find("BtnEffect");
        effect.gameObject.SetActive(false);
    }

    public void SetEnabled()
    {
        if (!isEnabled)
        {
            isEnabled = true;
            mask.SetActive(false);
            transform.DOScale(scale * 1.05f, shakeInterval).SetLoops(-1, LoopType.Yoyo);
        }
    }

    public void SetDisabled()
    {
        if (isEnabled)
        {
            mask.SetActive(true);
            transform.DOKill();
            transform.localScale = scale;
            isEnabled = false;
        }
    }

    public void Play()
    {
        // Plays five frames 0.1 s apart on the effect child.
        StartCoroutine(UIAnimationUtil.PlayFrameAnimation("Animation/Button/Button", 5, effect, .1f));
    }

    // An enabled button pulses again when it is shown again.
    void OnEnable()
    {
        if (isEnabled)
        {
            transform.DOKill();
            transform.DOScale(scale * 1.05f, shakeInterval).SetLoops(-1, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// Stopping tweens here means a hidden button keeps no tween running and comes back at its base
    /// scale.
    /// </summary>
    void OnDisable()
    {
        if (effect.gameObject.activeSelf)
        {
            effect.gameObject.SetActive(false);
        }
        transform.DOKill();
        transform.localScale = scale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (isEnabled)
        {
            transform.DOKill();
            transform.localScale = scale;
            transform.DOScale(.9f * scale, .3f);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isEnabled)
        {
            transform.DOKill();
            transform.localScale = scale;
            transform.DOScale(scale * 1.05f, shakeInterval).SetLoops(-1, LoopType.Yoyo);
        }
    }
}
