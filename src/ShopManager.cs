/*
 * Runs the painting shop: a scrolling list of shops, a purchase popup per shop, and the random
 * choice of which painting a purchase yields. Init copies parallel per-shop arrays from GameData,
 * where index i describes shop i everywhere. It then rolls randomized prices and builds one UI
 * cell per shop. Buying through money or a rewarded ad leads to EnterPainting, which closes both
 * popups and starts the play scene. Prices are rerolled after every purchase. Guide states and
 * PlayerPrefs flags change what some buttons do and force outcomes the first time certain steps
 * happen.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ShopManager : MonoBehaviour
{
    private static ShopManager instance;

    public static ShopManager Instance { get => instance; }

    private string[] shopName;
    private float[] shopPrice;
    private int[] rateLevel;
    private float[] fakeRate;
    private float[] n1rate;
    private float[] n2rate;
    private float[] n3rate;
    private string[] paintingQuality;
    private int[] unlockRequire;
    private string[] shopContent;
    private string[] shopCellContent;
    public Sprite[] shopImage;
    public Sprite[] shopContentImage;

    /// <summary>
    /// The current randomized prices shown in the UI, one per shop, rerolled by ResetShopPrice.
    /// </summary>
    private float[] tempPrice;

    public GameObject shopCell;
    private Transform shopPop;
    [HideInInspector]
    public Button shopEnterBtn;
    private Button shopBackBtn;
    private Button enterBackBtn;
    private Transform cellParent;

    /// <summary>
    /// The shop whose purchase popup was opened last, used by UpdateShopEnterBtn.
    /// </summary>
    private int tempEnterShopIndex;

    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        shopName = GameData.Instance.shopName;
        shopPrice = GameData.Instance.shopPrice;
        rateLevel = GameData.Instance.rateLevel;
        fakeRate = GameData.Instance.fakeRate;
        n1rate = GameData.Instance.n1rate;
        n2rate = GameData.Instance.n2rate;
        n3rate = GameData.Instance.n3rate;
        paintingQuality = GameData.Instance.paintingQuality;
        unlockRequire = GameData.Instance.unlockRequire;
        shopContent = GameData.Instance.shopContent;
        shopCellContent = GameData.Instance.shopCellContent;


        // Prices must exist before InitUi, which writes them into the cells.
        ResetShopPrice();

        InitUi();
    }



    private void InitUi()
    {
        var canvasTrans = MainManager.Instance.idleScene.transform.Find("Canvas");
        shopPop = canvasTrans.Find("Pop").Find("ShopPop");
        cellParent = shopPop.Find("content").Find("Scroll").Find("Viewport").Find("Content");

        // Cells are created in shop order, so cellParent.GetChild(i) later maps to shop i.
        for (int i = 0; i < shopName.Length; i++)
        {
            var cell = Instantiate(shopCell, cellParent).transform;
            var content = cell.Find("content").GetComponent<Text>();
            var image = cell.Find("image").GetComponent<Image>();

            cell.Find("name").GetComponent<Text>().text = shopName[i];
            cell.Find("lock").Find("name").GetComponent<Text>().text = shopName[i];

            var btn = cell.Find("btn").GetComponent<Button>();
            var price = btn.transform.Find("price").GetComponent<Text>();

            content.text = shopContent[i];
            image.sprite = shopImage[i];
            price.text = Conversion.StringUnit(tempPrice[i]);
            // Copied per iteration because the for loop variable is shared across iterations.
            // Without the copy, every handler would see the final value of i.
            var shopIndex = i;
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                HapticManager.ButtonHaptic();
                if (GuideManager.Instance.IsInGuide("buy2"))
                {
                    GuideManager.Instance.ShowBuyGuide(3);
                }
                else if (PlayerPrefs.GetInt("xieshenGuideInit", 0) == 0 && PlayerPrefs.GetInt("FinishGameCount", 0) > 0)
                {
                    PlayerPrefs.SetInt("xieshenGuideInit", 1);
                    GuideManager.Instance.ShowXieshenGuide();
                }
                OpenEnter(shopIndex);
            });
        }

        shopEnterBtn = canvasTrans.Find("Down").Find("purchase").Find("btn").GetComponent<Button>();
        shopEnterBtn.onClick.RemoveAllListeners();
        shopEnterBtn.onClick.AddListener(() =>
        {
            HapticManager.ButtonHaptic();
            // During the "put1" guide step the shop cannot be opened.
            if (GuideManager.Instance.IsInGuide("put1"))
            {
                return;
            }
            if (GuideManager.Instance.IsInGuide("buyEnd"))
            {
                GuideManager.Instance.EndBuyEndGuide();
            }
            OpenShop();
        });

        UpdateUi();
    }

    public void UpdateUi()
    {
        UpdateLockState();
    }

    private void UpdateLockState()
    {
        for (int i = 0; i < unlockRequire.Length; i++)
        {
            // unlockRequire holds 1-based area numbers. A value of 2 checks key "areaUnlock_1" and
            // shows 2 in the lock text.
            var areaIndex = unlockRequire[i] - 1;
            int unlock = PlayerPrefs.GetInt("areaUnlock_" + areaIndex, 0);
            bool isUnlock = unlock == 1;

            var cell = cellParent.GetChild(i);
            var lockTrans = cell.Find("lock");

            var nameObj = cell.Find("name").gameObject;
            var contentObj = cell.Find("content").gameObject;
            var image = cell.Find("image").gameObject;
            var btnObj = cell.Find("btn").gameObject;
            nameObj.SetActive(isUnlock);
            contentObj.SetActive(isUnlock);
            image.SetActive(isUnlock);
            btnObj.SetActive(isUnlock);
            if (isUnlock)
            {
                lockTrans.gameObject.SetActive(false);
            }
            else
            {
                lockTrans.gameObject.SetActive(true);
                var lockContent = lockTrans.Find("content").GetComponent<Text>();
                lockContent.text = "解锁画廊" + (areaIndex + 1) + "后开放";
            }
        }
    }

    private void ResetShopPrice()
    {
        tempPrice = new float[shopPrice.Length];
        for (int i = 0; i < tempPrice.Length; i++)
        {
            // Each price is the base price scaled by a random factor in [0.9, 1.1]. A base of 1000
            // becomes a value from 900 to 1100.
            tempPrice[i] = shopPrice[i] * Random.Range(0.9f, 1.1f);
        }
    }

    private void UpdateShopPrice()
    {
        for (int i = 0; i < shopName.Length; i++)
        {
            var cell = cellParent.GetChild(i);
            var btn = cell.Find("btn").GetComponent<Button>();

            btn.transform.Find("price").GetComponent<Text>().text = Conversion.StringUnit(tempPrice[i]);
        }
    }

    private void OpenShop()
    {
        // Paired with the -1 in the back handler, so every open must be matched by a close.
        MainManager.Instance.UpdateCameraTouch(1);
        shopPop.gameObject.SetActive(true);
        var content = shopPop.Find("content");
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        var btn = content.Find("back").GetComponent<Button>();
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            HapticManager.ButtonHaptic();
            if (GuideManager.Instance.IsInGuide("buy2"))
            {
                return;
            }
            shopPop.gameObject.SetActive(false);
            content.localScale = Vector3.one;
            MainManager.Instance.UpdateCameraTouch(-1);
        });
        // Kept so EnterPainting can close the shop by invoking this button's handler.
        shopBackBtn = btn;
    }

    private void OpenEnter(int shopIndex)
    {
        var enterPop = shopPop.Find("content").Find("enterPop");
        enterPop.gameObject.SetActive(true);
        var content = enterPop.Find("content");
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        var backBtn = content.Find("back").GetComponent<Button>();
        var nameText = content.Find("name").GetComponent<Text>();
        var rateText = content.Find("rate").GetComponent<Text>();
        var enterBtn = content.Find("enterBtn").GetComponent<Button>();
        var enterBtnPriceText = content.Find("enterBtn").Find("price").GetComponent<Text>();
        var adBtn = content.Find("adBtn").GetComponent<Button>();
        var adBtnPriceText = content.Find("adBtn").Find("price").GetComponent<Text>();
        var cellNameText = content.Find("cellName").GetComponent<Text>();
        var cellImage = content.Find("image").GetComponent<Image>();
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.ButtonHaptic();
            if (GuideManager.Instance.IsInGuide("buy3"))
            {
                return;
            }
            enterPop.gameObject.SetActive(false);
            content.localScale = Vector3.one;
        });
        nameText.text = shopName[shopIndex];
        cellImage.sprite = shopContentImage[shopIndex];
        cellNameText.text = shopCellContent[shopIndex];

        // The listed qualities are the base level rateLevel and the next two levels, each included
        // only when its rate is above zero.
        var rateTextArr = new List<string>();
        var qualityLevel = new List<int>();
        if (n1rate[shopIndex] > 0)
        {
            rateTextArr.Add(paintingQuality[rateLevel[shopIndex]]);
            qualityLevel.Add(rateLevel[shopIndex]);
        }
        if (n2rate[shopIndex] > 0)
        {
            rateTextArr.Add(paintingQuality[rateLevel[shopIndex] + 1]);
            qualityLevel.Add(rateLevel[shopIndex] + 1);
        }
        if (n3rate[shopIndex] > 0)
        {
            rateTextArr.Add(paintingQuality[rateLevel[shopIndex] + 2]);
            qualityLevel.Add(rateLevel[shopIndex] + 2);
        }
        var rateStr = "";
        // Builds a coloured list. For two levels it gives "包括<first>、<last>品质的作品". With a single
        // level only the last-item branch runs, so there is no leading prefix.
        for (int i = 0; i < rateTextArr.Count; i++)
        {
            if (i == rateTextArr.Count - 1)
            {
                rateStr += "<color=#" + ColorUtility.ToHtmlStringRGB(PaintingManager.Instance.rateColor[qualityLevel[i]]) + ">" + rateTextArr[i] + "</color>品质的作品";
            }
            else if (i == 0)
            {
                rateStr += "包括<color=#" + ColorUtility.ToHtmlStringRGB(PaintingManager.Instance.rateColor[qualityLevel[i]]) + ">" + rateTextArr[i] + "</color>、";
            }
            else
            {
                rateStr += "<color=#" + ColorUtility.ToHtmlStringRGB(PaintingManager.Instance.rateColor[qualityLevel[i]]) + ">" + rateTextArr[i] + "</color>、";
            }
        }

        // Assumes at least one rate is non-zero. The star count equals the highest listed level,
        // so level 3 lights the first 3 stars.
        var lastIndex = qualityLevel[^1];
        var starGo = content.Find("maxStar").Find("star").Find("star");
        for (int i = 0; i < lastIndex; i++)
        {
            starGo.GetChild(i).gameObject.SetActive(true);
        }
        for (int i = lastIndex; i < starGo.childCount; i++)
        {
            starGo.GetChild(i).gameObject.SetActive(false);
        }

        var notEnoughColor = ColorUtility.ToHtmlStringRGB(Color.black);

        rateText.text = rateStr;
        enterBtnPriceText.text = Conversion.StringUnit(tempPrice[shopIndex]);
        adBtnPriceText.text = enterBtnPriceText.text;
        enterBtn.onClick.RemoveAllListeners();
        enterBtn.onClick.AddListener(() =>
        {
            HapticManager.ButtonHaptic();
            TTADManager.Instance.EnterLevel(shopIndex, PlayerPrefs.GetFloat("money", 0), tempPrice[shopIndex]);
            // UseMoney's result decides the purchase. On success the prices are rerolled, and the
            // cells and this popup's shared price text are refreshed.
            if (MoneyManager.Instance.UseMoney(tempPrice[shopIndex]))
            {
                EnterPainting(shopIndex);
                ResetShopPrice();
                UpdateShopPrice();
                GuideManager.Instance.HideBuy3Guide();
            }
            else
            {
                TipPop.GenerateTip("金钱不足", 0.5f);
            }
        });

        adBtn.onClick.RemoveAllListeners();
        adBtn.onClick.AddListener(() =>
        {
            TTADManager.Instance.AdButtonClick(1, "金币补足", "获得物品");
            HapticManager.ButtonHaptic();
            if (TTADManager.Instance.couldShow)
            {
                TTADManager.Instance.AdShow(1, "金币补足", "获得物品");
                TTADManager.Instance.AutoShowReward();
                TTADManager.Instance.CheckRewardEvent();
                // On reward the player enters the painting and the shop's money is spent down to
                // zero. GoldFillClick records the balance and the price before that spend.
                TTADManager.Instance.RewardFinish += () =>
                {
                    TTADManager.Instance.AdShowEnd(1, "金币补足", "获得物品", "success");
                    EnterPainting(shopIndex);
                    ResetShopPrice();
                    UpdateShopPrice();
                    TTADManager.Instance.GoldFillClick(PlayerPrefs.GetFloat("money", 0), tempPrice[shopIndex]);
                    MoneyManager.Instance.UseMoney(PlayerPrefs.GetFloat("money", 0));
                };
            }
            else
            {
                TipPop.GenerateTip("广告未加载好，请稍后再试，或者重启游戏", 0.5f, true);
            }
        });

        enterBackBtn = backBtn;
        tempEnterShopIndex = shopIndex;
        // Decides which of the money or ad buttons is visible before the ad-button display is
        // reported.
        UpdateShopEnterBtn();
        if (adBtn.gameObject.activeSelf)
        {
            TTADManager.Instance.AdButtonShow(1, "金币补足", "获得物品");
        }
    }

    public void UpdateShopEnterBtn()
    {
        // Below area index 3 this returns early, so both buttons keep whatever active state they
        // already had.
        if (PlayerPrefs.GetInt("maxAreaIndex", 0) < 3)
        {
            return;
        }
        var content = shopPop.Find("content").Find("enterPop").Find("content");
        var enterBtn = content.Find("enterBtn").gameObject;
        var adBtn = content.Find("adBtn").gameObject;
        var price = tempPrice[tempEnterShopIndex];
        var haveNum = PlayerPrefs.GetFloat("money", 0);
        // Exactly one button shows: the enter button when money covers the price, otherwise the ad
        // button.
        enterBtn.SetActive(haveNum >= price);
        adBtn.SetActive(haveNum < price);
    }

    public void EnterPainting(int shopIndex)
    {
        var paintingIndex = GetPaintingIndex(shopIndex, out var isFake);
        // State 1 set in the shop-cell handler forces painting level 0 (not fake) once, then moves
        // to 2 so it never repeats.
        if (PlayerPrefs.GetInt("xieshenGuideInit", 0) == 1)
        {
            paintingIndex = 0;
            isFake = false;
            PlayerPrefs.SetInt("xieshenGuideInit", 2);
        }

        // Needs OpenShop and OpenEnter to have run first, since it invokes their stored back
        // buttons to close both popups behind the mask.
        MainManager.Instance.ShowIdleMask(() =>
        {
            enterBackBtn.onClick.Invoke();
            shopBackBtn.onClick.Invoke();
            MainManager.Instance.playScene.SetActive(true);
            BrushController.Instance.ChangeScan(1);
            ImageToPixelManager.Instance.GenerateAllTarget(paintingIndex, shopIndex);
            BrushController.Instance.Init();
            BrushController.Instance.StartCheckDianliang();
            MainManager.Instance.idleScene.transform.Find("MainCamera").gameObject.SetActive(false);
            MainManager.Instance.HidePlayMask(() => { });
            // One-time guides: the first purchase from any shop above 0, and the first purchase
            // from shop 2.
            if (shopIndex > 0 && PlayerPrefs.GetInt("bofu2Guide", 0) == 0)
            {
                GuideManager.Instance.ShowBofuGuide2();
                PlayerPrefs.SetInt("bofu2Guide", 1);
            }
            if(shopIndex == 2 && PlayerPrefs.GetInt("bofu3Guide", 0) == 0)
            {
                GuideManager.Instance.ShowBofuGuide3();
                PlayerPrefs.SetInt("bofu3Guide", 1);
            }
        });
    }

    /// <summary>
    /// Rolls a quality level for the shop and maps it through PaintingManager. isFake is true for
    /// 20 of the 100 equally likely values of the first roll.
    /// </summary>
    private int GetPaintingIndex(int shopIndex, out bool isFake)
    {
        var initIndex = rateLevel[shopIndex];
        int paintingIndex;
        var rand = Random.Range(1, 101);

        isFake = rand <= 20;

        rand = Random.Range(1, 101);

        // baodiCount is a pity counter kept across purchases. It grows on base results, and on +1
        // results except in shop 0, and it resets on +2.
        var baodi = PlayerPrefs.GetInt("baodiCount", 0);

        // Thresholds are cumulative, truncated percentages. With rates 60, 30 and 10, a roll of
        // 1–60 gives the base level, 61–90 gives +1, and 91–100 gives +2.
        var rateAll = n1rate[shopIndex] + n2rate[shopIndex] + n3rate[shopIndex];

        if (rand <= (int)(n1rate[shopIndex] / rateAll * 100))
        {
            paintingIndex = initIndex;
            baodi += 1;
        }
        else if (rand <= (int)((n1rate[shopIndex] + n2rate[shopIndex]) / rateAll * 100))
        {
            paintingIndex = initIndex + 1;
            if (shopIndex != 0)
            {
                baodi += 1;
            }
        }
        else
        {
            paintingIndex = initIndex + 2;
            baodi = 0;
            PlayerPrefs.SetInt("baodiCount", 0);
        }
        PlayerPrefs.SetInt("baodiCount", baodi);

        // The eighth counted result forces an upgrade and resets the counter: +1 for shop 0, +2
        // for other shops.
        if (baodi >= 8)
        {
            PlayerPrefs.SetInt("baodiCount", 0);
            if (shopIndex == 0)
            {
                paintingIndex = initIndex + 1;
            }
            else
            {
                paintingIndex = initIndex + 2;
            }
        }
        return PaintingManager.Instance.GetPaintingIndex(paintingIndex);
    }
}
