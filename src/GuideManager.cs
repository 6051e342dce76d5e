/*
 * Drives the game's scripted tutorial: typewriter dialogues, looping finger hints and a forced
 * purchase prompt, built from the children of the idle scene's Canvas/Guide node or, for the later
 * dialogues, the play scene's BrushCanvas/Guide node. Init must run after MainManager has its
 * scenes assigned. It caches the guide root, mask and skip button, and plays the first dialogue
 * once, recording that in PlayerPrefs. Steps advance through ShowBuyGuide and ShowPutGuide with
 * indexes counting up from 1, each step hiding the hint before it. Camera panning is locked and
 * released through MainManager.UpdateCameraTouch in +1/−1 pairs.
 */
using DG.Tweening;
using HedgehogTeam.EasyTouch;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GuideManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; Instance stays null until this component has woken.
    /// </summary>
    private static GuideManager instance;
    public static GuideManager Instance { get { return instance; } }

    private Transform guideParent;
    private GameObject mask;
    private Button skipBtn;

    private string[] bofuContent;
    private string[] bofuContent2;

    /// <summary>
    /// Handle of the current FingerMove coroutine. Each step stops it before starting its own, so
    /// only one finger loop runs at a time.
    /// </summary>
    private Coroutine curFingerIe;

    /// <summary>
    /// True from ShowPutGuide(4) until ShowBuyEndGuide or the next Init; this class only writes it.
    /// </summary>
    [HideInInspector]
    public bool inPut4Guide;

    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        // Precondition: MainManager.Instance.idleScene must already be assigned and must contain
        // Canvas/Guide. Transform.Find returns null for a missing child, and the following lines
        // would then throw.
        guideParent = MainManager.Instance.idleScene.transform.Find("Canvas").Find("Guide");
        mask = guideParent.Find("mask").gameObject;
        skipBtn = guideParent.Find("skipBtn").GetComponent<Button>();

        // Five lines for the first dialogue; ShowBofuGuide steps through them in order.
        bofuContent = new string[] 
        {
            "我是你失散多年的大伯父，必加锁…你还记得我吗？",
            "我这里有一间画廊空置很久了,里面的画丢的丢，窃的窃，总之现在是一副画也不剩了。",
            "在我心中，你还是有点艺术细胞的。",
            "以后这间画廊就交给你打理了，希望你能恢复它往日的荣光。",
            "从这里获取你的画廊的第一幅画吧。"
        };

        // Lines for the play-scene dialogue in ShowBofuGuide2; the color tags are shown as rich
        // text.
        bofuContent2 = new string[]
        {
            "小侄，又见面了，看来你把画廊打理得还不错",
            "不过，在买卖画作的圈子里，充满了各种各样的赝品，选购时一定要仔细挑选",
            "在众多赝品团队中要数<color=#ee5b5b>熊猫头团队</color>最为猖狂！！！",
            "如果你在挑选过程中发现了<color=#ee5b5b>熊猫头</color>，那你一定要注意了",
            "好了，我要交代的就是这些，剩下的就交给你了，祝你好运~"
        };

        inPut4Guide = false;

        //bofu引导
        if (PlayerPrefs.GetInt("bofuGuide", 0) == 0)
        {
            ShowBofuGuide();
            PlayerPrefs.SetInt("bofuGuide", 1);
        }
    }


    /// <summary>
    /// Shows the first dialogue page by page: each line types out, then the arrow bobs and the skip
    /// button moves to the next page. After the last line it hides everything and starts
    /// ShowBuyGuide(1).
    /// </summary>
    public void ShowBofuGuide()
    {
        mask.SetActive(true);
        var bofuTrans = guideParent.Find("bofu");
        bofuTrans.gameObject.SetActive(true);
        var content = bofuTrans.Find("content").GetComponent<Text>();
        Transform arrow = bofuTrans.Find("arrow");

        // bofuIndex is captured by the local function and the skip handler, so it persists across
        // pages. Typing takes 0.05 s per character, so a 20-character line types in 1 s.
        int bofuIndex = 0;
        float timePerText = 0.05f;
        Vector3 arrowInitPos = arrow.localPosition;
        // The arrow moves between its start and a point 11 units along its own downward axis,
        // taking 0.5 s each way.
        Vector3 arrowTargetPos = arrow.localPosition + arrow.up * -11;

        void GetBofuContent()
        {            
            // Hide the arrow and kill its looping tween while the next line types; otherwise the
            // endless yoyo from the previous page would keep running.
            arrow.gameObject.SetActive(false);
            arrow.DOKill();

            var str = bofuContent[bofuIndex];
            // Cleared first because DOText animates from the current text toward the target, so
            // the line types from empty.
            content.text = "";
            content.DOText(str, str.Length * timePerText).OnComplete(() =>
            {
                arrow.gameObject.SetActive(true);
                // Reset the position before restarting the loop, since the killed tween may have
                // left the arrow mid-swing.
                arrow.localPosition = arrowInitPos;
                arrow.DOLocalMove(arrowTargetPos, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

                skipBtn.gameObject.SetActive(true);
                // Remove earlier handlers so the button holds exactly one. Without this, a click
                // would fire once for every page already shown and skip several lines.
                skipBtn.onClick.RemoveAllListeners();
                skipBtn.onClick.AddListener(() =>
                {
                    HapticManager.ButtonHaptic();

                    // Hiding the button at once blocks a second click until the next line has
                    // finished typing.
                    skipBtn.gameObject.SetActive(false);
                    bofuIndex++;
                    if (bofuIndex >= bofuContent.Length)
                    {
                        //完成
                        arrow.gameObject.SetActive(false);
                        arrow.DOKill();
                        mask.SetActive(false);
                        bofuTrans.gameObject.SetActive(false);

                        // Hands off to the purchase tutorial; the camera lock taken below stays
                        // until ShowBuyGuide(2).
                        ShowBuyGuide(1);
                    }
                    else
                    {
                        GetBofuContent();
                    }
                });
            }).SetEase(Ease.Linear);

        }
        GetBofuContent();

        //暂停镜头移动
        MainManager.Instance.UpdateCameraTouch(1);
    }

    /// <summary>
    /// index must be 1, 2 or 3; any other value falls outside buyTrans and throws. Step 1 shows
    /// buy1 with the mask, and its button opens the shop and moves to step 2. Step 2 swaps in buy2,
    /// lifts the mask and releases the camera lock. Step 3 swaps buy2 for buy3, and HideBuy3Guide
    /// ends the sequence.
    /// </summary>
    public void ShowBuyGuide(int index)
    {
        Transform[] buyTrans = new Transform[] { guideParent.Find("buy1"), guideParent.Find("buy2"), guideParent.Find("buy3") };
        var trans = buyTrans[index - 1];

        if (index == 1)
        {
            mask.SetActive(true);
            trans.gameObject.SetActive(true);

            StopFingerMove();
            curFingerIe = StartCoroutine(FingerMove(trans));

            var btn = trans.Find("btn").GetComponent<Button>();
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                HapticManager.ButtonHaptic();

                // Invoking the shop button's onClick reuses its normal behaviour, so the tutorial
                // button acts as if the shop button itself were pressed.
                ShopManager.Instance.shopEnterBtn.onClick.Invoke();
                ShowBuyGuide(2);
            });
        }
        else if (index == 2)
        {
            trans = buyTrans[0];
            trans.gameObject.SetActive(false);
            trans = buyTrans[index - 1];
            trans.gameObject.SetActive(true);
            
            mask.SetActive(false);

            StopFingerMove();
            curFingerIe = StartCoroutine(FingerMove(trans));

            MainManager.Instance.UpdateCameraTouch(-1);
        }
        else if(index == 3)
        {
            trans = buyTrans[1];
            trans.gameObject.SetActive(false);
            trans = buyTrans[index - 1];
            trans.gameObject.SetActive(true);

            StopFingerMove();
            curFingerIe = StartCoroutine(FingerMove(trans));
        }
    }

    public void HideBuy3Guide()
    {
        var trans = guideParent.Find("buy3");
        trans.gameObject.SetActive(false);
        StopFingerMove();
    }

    /// <summary>
    /// guideName must name a direct child of the guide root; otherwise Find returns null and
    /// reading gameObject throws. It checks activeSelf, so a step counts as shown even if a parent
    /// is inactive.
    /// </summary>
    public bool IsInGuide(string guideName)
    {
        var trans = guideParent.Find(guideName);
        return trans.gameObject.activeSelf;
    }

    private void StopFingerMove()
    {
        if (curFingerIe != null)
        {
            StopCoroutine(curFingerIe);
        }
    }

    /// <summary>
    /// Shows the xieshen offer: the text types out, then the buy and cancel buttons pop in. Only
    /// buy closes it, hiding the panel and mask and calling ShopManager.EnterPainting(0); cancel
    /// only shows a tip.
    /// </summary>
    public void ShowXieshenGuide()
    {
        mask.SetActive(true);
        Transform xieshenTrans = guideParent.Find("xieshen");
        xieshenTrans.gameObject.SetActive(true);
        Text content = xieshenTrans.Find("content").GetComponent<Text>();
        Button buyBtn = xieshenTrans.Find("buy").GetComponent<Button>();
        Button cancelBtn = xieshenTrans.Find("cancel").GetComponent<Button>();
        buyBtn.gameObject.SetActive(false);
        cancelBtn.gameObject.SetActive(false);
        float timePerText = 0.05f;
        string text;

        text = "少年，我看你骨骼精奇，是万中无一的艺术天才，维护世界和平就靠你了，我这有本古画，见与你有缘，就十块卖给你了！";
        content.text = "";
        content.DOText(text, text.Length * timePerText).OnComplete(() => 
        {
            buyBtn.gameObject.SetActive(true);
            cancelBtn.gameObject.SetActive(true);
            // From() tweens from scale 0 up to the button's current scale, so the button grows in
            // over 0.35 s.
            buyBtn.transform.DOScale(0, 0.35f).From();
            cancelBtn.transform.DOScale(0, 0.35f).From();

            buyBtn.onClick.RemoveAllListeners();
            buyBtn.onClick.AddListener(() =>
            {
                HapticManager.ButtonHaptic();

                xieshenTrans.gameObject.SetActive(false);
                mask.SetActive(false);
                ShopManager.Instance.EnterPainting(0);                
            });

            // Counts cancel presses for this showing. Presses 1 to 10 show the first tip, and from
            // the 11th press on the second tip appears instead.
            int cancelIndex = 0;
            cancelBtn.onClick.RemoveAllListeners();
            cancelBtn.onClick.AddListener(() =>
            {
                HapticManager.ButtonHaptic();

                if (cancelIndex < 10)
                {
                    TipPop.GenerateTip("因剧情需要,只能选择买它!除非你多点几次", 1f);
                    cancelIndex++;
                }
                else
                {
                    TipPop.GenerateTip("<color=#C3300A>多点几次也没用，说了剧情需要,只能选择买它!</color>", 1f);
                }
            });
        }).SetEase(Ease.Linear);        
    }

    /// <summary>
    /// index must be 1 to 4. Step 1 shows put1 and locks the camera (+1). Step 2 hides put1,
    /// unlocks the camera (−1) and shows put2 one second later. Steps 3 and 4 swap in put3 and
    /// put4, and step 4 sets inPut4Guide; EndPut4Guide closes the last step.
    /// </summary>
    public void ShowPutGuide(int index)
    {
        Transform[] putTrans = new Transform[] { guideParent.Find("put1"), guideParent.Find("put2"), guideParent.Find("put3"),guideParent.Find("put4") };
        var trans = putTrans[index - 1];

        if (index == 1)
        {
            trans.gameObject.SetActive(true);

            StopFingerMove();
            curFingerIe = StartCoroutine(FingerMove(trans));

            MainManager.Instance.UpdateCameraTouch(1);
        }
        else if (index == 2)
        {
            trans = putTrans[0];
            MainManager.Instance.UpdateCameraTouch(-1);
            trans.gameObject.SetActive(false);
            trans = putTrans[index - 1];

            // Invoke finds the method by its name, so renaming ShowPut2Finger breaks this call
            // without a compile error.
            Invoke("ShowPut2Finger", 1f);
        }
        else if (index == 3)
        {
            trans = putTrans[1];
            trans.gameObject.SetActive(false);
            trans = putTrans[index - 1];
            trans.gameObject.SetActive(true);

            StopFingerMove();
            curFingerIe = StartCoroutine(FingerMove(trans));
        }
        else if (index == 4)
        {
            trans = putTrans[2];
            trans.gameObject.SetActive(false);
            trans = putTrans[index - 1];
            trans.gameObject.SetActive(true);

            StopFingerMove();
            curFingerIe = StartCoroutine(FingerMove(trans));

            inPut4Guide = true;
        }
    }

    void ShowPut2Finger()
    {
        var trans = guideParent.Find("put2");
        trans.gameObject.SetActive(true);

        StopFingerMove();
        curFingerIe = StartCoroutine(FingerMove(trans));
    }

    public void EndPut4Guide()
    {
        guideParent.Find("put4").gameObject.SetActive(false);
        StopFingerMove();
    }

    /// <summary>
    /// Clears inPut4Guide and starts the buyEnd hint; EndBuyEndGuide hides it.
    /// </summary>
    public void ShowBuyEndGuide()
    {
        inPut4Guide = false;

        guideParent.Find("buyEnd").gameObject.SetActive(true);
        StopFingerMove();
        curFingerIe = StartCoroutine(FingerMove(guideParent.Find("buyEnd")));        
    }

    public void EndBuyEndGuide()
    {
        guideParent.Find("buyEnd").gameObject.SetActive(false);
        StopFingerMove();
    }

    /// <summary>
    /// Loops until stopped. The finger fades in over 0.1 s while it slides from start to end in 1
    /// s, then fades out over 0.5 s within a 1 s pause, giving a 2 s cycle. The step object needs
    /// finger (with an Image), start and end children.
    /// </summary>
    IEnumerator FingerMove(Transform trans)
    {
        var finger = trans.Find("finger");
        var start = trans.Find("start");
        var end = trans.Find("end");

        while (true)
        {
            finger.GetComponent<Image>().DOFade(1, 0.1f);
            // Snap back to start on each cycle so the move always runs the same path.
            finger.position = start.position;
            finger.DOMove(end.position, 1);
            yield return new WaitForSeconds(1);

            finger.GetComponent<Image>().DOFade(0, 0.5f);
            yield return new WaitForSeconds(1);
        }
    }

    //第一次进入画板教学
    public void ShowBofuGuide2()
    {
        // Same page-by-page dialogue as ShowBofuGuide, but on the play scene's own Guide node;
        // mask and skipBtn here are locals that hide the fields of the same names. It leaves the
        // camera count untouched and, instead of a follow-up step, pops in the tip that
        // HideBofuGuide2Tip later hides.
        var baseTrans = MainManager.Instance.playScene.transform.Find("BrushCanvas").Find("Guide");
        var mask = baseTrans.Find("mask").gameObject;
        var skipBtn = baseTrans.Find("skipBtn").GetComponent<Button>();
        var finishTip = baseTrans.Find("tip").gameObject;
        mask.SetActive(true);

        var bofuTrans = baseTrans.Find("bofu");
        bofuTrans.gameObject.SetActive(true);
        var content = bofuTrans.Find("content").GetComponent<Text>();
        Transform arrow = bofuTrans.Find("arrow");

        int bofuIndex = 0;
        float timePerText = 0.05f;
        Vector3 arrowInitPos = arrow.localPosition;
        Vector3 arrowTargetPos = arrow.localPosition + arrow.up * -11;

        void GetBofuContent()
        {
            arrow.gameObject.SetActive(false);
            arrow.DOKill();

            var str = bofuContent2[bofuIndex];
            content.text = "";
            content.DOText(str, str.Length * timePerText).OnComplete(() =>
            {
                arrow.gameObject.SetActive(true);
                arrow.localPosition = arrowInitPos;
                arrow.DOLocalMove(arrowTargetPos, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

                skipBtn.gameObject.SetActive(true);
                skipBtn.onClick.RemoveAllListeners();
                skipBtn.onClick.AddListener(() =>
                {
                    HapticManager.ButtonHaptic();

                    skipBtn.gameObject.SetActive(false);
                    bofuIndex++;
                    if (bofuIndex >= bofuContent2.Length)
                    {
                        //完成
                        arrow.gameObject.SetActive(false);
                        arrow.DOKill();
                        mask.SetActive(false);
                        bofuTrans.gameObject.SetActive(false);                                               
                        finishTip.SetActive(true);
                        // Scales the tip up from 0 over 0.5 s; OutBack overshoots slightly before
                        // settling.
                        finishTip.transform.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
                    }
                    else
                    {
                        GetBofuContent();
                    }
                });
            }).SetEase(Ease.Linear);

        }
        GetBofuContent();
    }

    public void HideBofuGuide2Tip()
    {
        var destTrans = MainManager.Instance.playScene.transform.Find("BrushCanvas").Find("Guide");
        var tip = destTrans.Find("tip").gameObject;
        tip.SetActive(false);
    }

    /// <summary>
    /// One-line form of the play-scene dialogue: there is no page index, and the skip click simply
    /// closes the arrow, mask and panel.
    /// </summary>
    public void ShowBofuGuide3()
    {
         var destTrans = MainManager.Instance.playScene.transform.Find("BrushCanvas").Find("Guide");
        var mask = destTrans.Find("mask").gameObject;
        var skipBtn = destTrans.Find("skipBtn").GetComponent<Button>();
        mask.SetActive(true);

        var bofuTrans = destTrans.Find("bofu");
        bofuTrans.gameObject.SetActive(true);
        var content = bofuTrans.Find("content").GetComponent<Text>();
        Transform arrow = bofuTrans.Find("arrow");

        float timePerText = 0.05f;
        Vector3 arrowInitPos = arrow.localPosition;
        Vector3 arrowTargetPos = arrow.localPosition + arrow.up * -11;

        arrow.gameObject.SetActive(false);
        arrow.DOKill();

        string str = "对了，越高级的购画渠道，赝品也会越多，一定要小心辨别";
        content.text = "";
        content.DOText(str, str.Length * timePerText).OnComplete(() =>
        {
            arrow.gameObject.SetActive(true);
            arrow.localPosition = arrowInitPos;
            arrow.DOLocalMove(arrowTargetPos, 0.5f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);

            skipBtn.gameObject.SetActive(true);
            skipBtn.onClick.RemoveAllListeners();
            skipBtn.onClick.AddListener(() =>
            {
                HapticManager.ButtonHaptic();

                skipBtn.gameObject.SetActive(false);
                //完成
                arrow.gameObject.SetActive(false);
                arrow.DOKill();
                mask.SetActive(false);
                bofuTrans.gameObject.SetActive(false);
            });
        }).SetEase(Ease.Linear);
    }
}
