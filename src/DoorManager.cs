/*
 * Manages the doors between gallery areas and the unlock pop-up. Init copies area tables from
 * GameData, sets door states from maxAreaIndex, and maps shops to the areas that unlock them.
 * UpdateTip shows star progress on the next locked door. OpenUnlockPop fills the pop-up for area
 * maxAreaIndex+1; on unlock it saves the index and notifies the painting, robot, shop, upgrade and
 * TTADManager code.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;

public class DoorManager : MonoBehaviour
{
    private static DoorManager instance;

    private string[] areaName;
    private int[] areaRateRequire;
    private float[] areaUnlockPrice;
    private float[] areaUnlockStar;


    private Transform doorParent;

    private Transform doorUnlockPop;

    public Transform[] areaUnlockPos;

    private Dictionary<int, string> unlockShopDic;

    private string[] paintingQuality;

    private GameObject tempTip;



    public static DoorManager Instance { get => instance;}

    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        areaName = GameData.Instance.areaName;
        areaRateRequire = GameData.Instance.areaRateRequire;
        areaUnlockPrice = GameData.Instance.areaUnlockPrice;
        areaUnlockStar = GameData.Instance.areaUnlockStar;
        doorParent = MainManager.Instance.idleScene.transform.Find("Door");
        doorUnlockPop = MainManager.Instance.idleScene.transform.Find("Canvas").Find("Pop").Find("DoorUnlockPop");
        InitDoor();
        int[] inShopindexs = GameData.Instance.unlockRequire;
        string[] inShopNames = GameData.Instance.shopName;
        unlockShopDic = new Dictionary<int, string>();
        for (int i = 0; i < inShopindexs.Length; i++)
        {
            // Shop requirements are stored 1-based and keyed here by 0-based area, so a
            // requirement of 3 maps to area 2. A repeated requirement value makes Add throw.
            unlockShopDic.Add(inShopindexs[i] - 1, inShopNames[i]);
        }
        paintingQuality = GameData.Instance.paintingQuality;
    }

    public int GetRateLimit(int areaIndex)
    {
        return areaRateRequire[areaIndex];
    }


    /// <summary>
    /// Door child i-1 belongs to area i. Doors for unlocked areas 1..maxAreaIndex are hidden and
    /// the rest shown, so maxAreaIndex 2 hides children 0 and 1.
    /// </summary>
    private void InitDoor()
    {
        int maxIndex = PlayerPrefs.GetInt("maxAreaIndex", 0);
        int doorCount = doorParent.childCount;
        for (int i = 1; i <= maxIndex; i++)
        {
            doorParent.GetChild(i-1).gameObject.SetActive(false);
            doorParent.GetChild(i-1).GetComponent<DoorCell>().doorIndex = i;
        }
        for (int i = maxIndex +1; i <= doorCount; i++)
        {
            doorParent.GetChild(i - 1).gameObject.SetActive(true);
            doorParent.GetChild(i -1).GetComponent<DoorCell>().doorIndex = i;
        }
        UpdateTip();
    }

    /// <summary>
    /// Hides the previous tip, then shows the star cost and a fill bar on door child maxAreaIndex,
    /// the door to area maxAreaIndex+1. Returns early once every door is open.
    /// </summary>
    public void UpdateTip()
    {
        if(tempTip != null)
        {
            tempTip.SetActive(false);
        }
        int index = PlayerPrefs.GetInt("maxAreaIndex", 0);
        if (index >= doorParent.childCount) return;
        Transform tempTrans = doorParent.GetChild(index).Find("door_unlock");
        tempTip = tempTrans.gameObject;
        tempTrans.gameObject.SetActive(true);
        float star = areaUnlockStar[index+1];
        tempTrans.Find("bg").Find("price").GetComponent<TextMesh>().text = star.ToString() ;
        Transform fill = tempTrans.Find("bg").Find("fillBg").Find("fill");
        float starCur = PaintingManager.Instance.GetTotalFrameStar();
        // The bar slides left by (1 - progress) * 5 units, so 30 of 60 stars gives x = -2.5; at or
        // above the cost it sits at 0.
        float proportion = starCur / star;
        if (proportion >= 1)
        {
            fill.localPosition = Vector3.zero;
        }
        else
        {
            fill.localPosition = new Vector3((1 -proportion) * -5f, 0 , 0);
        }
    }

    public void OpenUnlockPop()
    {
        doorUnlockPop.gameObject.SetActive(true);
        Transform content = doorUnlockPop.Find("content");
        content.localScale = Vector3.one;
        content.DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        Text title = content.Find("title").GetComponent<Text>();
        Text inShop = content.Find("unlockShop").Find("text").GetComponent<Text>();
        Text rateLimit = content.Find("rateLimit").Find("text").GetComponent<Text>();
        Text frameCount = content.Find("frameCount").Find("text").GetComponent<Text>();
        Text unlockPrice = content.Find("unlockBtn").Find("price").GetComponent<Text>();
        Button backBtn = content.Find("backBtn").GetComponent<Button>();
        Button unlockBtn = content.Find("unlockBtn").GetComponent<Button>();
        // Counts this pop-up as open for camera touch; the back button and a successful unlock
        // undo it with -1.
        MainManager.Instance.UpdateCameraTouch(1);
        int maxAreaIndex = PlayerPrefs.GetInt("maxAreaIndex", 0);
        title.text = areaName[maxAreaIndex + 1];
        if (unlockShopDic.ContainsKey(maxAreaIndex +1))
        {
            inShop.text = unlockShopDic[maxAreaIndex +1];
        }
        else
        {
            inShop.text = "无";
        }

        int rate = GetRateLimit(maxAreaIndex + 1);
        // The required rating indexes both rateColor and paintingQuality, so the quality name
        // shows in its color.
        rateLimit.text = "<color=#"+ ColorUtility.ToHtmlStringRGB(PaintingManager.Instance.rateColor[rate]) + ">" + paintingQuality[rate] + "</color>";
        frameCount.text = PaintingManager.Instance.areaFrameCount[maxAreaIndex + 1].ToString();
        float unlockStar = areaUnlockStar[maxAreaIndex + 1];
        unlockPrice.text = unlockStar.ToString();
        // The star total is read once when the pop-up opens, and the unlock button compares that
        // stored value.
        float totalStart = PaintingManager.Instance.GetTotalFrameStar();
        // Listeners are cleared before adding so that reopening the pop-up does not stack
        // handlers.
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(() => 
        {
            doorUnlockPop.gameObject.SetActive(false);
            MainManager.Instance.UpdateCameraTouch(-1);
            HapticManager.ButtonHaptic();
        });
        unlockBtn.onClick.RemoveAllListeners();
        unlockBtn.onClick.AddListener(() => 
        {
            if(totalStart >= unlockStar)
            {
                // The new index is saved first so that UpdateTip moves the tip on to the next
                // door.
                PlayerPrefs.SetInt("maxAreaIndex", maxAreaIndex + 1);
                if(unlockShopDic.ContainsKey(maxAreaIndex + 1))
                {
                    TipPop.GenerateTip(unlockShopDic[maxAreaIndex +1] + "已解锁", 1.5f);
                }
                UpdateTip();
                // Door child maxAreaIndex is the one just opened; it sinks 10 units over one
                // second and is then hidden.
                Transform doorTrans = doorParent.GetChild(maxAreaIndex);
                doorTrans.DOMove(doorTrans.position + Vector3.down*10, 1).OnComplete(()=> 
                {
                    doorTrans.gameObject.SetActive(false);
                });
                MainManager.Instance.UpdateCameraTouch(-1);
                doorUnlockPop.gameObject.SetActive(false);
                PaintingManager.Instance.UnlockAreaFrame(maxAreaIndex +1);
                RobotManager.Instance.UnlockArea(maxAreaIndex +1);
                ShopManager.Instance.UpdateUi();
                UpgradeManager.Instance.UpdateUpgradeEnter();
                ResetCameraPos(maxAreaIndex +1);
                TTADManager.Instance.UnlockArea(maxAreaIndex +1, unlockStar, totalStart);
            }
            else
            {
                TipPop.GenerateTip("画作总星级未达要求", 0.5f);
            }
            HapticManager.ButtonHaptic();
        });
    }

    /// <summary>
    /// Stops any running camera tween, then moves the camera to the area's preset view point and
    /// zooms to orthographic size 31 over half a second.
    /// </summary>
    private void ResetCameraPos(int index)
    {
        Transform camTrans = Camera.main.transform;
        camTrans.DOKill();
        Vector3 tarPos = areaUnlockPos[index].position;
        camTrans.DOMove(tarPos, 0.5f);
        Camera.main.DOOrthoSize(31, 0.5f);
    }
}
