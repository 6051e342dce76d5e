// Stand-in for TTADManager, the ad network and analytics service: analytics calls write a log line; a rewarded ad ends after one game second.
using System;
using System.Collections;
using UnityEngine;

public class TTADManager : MonoBehaviour
{
    private static TTADManager instance;
    public static TTADManager Instance { get { return instance; } }

    /// <summary>True while an ad is loaded; a test may set it false.</summary>
    public bool couldShow = true;

    public Action RewardFinish;

    private void Awake()
    {
        instance = this;
    }

    static void Log(string call, params object[] args)
    {
        Debug.Log("TTAD " + call + "(" + string.Join(", ", args) + ")");
    }

    public void EnterLevel(int shopIndex, float money, float price) { Log("EnterLevel", shopIndex, money, price); }
    public void FinishLevel(float remainDianliang, string isFake) { Log("FinishLevel", remainDianliang, isFake); }
    public void UnlockArea(int areaIndex, float unlockStar, float totalStar) { Log("UnlockArea", areaIndex, unlockStar, totalStar); }
    public void SalePainting() { Log("SalePainting"); }
    public void OnlineTime() { Log("OnlineTime"); }
    public void AutoClaimUnlock() { Log("AutoClaimUnlock"); }
    public void AutoClaimClick() { Log("AutoClaimClick"); }
    public void GoldFillClick(float money, float price) { Log("GoldFillClick", money, price); }
    public void AdButtonShow(int type, string name, string reward) { Log("AdButtonShow", type, name, reward); }
    public void AdButtonClick(int type, string name, string reward) { Log("AdButtonClick", type, name, reward); }
    public void AdShow(int type, string name, string reward) { Log("AdShow", type, name, reward); }
    public void AdShowEnd(int type, string name, string reward, string result) { Log("AdShowEnd", type, name, reward, result); }

    /// <summary>Plays the rewarded ad.</summary>
    public void AutoShowReward() { Log("AutoShowReward"); }

    /// <summary>Waits for the ad's end, then runs RewardFinish once and clears it.</summary>
    public void CheckRewardEvent()
    {
        StartCoroutine(WaitReward());
    }

    private IEnumerator WaitReward()
    {
        yield return new WaitForSeconds(1);
        Action reward = RewardFinish;
        RewardFinish = null;
        reward?.Invoke();
    }
}
