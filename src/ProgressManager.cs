/*
 * Drives the round's UI: the hand guide, the progress bar, the finish effects and the settle
 * popup. PixelCell's first split calls StartGame, which stops the guide and starts CheckProgress.
 * That coroutine polls, every frame, the counts fed in by SetTotalCellCount and AddCurCellCount.
 * Completion calls FinishGame, which after two seconds opens the settle popup, whose buttons claim
 * or sell the painting and return to the idle scene. curImageToPixel and fadeSprite must be set
 * before the round ends, because the finish path reads both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

public class ProgressManager : MonoBehaviour
{
    private static ProgressManager instance;

    public static ProgressManager Instance
    {
        get { return instance; }
    }

    private Transform guideTrans;

    private Transform progressTrans;

    private Transform settleTrans;

    private int totalCellCount;

    private int curCellCount;

    [HideInInspector] public int[] curLevelPhoto;

    private void Awake()
    {
        instance = this;
    }

    [HideInInspector] public ImageToPixel curImageToPixel;

    public void Init()
    {
        Transform brushTran = MainManager.Instance.playScene.transform.Find("BrushCanvas");
        guideTrans = brushTran.Find("guide");
        progressTrans = brushTran.Find("progress");
        settleTrans = brushTran.Find("SettlePop");
        progressTrans.gameObject.SetActive(false);
        guideTrans.gameObject.SetActive(false);
        settleTrans.gameObject.SetActive(false);
        // The guide appears only when CheckHasDianliang is true; otherwise StartGame always
        // returns early.
        if (BrushController.Instance.CheckHasDianliang())
        {
            ShowGuide();
        }
    }

    //教程中的左右换行动画
    public void ShowGuide()
    {
        guideTrans.gameObject.SetActive(true);
        // Started by name so that StopGuide can stop it with the same string.
        StartCoroutine("GuideIe");
    }

    IEnumerator GuideIe()
    {
        Vector3 leftPos = guideTrans.Find("left").position;
        Vector3 rightPos = guideTrans.Find("right").position;
        Transform finger = guideTrans.Find("finger");
        finger.position = leftPos;
        while (true)
        {
            // Each move lasts one second, matching the wait after it, so the finger crosses
            // between the two points once per second.
            finger.DOMove(rightPos, 1f, false).SetEase(Ease.Linear);
            yield return new WaitForSeconds(1f);
            finger.DOMove(leftPos, 1f, false).SetEase(Ease.Linear);
            yield return new WaitForSeconds(1f);
        }
    }

    public void StopGuide()
    {
        StopCoroutine("GuideIe");
        guideTrans.gameObject.SetActive(false);
        guideTrans.Find("finger").DOKill();
    }

    public void StartGame()
    {
        // Only the first split after the guide appears gets past this check, because StopGuide
        // hides the guide. This is also the only place CheckProgress starts.
        if (!guideTrans.gameObject.activeSelf)
        {
            return;
        }

        // Counting starts at 1 for the single top dot that is visible before any split.
        curCellCount = 1;
        StopGuide();
        StartCoroutine("CheckProgress");
    }

    public void SetTotalCellCount(int count)
    {
        totalCellCount = count;
    }

    public void AddCurCellCount(int count)
    {
        curCellCount += count;
    }

    IEnumerator CheckProgress()
    {
        Image fill = progressTrans.Find("fill").GetComponent<Image>();
        Text fillText = progressTrans.Find("text").GetComponent<Text>();
        fill.fillAmount = 1;
        // The goal is 80% of the cells: 4096 becomes 3276. A rate of 0.99 is then reached at about
        // 3244 cells, roughly 1081 splits of 3 each.
        totalCellCount = (int) (totalCellCount * 0.8f);
        while (true)
        {
            float rate = curCellCount * 1f / totalCellCount;
            fill.fillAmount = rate;
            fillText.text = (int) (rate * 100) + "%";
            // Completion also needs scan mode 2, which ImageToPixel.DelayClick sets.
            if (rate >= 0.99f && BrushController.Instance.scanIndex == 2)
            {
                PlayerPrefs.SetInt("curPassCount",PlayerPrefs.GetInt("curPassCount",0) + 1);
                AudioManager.Instance.PlayAudio("passPop");
                FinishGame();
                //进度条满
                fill.DOFillAmount(1f, 1f);
                BrushController.Instance.StopMove();
                BrushController.Instance.transform.DOKill();
                //图片满时放大所有叶子节点
                curImageToPixel.ScaleAllParent();
                ShowLight(true);
                fillText.text = "100%";
                PlayerPrefs.SetInt("FinishGameCount",PlayerPrefs.GetInt("FinishGameCount") + 1);
                yield break;
            }

            yield return null;
        }
    }

    //获得画后弹光束
    void ShowLight(bool show)
    {
        Transform light = curImageToPixel.transform.Find("FrameMask").Find("down").Find("PhotoFrame").Find("light");
        if (show)
        {
            light.gameObject.SetActive(true);
            light.GetComponentInChildren<SpriteRenderer>().DOFade(0, 0.5f).From();
            // Incremental loops keep adding -45 degrees every half second, so the light spins
            // until ShowLight(false) kills its tweens.
            light.DOLocalRotate(new Vector3(0, 0, -45f), 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Incremental);
            fadeSprite.gameObject.SetActive(true);
            SpriteRenderer spriteRenderer = fadeSprite.GetComponent<SpriteRenderer>();
            spriteRenderer.color = new Color(1, 1, 1, 0);
            spriteRenderer.DOFade(1, 1.5f).SetEase(Ease.Linear);
        }
        else
        {
            light.DOKill();
            light.gameObject.SetActive(false);
            fadeSprite.gameObject.SetActive(false);
        }
    }

    private Transform fadeSprite;

    public void SetFadeSprite(Sprite target, bool isFake)
    {
        // The object is looked up on every call; ShowLight and ShowSettle rely on this stored
        // reference.
        fadeSprite = MainManager.Instance.playScene.transform.Find("fadeSprite");
        fadeSprite.gameObject.SetActive(false);
        fadeSprite.GetComponent<SpriteRenderer>().sprite = target;
        if (isFake)
        {
            fadeSprite.localScale = Vector3.one * 2.5f;
        }
        else
        {
            fadeSprite.localScale = Vector3.one * 1.25f;
        }
    }

    public void FinishGame()
    {
        // The settle popup, the light removal and the frame hiding wait two seconds so the finish
        // effects can play first.
        StopCoroutine("CheckProgress");
        StartCoroutine(Delay(2f,() =>
        {
            ShowLight(false);
            ShowSettle();
            curImageToPixel.GetComponentInChildren<DownSideTrigger>().HideFrame();
        }));
    }

    void ShowSettle()
    {
        settleTrans.gameObject.SetActive(true);
        Transform content = settleTrans.Find("content");
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        Button backBtn = content.Find("backBtn").GetComponent<Button>();
        Image target = content.Find("mask").Find("target").GetComponent<Image>();
        Text rate = content.Find("rate").GetComponent<Text>();
        Text reward = content.Find("reward").Find("text").GetComponent<Text>();
        Text price = content.Find("sale").Find("price").GetComponent<Text>();
        Text paintingName = content.Find("name").GetComponent<Text>();
        string[] qualityArr = GameData.Instance.paintingQuality;
        float[] priceArr = GameData.Instance.paintingPrice;
        float[] rewardArr = GameData.Instance.paintingReward;
        int curIndex = curImageToPixel.paintingIndex;
        int rateIndex = PaintingManager.Instance.GetPaintingRate(curIndex);
        bool isFake = curImageToPixel.isFake;

        string rateStr = "";
        float price_ = 0;
        float reward_ = 0;
        Color rateColor;
        // An unknown rating (-1) gives no price or reward; a fake uses the first price and reward
        // entries; otherwise the rating indexes the quality, price, reward and colour arrays.
        if (rateIndex == -1)
        {
            rateStr = "未知";
            price_ = 0;
            reward_ = 0;
            rateColor = PaintingManager.Instance.rateColor[0];
        }
        else if (isFake)
        {
            rateStr = "赝品";
            price_ = priceArr[0];
            reward_ = rewardArr[0];
            rateColor = PaintingManager.Instance.rateColor[0];
        }
        else
        {
            rateStr = qualityArr[rateIndex];
            price_ = priceArr[rateIndex];
            reward_ = rewardArr[rateIndex];
            rateColor = PaintingManager.Instance.rateColor[rateIndex];
        }

        Transform star = content.Find("star").Find("star");
        // The first rateIndex stars are shown and the rest hidden. Mathf.Max keeps -1 from
        // becoming a negative start index, so every star is hidden in that case. With five stars
        // and rating 3, stars 0–2 show and 3–4 hide.
        for (int i = 0; i < rateIndex; i++)
        {
            star.GetChild(i).gameObject.SetActive(true);
        }

        for (int i = Mathf.Max(rateIndex, 0); i < star.childCount; i++)
        {
            star.GetChild(i).gameObject.SetActive(false);
        }
        target.sprite = fadeSprite.GetComponent<SpriteRenderer>().sprite;
        rate.text = rateStr;
        price.text = Conversion.StringUnit(price_);
        reward.text = Conversion.StringUnit(reward_) + "/min";
        rate.color = rateColor;
        // The display name is the part after the first underscore of the sprite's name: "7_Sunset"
        // gives "Sunset".
        paintingName.text = PaintingManager.Instance.painting256[curIndex].name.Split('_')[1];

        //返回首页动作
        Action returnIdleScene = () =>
        {
            MainManager.Instance.ShowPlayMask(() =>
            {
                settleTrans.gameObject.SetActive(false);
                ImageToPixelManager.Instance.ClearAllTarget();
                MainManager.Instance.idleScene.transform.Find("MainCamera").gameObject.SetActive(true);
                MainManager.Instance.playScene.SetActive(false);
                MainManager.Instance.HideIdleMask(() =>
                {
                    // After returning, the put guide is shown on the first return and the rating
                    // popup on a later return, each once; the frames are reset every time.
                    if (PlayerPrefs.GetInt("putGuide", 0) == 0)
                    {
                        GuideManager.Instance.ShowPutGuide(1);
                        PlayerPrefs.SetInt("putGuide", 1);
                    }else if (PlayerPrefs.GetInt("hasShowRate", 0) == 0)
                    {
                        AppraterScript.ShowRaterPopup();
                        PlayerPrefs.SetInt("hasShowRate", 1);
                    }
                    ImageToPixelManager.Instance.ResetAllFrame();
                });
            });
        };

        Button claimBtn = content.Find("claim").GetComponent<Button>();
        if (isFake)
        {
            claimBtn.gameObject.SetActive(false);
        }
        else
        {
            claimBtn.gameObject.SetActive(true);
        }

        claimBtn.onClick.RemoveAllListeners();
        claimBtn.onClick.AddListener(() =>
        {
            HapticManager.ButtonHaptic();
            returnIdleScene();
            // The stored index is read before it is incremented, so this painting gets the current
            // value and the next claim gets the one after it.
            int index = PlayerPrefs.GetInt("packageMaxIndex");
            PlayerPrefs.SetInt("packageMaxIndex",index + 1);
            PackageManager.Instance.AddPainting(curIndex, isFake, index);
        });
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() =>
        {
            HapticManager.ButtonHaptic();
            // Back reuses the claim listeners, so it also returns and adds the painting, including
            // when the claim button is hidden for a fake.
            claimBtn.onClick.Invoke();
        });

        Button saleBtn = content.Find("sale").GetComponent<Button>();
        saleBtn.onClick.RemoveAllListeners();
        saleBtn.onClick.AddListener(() =>
        {
            HapticManager.ButtonHaptic();
            // Selling is refused until the put guide has been shown; an unknown rating sells for
            // 0.
            if (PlayerPrefs.GetInt("putGuide",0)==0)
            {
                TipPop.GenerateTip("暂时无法出售",0.5f);
            }
            else
            {
                returnIdleScene();
                MoneyManager.Instance.GetMoney(price_);
                MoneyManager.Instance.FlyAnima(price_);   
            }
        });
        
        
        //完成关卡发送数数，额外参数为 电量是否用完 和 是否出售（赝品）
        TTADManager.Instance.FinishLevel(BrushController.Instance.GetRemainDianliang(),isFake.ToString());
    }

    /// <summary>
    /// WaitForSeconds uses scaled time, so pausing time scale also delays the action.
    /// </summary>
    private IEnumerator Delay(float time,Action action)
    {
        yield return new WaitForSeconds(time);
        action();
    }
}
