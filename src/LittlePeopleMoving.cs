/*
 * Stores path data for small walking figures as an asset and builds an endlessly looping DOTween
 * sequence per figure that moves it through its path points. Each sequence is kept, so the pause
 * and play calls can ramp all of them to a stop or back to normal speed over 0.25 seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class LittlePeopleMoving : ScriptableObject
{
    [System.Serializable]
    public struct MovingPathData
    {
        public Sprite LittlePeopleIcon;
        public Vector3[] pathPosition;
        public float[] speed;
        public float[] Interval;
        public float delayTime;
    }

    public MovingPathData[] _movingPathData;
    List<Sequence> seqList = new List<Sequence>();
    public void LittlePeopleMovingAnimation(Transform item, MovingPathData data)
    {
        item.localPosition = data.pathPosition[0];
        item.gameObject.SetActive(true);
        Sequence seq = DOTween.Sequence().SetEase(Ease.Linear).SetDelay(data.delayTime).SetLoops(-1);
        for (int i = 1; i < data.pathPosition.Length; i++)
        {
            // speed[i-1] is the duration of the leg into point i and Interval[i-1] is the wait
            // after it, so both arrays need at least one fewer entry than pathPosition.
            seq.Append(item.DOLocalMove(data.pathPosition[i], data.speed[i - 1]));
            seq.AppendInterval(data.Interval[i - 1]);
        }
        seqList.Add(seq);
    }

    public void PauseAnimation()
    {
        for (int i = 0; i < seqList.Count; i++)
        {
            seqList[i].DOTimeScale(0.0f, 0.25f);
        }
    }

    public void PlayAnimation()
    {
        for (int i = 0; i < seqList.Count; i++)
        {
            seqList[i].DOTimeScale(1f, 0.25f);
        }
    }

    public MovingPathData GetMovingPathData(int id)
    {
        return _movingPathData[id];
    }

    public int GetLenth()
    {
        return _movingPathData.Length;
    }
}
