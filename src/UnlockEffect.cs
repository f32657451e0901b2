/*
 * Plays a reveal for a newly unlocked material. Awake finds the child transforms Material,
 * LightSmall, LightBig and Name, then hides the object. Play shows it, picks the sprite and name,
 * then shrinks everything from 1.8 scale while it fades in and sets both lights rotating without
 * end in opposite directions. Clicks do nothing until the shrink has finished; after that, a click
 * stops the rotations and calls the callback given to Play.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UnlockEffect : MonoBehaviour, IPointerClickHandler
{
    private Transform material;
    private Transform lightSmall;
    private Transform lightBig;
    private Transform nameText;
    private float scale = 1.8f;
    private float scaleInterval = 1.5f;
    private float rotateInterval = 10f;
    private bool canClose;
    private Tweener small;
    private Tweener big;
    private System.Action _onClose;
    void Awake()
    {
        material = transform.Find("Material");
        lightSmall = transform.Find("LightSmall");
        lightBig = transform.Find("LightBig");
        nameText = transform.Find("Name");
        gameObject.SetActive(false);
    }

    public void Play(string id, int? advance = null, System.Action callback = null, Sprite _sprite = null, string _description = null)
    {
        _onClose = callback;
        gameObject.SetActive(true);
        Dictionary<string, string> tmpl = GameData.getRecord("ProductPipeline", id);
        // Keys append the advance number: advance 2 reads the Material value followed by 2, and
        // the "Name2" text key.
        if (advance != null)
        {
            material.GetComponent<Image>().sprite = ResManager.materialsRes[tmpl["Material"] + advance.ToString()];
            nameText.GetComponent<Text>().text = LocalizationManager.Instance().GetText(tmpl["Name" + advance.ToString()]);
        }
        // The sprite is set after the advance branch, so it wins when both are given, and
        // _description then replaces the name even when it is null.
        if (_sprite != null)
        {
            material.GetComponent<Image>().sprite = _sprite;
            nameText.GetComponent<Text>().text = _description;
        }
        material.GetComponent<Image>().SetNativeSize();

        material.localScale = scale * Vector3.one;
        material.SetAlpha(0.8f);
        lightBig.localScale = scale * Vector3.one;
        lightBig.SetAlpha(0.5f);
        lightSmall.localScale = scale * Vector3.one;
        lightSmall.SetAlpha(0.5f);
        nameText.localScale = scale * Vector3.one;
        // The 1.5 s linear shrink starts the other tweens in OnStart, so all run together: lights
        // shrink to 0.8 and 0.65 and fade in. Each light turns 180 degrees in 10 s, restarting
        // endlessly.
        material.DOScale(1f, scaleInterval).SetEase(Ease.Linear).OnStart(() =>
        {
            material.GetComponent<Image>().DOFade(1f, scaleInterval);
            lightBig.DOScale(.8f, scaleInterval).OnStart(() =>
            {
                lightBig.GetComponent<Image>().DOFade(1f, scaleInterval);
                big = lightBig.DORotate(new Vector3(0f, 0f, 180f), rotateInterval).SetEase(Ease.Linear).SetLoops(-1);
            });
            lightSmall.DOScale(.65f, scaleInterval).OnStart(() =>
            {
                lightSmall.GetComponent<Image>().DOFade(1f, scaleInterval);
                small = lightSmall.DORotate(new Vector3(0f, 0f, -180f), rotateInterval).SetEase(Ease.Linear).SetLoops(-1);
            });
            nameText.DOScale(1f, scaleInterval);
        }).OnComplete(() =>
       {
           // The effect can only be closed once the material has reached full size.
           canClose = true;
       });
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (canClose)
        {
            // Clearing the flag first means a second click cannot call the callback twice.
            canClose = false;
            small.Kill();
            lightBig.rotation = Quaternion.Euler(Vector3.zero);
            big.Kill();
            lightSmall.rotation = Quaternion.Euler(Vector3.zero);
            if (_onClose != null)
            {
                _onClose();
            }
        }
    }
}
