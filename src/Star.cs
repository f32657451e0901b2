/*
 * Shows and animates a star. Awake finds the child image and effect and hides both. Play shows the
 * image, runs a three-frame effect at 0.1 seconds per frame, and pops the image from 0.8 to 1.2
 * scale in 0.3 seconds before it settles at 1.
 */
using UnityEngine;
using DG.Tweening;

public class Star : MonoBehaviour
{
    Transform starImage;
    Transform starEffect;

    void Awake()
    {
        starImage = transform.Find("StarImage");
        starEffect = transform.Find("StarEffect");
        starEffect.gameObject.SetActive(false);
        Hide();
    }

    public void Show()
    {
        starImage.gameObject.SetActive(true);
    }
    public void Hide()
    {
        starImage.gameObject.SetActive(false);
        starEffect.gameObject.SetActive(false);
    }

    public void Play()
    {
        Show();
        StartCoroutine(UIAnimationUtil.PlayFrameAnimation("Animation/Star/Star", 3, starEffect,0.1f,false));
        starImage.localScale = 0.8f * Vector3.one;
        starImage.DOScale(1.2f, 0.3f).OnComplete(() => 
        {
            starImage.DOScale(1f, 0.2f);
        });
    }
}
