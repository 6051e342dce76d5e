/*
 * Shows a popup offering coins for time away and pays them when claimed. OpenOfflinePop computes
 * the reward from the total frame income and the offline seconds, and opens the popup only when
 * the reward is positive. The claim button adds the coins, plays the coin flight and clears
 * inOpen.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 离线金币管理器
/// </summary>
public class OfflineManager : MonoBehaviour {
    private static OfflineManager instance;
    public static OfflineManager Instance {
        get {
            return instance;
        }
    }
    private bool inOpen;
    private void Awake () {
        instance = this;
        inOpen = false;
    }
    /// <summary>
    /// 显示离线弹窗
    /// </summary>
    public void OpenOfflinePop () {
        // inOpen stops a second call from stacking another popup until the current one is claimed
        // or found empty.
        if (inOpen) {
            return;
        }
        inOpen = true;
        Transform offlinePop = MainManager.Instance.idleScene.transform.Find ("Canvas").Find ("Pop").Find ("OfflinePop");
        Transform bg = offlinePop.Find ("bg");
        Text rewardtext = bg.Find ("reward").GetComponent<Text> ();
        Button claimBtn = bg.Find ("claimBtn").GetComponent<Button> ();

        float reward = GetOfflineReward ();
        if (reward <= 0) {
            inOpen = false;
            return;
        }
        offlinePop.gameObject.SetActive (true);
        bg.localScale = Vector3.zero;
        bg.DOScale (0.84f, 0.5f).SetEase (Ease.OutBack);
        rewardtext.text = Conversion.StringUnit (reward);
        // Earlier listeners are removed so that one claim pays once, using the reward captured by
        // this call.
        claimBtn.onClick.RemoveAllListeners ();
        claimBtn.onClick.AddListener (() => {
            offlinePop.gameObject.SetActive (false);
            MoneyManager.Instance.GetMoney (reward);
            MoneyManager.Instance.FlyAnima (reward);
            HapticManager.ButtonHaptic ();
            inOpen = false;
        });
    }
    /// <summary>
    /// 得到离线铜板数据
    /// </summary>
    /// <returns></returns>
    private float GetOfflineReward () {
        // Income per offline minute is a fiftieth of the total frame reward, counted in whole
        // minutes and capped at 60. For example, a total of 500 and 5430 s away give 10 per minute
        // and 90 minutes, capped to 60, so 600. Less than a minute, or a negative span, pays
        // nothing.
        float effect = PaintingManager.Instance.GetTotalFrameReward () / 50;
        int minute = TimeManager.Instance.GetOfflineSeconds () / 60;
        if (minute > 60) {
            minute = 60;
        }
        return effect * minute;
    }
}
