/*
 * Animates a robot that flies in on "robotEnter" and sweeps back and forth along random-height
 * paths while its propeller frames cycle. On "robotLeave" it flies back to its start point.
 * Clicking it opens the robot panel only when the transfer robot is ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using DG.Tweening;
public class Robot : MonoBehaviour, IPointerClickHandler
{
    [Header("UI")]
    public Transform robotBody;
    public Transform propeller;
    Coroutine robotCoroutine;
    Coroutine propellerCoroutine;

    void Start()
    {
        EventManager.Instance().Register("robotEnter", RobotEnter);
        EventManager.Instance().Register("robotLeave", RobotLeave);
    }

    void OnDestroy()
    {
        Clear();
        EventManager.Instance().Unregister("robotEnter", RobotEnter);
        EventManager.Instance().Unregister("robotLeave", RobotLeave);
    }

    void Clear()
    {
        robotBody.localRotation = Quaternion.Euler(0, 0, 0);
        propeller.localRotation = Quaternion.Euler(0, 0, 0);
        StopAllCoroutines();
        transform.DOKill();
        // (-446, 80) is both the entry point and the exit point.
        this.transform.localPosition = new Vector3(-446, 80, 0);
    }

    void RobotEnter(object[] args)
    {
        this.transform.localPosition = new Vector3(-446, 80, 0);
        propellerCoroutine = StartCoroutine(StartPropeller());
        RobotMove(1);
    }

    void RobotLeave(object[] args)
    {
        transform.DOKill();
        robotBody.localRotation = Quaternion.Euler(0, 180, 0);
        propeller.localRotation = Quaternion.Euler(0, 180, 0);
        this.transform.DOLocalMove(new Vector3(-446, 80, 0), 2).SetEase(Ease.Linear).OnComplete(() => {
            StopCoroutine(propellerCoroutine);
        });
    }

    Tweener RobotMove(int direction)
    {
        Vector3[] path = new Vector3[5];
        for (int i = 0; i < path.Length; i++)
        {
            // Five points at x = -300, -150, 0, 150, 300, mirrored when direction is -1, each with
            // a random height.
            int x = (-300 + i * 150) * direction;
            int y = Random.Range(85, 50);
            path[i] = new Vector3(x, y);
        }
        // Direction 1 gives 0 degrees and -1 gives 180, so the body and propeller face the way of
        // travel.
        robotBody.localRotation = Quaternion.Euler(0, 90 - 90 * direction, 0);
        propeller.localRotation = Quaternion.Euler(0, 90 - 90 * direction, 0);
        // Each pass takes 10 seconds, and completing it starts a pass in the opposite direction,
        // so the robot ping-pongs until RobotLeave kills the tween.
        return transform.DOLocalPath(path, 10, PathType.Linear, PathMode.Full3D, 10).OnComplete(() =>
        {
            RobotMove(-direction);
        });
    }

    IEnumerator StartPropeller()
    {
        // Shows TransferRobot3, 2, 1 and then 3 again, one frame every 0.2 seconds.
        int index = 3;
        while (true)
        {
            propeller.GetComponent<Image>().sprite = ResManager.effectRes["TransferRobot" + index.ToString()];
            index--;
            yield return new WaitForSeconds(0.2f);
            if (index <= 0)
            {
                index += 3;
            }
        }
    }
    public void OnPointerClick(PointerEventData eventData)
    {
        if (RobotData.Instance().IsTransferRobotReady())
        {
            UIManager.Instance().Open("RobotPanel", null);
        }
    }
}
