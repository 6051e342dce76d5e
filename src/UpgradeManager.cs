/*
 * Keeps the battery upgrade level in PlayerPrefs under upgradeLevel, capped at 5, and runs the
 * gold purchase that raises it. Awake stores the instance; Init then looks up the entry under
 * Canvas/Down/upgrade and the popup under Canvas/Pop/UpgradePop/bg in MainManager's idle scene, so
 * MainManager.Instance.idleScene must be set first. Opening the popup calls UpdateCameraTouch with
 * 1 and closing it with -1. Level, price and addition are worked out afresh from the stored level
 * on each call.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Singleton for the battery upgrade: each level, bought with gold, raises the scanner's battery
/// by 10 percent. The entry shows once gallery index 1 is unlocked.
/// </summary>
public class UpgradeManager : MonoBehaviour
{
    /// <summary>
    /// Set by Awake; if several instances exist, the last to wake wins.
    /// </summary>
    private static UpgradeManager instance;

    public static UpgradeManager Instance { get => instance; }

    private const int maxLevel = 5;

    private Transform upgradeEnter;
    private Transform upgradePop;
    private Text levelText;
    private Text priceText;

    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        var canvasTrans = MainManager.Instance.idleScene.transform.Find("Canvas");
        upgradeEnter = canvasTrans.Find("Down").Find("upgrade");
        upgradePop = canvasTrans.Find("Pop").Find("UpgradePop");
        var content = upgradePop.Find("bg");
        levelText = content.Find("level").GetComponent<Text>();
        priceText = content.Find("price").GetComponent<Text>();

        var btn = upgradeEnter.Find("btn").GetComponent<Button>();
        // Listeners are cleared first so calling Init again leaves one handler per button.
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            HapticManager.ButtonHaptic();
            OpenPop();
        });

        var backBtn = content.Find("backBtn").GetComponent<Button>();
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.ButtonHaptic();
            upgradePop.gameObject.SetActive(false);
            // OpenPop tweens bg from scale 0 up to its current scale, so resetting it to one here
            // keeps a popup closed mid-tween from opening smaller next time.
            content.localScale = Vector3.one;
            MainManager.Instance.UpdateCameraTouch(-1);
        });

        var upgradeBtn = content.Find("upgradeBtn").GetComponent<Button>();
        upgradeBtn.onClick.RemoveAllListeners();
        upgradeBtn.onClick.AddListener(() =>
        {
            HapticManager.ButtonHaptic();
            Upgrade();
        });

        UpdateUpgradeEnter();
    }

    /// <summary>
    /// The entry appears once gallery index 1 is unlocked.
    /// </summary>
    public void UpdateUpgradeEnter()
    {
        // With no saved value the index reads 0 and the entry stays hidden.
        upgradeEnter.gameObject.SetActive(PlayerPrefs.GetInt("maxAreaIndex", 0) >= 1);
    }

    /// <summary>
    /// Each level adds 0.1, so level 5 gives 0.5 and a battery of 4500.
    /// </summary>
    public float GetAddition()
    {
        return GetLevel() * 0.1f;
    }

    private int GetLevel()
    {
        return PlayerPrefs.GetInt("upgradeLevel", 0);
    }

    private float GetPrice()
    {
        // Price grows linearly with the next level: 20000 at level 0, 100000 at level 4.
        return 20000f * (GetLevel() + 1);
    }

    private void OpenPop()
    {
        MainManager.Instance.UpdateCameraTouch(1);
        upgradePop.gameObject.SetActive(true);
        upgradePop.Find("bg").DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        UpdateText();
    }

    private void UpdateText()
    {
        levelText.text = "Lv." + GetLevel();
        priceText.text = Conversion.StringUnit(GetPrice());
    }

    private void Upgrade()
    {
        // At level 5 nothing is charged and a tip shows instead.
        if (GetLevel() >= maxLevel)
        {
            TipPop.GenerateTip("已满级", 0.5f);
            return;
        }
        if (MoneyManager.Instance.UseMoney(GetPrice()))
        {
            // The level rises only after UseMoney reports the gold was taken.
            PlayerPrefs.SetInt("upgradeLevel", GetLevel() + 1);
            AudioManager.Instance.PlayAudio("upgrade");
            UpdateText();
        }
        else
        {
            TipPop.GenerateTip("金钱不足", 0.5f);
        }
    }
}
