/*
 * Drives an investor figure that walks in, wanders left and right, shows a periodic money bubble
 * and walks out, all on the "investorEnter" and "investorLeave" events. Enter resets the position,
 * starts the sprite frame coroutine, restarts the bubble sequence and begins a chain of random
 * walks. Leave pauses the bubble, kills the walk tweens and slides the figure off to the left,
 * stopping the frame coroutine once it arrives. Clicking the figure opens the award panel only
 * when the award is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
using Newtonsoft.Json.Linq;
public class Investor : MonoBehaviour, IPointerClickHandler
{
    [Header("UI")]
    public Image person;
    public GameObject bubble;
    public Transform moneyImg;
    public Image starImg;

    string investorId;
    Coroutine investorCoroutine;
    Coroutine starEffectCoroutine;
    Sequence bubbleSeq;
    /// <summary>
    /// Both entering and Clear put the figure back at this position.
    /// </summary>
    Vector3 startPos = new Vector3(480f, -110f);

    void Start()
    {
        EventManager.Instance().Register("investorEnter", InvestorEnter);
        EventManager.Instance().Register("investorLeave", InvestorLeave);
        // Built once and left paused, so each enter restarts it from its first step.
        bubbleSeq = StartBubble();
    }

    void OnDestroy()
    {
        Clear();
        EventManager.Instance().Unregister("investorEnter", InvestorEnter);
        EventManager.Instance().Unregister("investorLeave", InvestorLeave);
    }

    void Clear()
    {
        // Called from OnDestroy before the handlers are unregistered; it stops this component's
        // coroutines and tweens and resets pose and position.
        StopAllCoroutines();
        transform.DOKill();
        bubbleSeq.Kill();
        moneyImg.DOKill();
        person.transform.localRotation = Quaternion.Euler(0, 0, 0);
        this.transform.localPosition = startPos;
    }

    void InvestorEnter(object[] objs)
    {
        investorId = objs[0] as string;
        this.transform.localPosition = startPos;
        investorCoroutine = StartCoroutine(InvestorPlay());
        bubbleSeq.Restart();
        InvestorMove();
    }

    void InvestorLeave(object[] objs)
    {
        bubbleSeq.Pause();
        // The pause skips the bubble's own stop, so a star effect still running is stopped here.
        if (starEffectCoroutine != null) StopCoroutine(starEffectCoroutine);
        moneyImg.localScale = 0.6f * Vector3.one;
        bubble.SetActive(false);
        moneyImg.DOKill();
        this.transform.DOKill();
        person.transform.localRotation = Quaternion.Euler(0, 0, 0);
        // Slides to x = -500 over 3 seconds, and the frame coroutine keeps animating the walk
        // until the figure arrives.
        this.transform.DOLocalMoveX(-500, 3).SetEase(Ease.Linear).OnComplete(() => {
            StopCoroutine(investorCoroutine);
        });
    }

    IEnumerator InvestorPlay()
    {
        Dictionary<string, string> tmpl = GameData.getRecord("Investor", investorId);
        // Frame order for the walk cycle; at 0.166 seconds per frame the six entries loop roughly
        // once a second.
        string[] nameEnd = { "1", "2", "3", "1", "4", "5" };
        // The native size is set once from the first frame, and later frames reuse that size.
        person.sprite = ResManager.investorRes[investorId][tmpl["Res"] + "_" + "1"];
        person.SetNativeSize();
        int index = 0;
        while (true)
        {
            person.sprite = ResManager.investorRes[investorId][tmpl["Res"] + "_" + nameEnd[index]];
            yield return new WaitForSeconds(0.166f);
            index++;
            if (index >= 6)
            {
                index = 0;
            }
        }
    }

    Tweener InvestorMove()
    {
        // Each leg picks a random integer target, and its duration scales with distance: 750 units
        // take 10 seconds and 300 units take 4.
        float targetX = Random.Range(-300, 300);
        Vector3 pos = this.transform.localPosition;
        // A 180 degree turn on Y mirrors the sprite so it faces right when the target lies to the
        // right.
        if (targetX > transform.localPosition.x)
        {
            person.transform.localRotation = Quaternion.Euler(0, 180, 0);
        }
        else
        {
            person.transform.localRotation = Quaternion.Euler(0, 0, 0);
        }
        return transform.DOLocalMoveX(targetX, 10 * Mathf.Abs(targetX - transform.localPosition.x) / 750).SetEase(Ease.Linear).OnStart(() =>
        {
            // Adds a 3 unit up-and-down bob on top of the walk; it loops until the DOKill on
            // completion removes it.
            transform.DOBlendableLocalMoveBy(new Vector3(0, 3, 0), 0.25f).SetLoops(-1, LoopType.Yoyo);
        }).OnComplete(() =>
        {
            // Restores the height recorded before the leg so the bob's offset does not carry into
            // the next leg.
            transform.localPosition = new Vector3(transform.localPosition.x, pos.y);
            transform.DOKill();
            InvestorMove();
        });
    }

    Sequence StartBubble()
    {
        Sequence bubbleSeq = DOTween.Sequence();
        // One loop lasts 6 seconds: 2 seconds hidden, then 4 seconds shown, which the 8
        // half-second money pulses fill.
        bubbleSeq.AppendInterval(2);
        bubbleSeq.AppendCallback(() => {
            bubble.SetActive(true);
            moneyImg.DOScale(0.7f, 0.5f).SetLoops(8, LoopType.Yoyo);
            starEffectCoroutine = StartCoroutine(StartStarEffect());
        });
        bubbleSeq.AppendInterval(4);
        bubbleSeq.AppendCallback(() => {
            StopCoroutine(starEffectCoroutine);
            bubble.SetActive(false);
        });
        bubbleSeq.SetLoops(-1);
        bubbleSeq.Pause();
        return bubbleSeq;
    }

    IEnumerator StartStarEffect()
    {
        // Cycles StarEffect9 down to StarEffect1, then back to 9, one frame every 0.2 seconds.
        int index = 9;
        while (true)
        {
            starImg.sprite = ResManager.effectRes["StarEffect" + index.ToString()];
            index--;
            yield return new WaitForSeconds(0.2f);
            if (index <= 0)
            {
                index += 9;
            }
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (InvestorData.Instance().IsInvestorAwardReady())
        {
            UIManager.Instance().Open("AwardPanel", AwardPanelType.Investor);
        }
    }
}
