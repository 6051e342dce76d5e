/*
 * Runs the timed auto-pickup robots in the idle scene, one robot per unlocked area, each walking a
 * looping waypoint path. Init reads the saved area progress and remaining robot time, wires the
 * entry button, and resumes any countdown that is still running after offline time is subtracted.
 * A rewarded ad started from the popup calls StartAllRobot, which launches a movement coroutine
 * per robot plus the TimeCd countdown. The shared inMove flag marks a running countdown, and
 * StopAllRobot ends every coroutine and walks the robots back to their start points.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class RobotManager : MonoBehaviour
{
    private static RobotManager instance;

    private Transform robotTrans;
    private Transform robotEnter;
    private Transform robotPop;

    private bool inMove;
    private Image fill;
    private float moveSpeed;
    private int unlockAreaIndex;

    /// <summary>
    /// Set in Awake, so other scripts can only use it once this component has awoken.
    /// </summary>
    public static RobotManager Instance { get => instance; }
    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Expects one child of "Robot" per area, in area order, each with "robot", "path" and
    /// "initPos" children.
    /// </summary>
    public void Init()
    {
        robotTrans = MainManager.Instance.idleScene.transform.Find("Robot");
        var maxAreaIndex = PlayerPrefs.GetInt("maxAreaIndex", 0);
        // Areas 0 through maxAreaIndex are unlocked, so the count is maxAreaIndex + 1.
        for (int i = 0; i < maxAreaIndex + 1; i++)
        {
            robotTrans.GetChild(i).gameObject.SetActive(true);
        }
        for (int i = maxAreaIndex + 1; i < robotTrans.childCount; i++)
        {
            robotTrans.GetChild(i).gameObject.SetActive(false);
        }

        var canvasTrans = MainManager.Instance.idleScene.transform.Find("Canvas");
        robotEnter = canvasTrans.Find("Down").Find("robot");
        fill = robotEnter.Find("fill").GetComponent<Image>();
        var btn = robotEnter.Find("btn").GetComponent<Button>();
        moveSpeed = 3;
        robotPop = canvasTrans.Find("Pop").Find("RobotPop");
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            HapticManager.ButtonHaptic();
            OpenPop();
        });
        // The robot feature unlocks at area index 3, and UnlockArea compares against this value.
        unlockAreaIndex = 3;

        robotEnter.gameObject.SetActive(maxAreaIndex >= unlockAreaIndex);
        fill.gameObject.SetActive(false);
        inMove = false;

        // Offline seconds come off the saved remaining time. For example, 120 saved minus 50
        // offline resumes with 70 seconds. With 200 offline the result is -80, so the saved value
        // is cleared instead.
        float time = PlayerPrefs.GetFloat("robotTime", 0);
        var offtime = TimeManager.Instance.GetOfflineSeconds();
        time -= offtime;
        if (time >= 1)
        {
            StartAllRobot(time);
        }
        else
        {
            PlayerPrefs.SetFloat("robotTime", 0);
        }
    }

    private void OpenPop()
    {
        // While a countdown is running the popup stays closed and only a tip is shown.
        if (inMove)
        {
            TipPop.GenerateTip("自动拾取已启动", 0.5f);
            return;
        }

        TTADManager.Instance.AdButtonShow(1, "自动拾取", "获得道具");

        robotPop.gameObject.SetActive(true);
        var content = robotPop.Find("bg");
        // From() tweens the scale from 0 up to the current scale, which is why the back handler
        // restores the 0.84 resting scale.
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        var backBtn = content.Find("backBtn").GetComponent<Button>();
        var openBtn = content.Find("openBtn").GetComponent<Button>();
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.ButtonHaptic();
            robotPop.gameObject.SetActive(false);
            content.localScale = Vector3.one * 0.84f;
        });

        openBtn.onClick.RemoveAllListeners();
        openBtn.onClick.AddListener(() =>
        {
            TTADManager.Instance.AdButtonClick(1, "自动拾取", "获得道具");
            TTADManager.Instance.AutoClaimClick();
            HapticManager.ButtonHaptic();
            if (TTADManager.Instance.couldShow)
            {
                TTADManager.Instance.AdShow(1, "自动拾取", "获得道具");
                TTADManager.Instance.AutoShowReward();
                TTADManager.Instance.CheckRewardEvent();
                // A successful ad grants a full 300-second run, the same value TimeCd uses as its
                // full-bar denominator.
                TTADManager.Instance.RewardFinish += () =>
                {
                    TTADManager.Instance.AdShowEnd(1, "自动拾取", "获得道具", "success");
                    StartAllRobot(300);
                    robotPop.gameObject.SetActive(false);
                };
            }
            else
            {
                TipPop.GenerateTip("广告未加载好，请稍后再试，或者重启游戏", 0.5f, true);
            }
        });
    }

    /// <summary>
    /// Only robots of unlocked areas move. Robots unlocked later join through UnlockArea while
    /// inMove is set.
    /// </summary>
    private void StartAllRobot(float time)
    {
        var maxAreaIndex = PlayerPrefs.GetInt("maxAreaIndex", 0);

        for (int i = 0; i < maxAreaIndex + 1; i++)
        {
            MoveRobot(robotTrans.GetChild(i));
        }

        StartCoroutine(TimeCd(time));
    }

    private void MoveRobot(Transform robot)
    {
        StartCoroutine(MoveRobotIe(robot));
    }

    /// <summary>
    /// Runs with no end of its own and stops only through StopAllCoroutines. Each leg lasts
    /// distance / moveSpeed, so a 6-unit leg at speed 3 takes 2 seconds. The wait matches the tween
    /// so the next waypoint starts as the previous leg ends.
    /// </summary>
    private IEnumerator MoveRobotIe(Transform robot)
    {
        var trans = robot.Find("robot");
        var path = robot.Find("path");
        // Waits one frame before reading positions.
        yield return null;
        var pathIndex = 0;
        while (true)
        {
            var destination = path.GetChild(pathIndex).position;
            var dis = Vector3.Distance(trans.position, destination);
            var time = dis / moveSpeed;
            trans.DOMove(destination, time).SetEase(Ease.Linear);
            pathIndex += 1;
            if (pathIndex >= path.childCount)
            {
                pathIndex = 0;
            }
            yield return new WaitForSeconds(time);
        }
    }

    /// <summary>
    /// Reveals the robot entry when the unlock area is reached, then pops the new area's robot in
    /// after a 0.5 s delay.
    /// </summary>
    public void UnlockArea(int areaIndex)
    {
        if (areaIndex == unlockAreaIndex)
        {
            TTADManager.Instance.AutoClaimUnlock();
            robotEnter.gameObject.SetActive(true);
            robotEnter.DOScale(0, 0.5f).From().SetEase(Ease.OutBack).OnComplete(() =>
            {
                robotEnter.DOScale(1, 1.5f).OnComplete(() =>
                {
                    TipPop.GenerateTip("自动拾取已开放", 1);
                });
            });
        }

        robotTrans.GetChild(areaIndex).gameObject.SetActive(true);
        robotTrans.GetChild(areaIndex).DOScale(0, 0.5f).From().SetEase(Ease.OutBack).OnComplete(() =>
        {
            // A robot unlocked during a running countdown starts walking once its pop-in finishes.
            if (inMove)
            {
                MoveRobot(robotTrans.GetChild(areaIndex));
            }
        }).SetDelay(0.5f);
    }

    public void StopAllRobot()
    {
        // Stops every coroutine on this component, both the path loops and the countdown, before
        // the robots return home.
        StopAllCoroutines();
        var maxAreaIndex = PlayerPrefs.GetInt("maxAreaIndex", 0);
        for (int i = 0; i < maxAreaIndex + 1; i++)
        {
            robotTrans.GetChild(i).Find("robot").DOKill();
            var initPos = robotTrans.GetChild(i).Find("initPos").position;
            var dis = Vector3.Distance(robotTrans.GetChild(i).Find("robot").position, initPos);
            // The return trip uses the same speed as patrolling.
            var time = dis / moveSpeed;
            robotTrans.GetChild(i).Find("robot").DOMove(initPos, time).SetEase(Ease.Linear);
        }
    }

    /// <summary>
    /// The fill shows remaining / 300. The first decrement happens before any wait: starting at
    /// 300, the fill reads 299/300 right away. Each tick saves the remaining time so Init can
    /// resume it after a restart.
    /// </summary>
    private IEnumerator TimeCd(float time)
    {
        fill.gameObject.SetActive(true);
        fill.fillAmount = time / 300;
        inMove = true;
        while (true)
        {
            time--;
            PlayerPrefs.SetFloat("robotTime", time);
            var ratio = time / 300;
            fill.fillAmount = ratio;
            if (time <= 0)
            {
                break;
            }
            yield return new WaitForSeconds(1);
        }
        inMove = false;
        fill.gameObject.SetActive(false);
        StopAllRobot();
    }

}
