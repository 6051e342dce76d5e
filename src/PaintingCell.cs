/*
 * Runs one picture frame. A tap opens the package view for it, income accrues each second while a
 * painting hangs there, and that income is banked as persisted gold coins to claim. Frame state
 * sits in PlayerPrefs under frameState_ plus the index: -2 (the default) is locked, -1 is empty,
 * and 0 and up is a painting index. Income moves from reward into claimReward through
 * GenerateGold, and out to MoneyManager through ClaimGold.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PaintingCell : MonoBehaviour
{
    int frameIndex;
    Vector3 mousePos;

    float reward;
    List<Transform> goldList;
    /// <summary>
    /// Banked, unclaimed income, saved under ClaimReward_ plus the frame index.
    /// </summary>
    float claimReward;
    Transform claimCube;

    public void InitCell(int frameIndex)
    {
        this.frameIndex = frameIndex;
        gameObject.AddComponent<Rigidbody>().isKinematic = true;
        transform.Find("painting").gameObject.AddComponent<BoxCollider>().isTrigger = true;

        // StartCoroutine runs RewardIe up to its first yield at once, which zeroes reward and
        // claimReward before InitGold adds the saved amount; in the other order the loaded amount
        // would be wiped.
        StartCoroutine("RewardIe");

        goldList = new List<Transform>();
        InitGold();

        claimCube = Instantiate(PaintingManager.Instance.claimCube, transform);
        claimCube.SetParent(transform.parent);
        claimCube.GetComponent<ClaimCube>().cell = this;
        claimCube.position = new Vector3(claimCube.position.x, 0.6f, claimCube.position.z);
    }

    bool isDown = false;
    /// <summary>
    /// Presses are ignored while a popup is open (popCount above 0), except during the put1 guide.
    /// </summary>
    private void OnMouseDown()
    {
        if (MainManager.Instance.popCount > 0 && !GuideManager.Instance.IsInGuide("put1"))
        {
            return;
        }
        isDown = true;
        mousePos = Input.mousePosition;
    }

    private void OnMouseUp()
    {
        // Only a press that began on this frame and is released within 2 pixels of it, off any UI,
        // counts as a tap.
        if (!isDown || Vector3.Distance(mousePos, Input.mousePosition) > 2 || UIPenetrate.Instance.IsPointerOverUIObject(Input.mousePosition))
        {
            isDown = false;
            return;
        }

        if (GuideManager.Instance.IsInGuide("put1") && frameIndex != 0)
        {
            isDown = false;
            return;
        }

        isDown = false;

        // Locked frames only show a tip, while empty or filled frames open the package for this
        // frame.
        if (PlayerPrefs.GetInt("frameState_" + frameIndex, -2) == -2)
        {
            TipPop.GenerateTip("请先解锁该区域", 0.5f);
        }
        else
        {
            PackageManager.Instance.curFrameIndex = frameIndex;
            PackageManager.Instance.OpenPackage();
            if (GuideManager.Instance.IsInGuide("put1"))
            {
                GuideManager.Instance.ShowPutGuide(2);
            }
        }
        // This runs for locked frames too: the camera's position and orthographic size are stored
        // on PackageManager, then it glides toward the frame, with DOKill first stopping any
        // camera tween still running.
        Transform cameraTrans = Camera.main.transform;
        PackageManager.Instance.cameraPos = cameraTrans.position;
        PackageManager.Instance.cameraSize = Camera.main.orthographicSize;

        Vector3 tempPos = transform.position - cameraTrans.forward * PackageManager.Instance.lookDistance + cameraTrans.up * -16;
        cameraTrans.DOKill();
        cameraTrans.DOMove(tempPos, 0.5f);
        Camera.main.DOOrthoSize(24, 0.5f);

        HapticManager.ButtonHaptic();
    }

    /// <summary>
    /// Respawns coins for gold saved earlier: above 1 and under 2 gives one coin, under 3 gives
    /// two, otherwise three, so 2.4 gives two; 1 or less spawns nothing and is not loaded into
    /// claimReward.
    /// </summary>
    private void InitGold()
    {
        float claimReward = PlayerPrefs.GetFloat("ClaimReward_" + frameIndex, 0);
        int count = 0;
        if (claimReward > 1)
        {
            if (claimReward < 2)
            {
                count = 1;
            }
            else if (claimReward < 3)
            {
                count = 2;
            }
            else
            {
                count = 3;
            }
        }
        for (int i = 0; i < count; i++)
        {
            Transform gold = Instantiate(PaintingManager.Instance.gold).transform;
            Vector3 pos = transform.position + transform.forward * -3 + transform.right * UnityEngine.Random.Range(-2.5f, 2.5f);
            pos = new Vector3(pos.x, 0, pos.z);
            gold.position = pos;
            gold.DOLocalRotate(new Vector3(0, -45, 0), 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            goldList.Add(gold);
        }
        if (count > 0)
        {
            this.claimReward += claimReward;
        }
    }

    /// <summary>
    /// Banks reward only once it exceeds 1, so 1.5 adds 1.5 to claimReward, and saves it. A coin
    /// jumps from initPos to the ground in front of the frame only while fewer than 10 exist, but
    /// the amount is banked either way.
    /// </summary>
    public void GenerateGold(Vector3 initPos)
    {
        if (reward <= 1)
        {
            return;
        }
        if (goldList.Count < 10)
        {
            Transform gold = Instantiate(PaintingManager.Instance.gold).transform;
            Vector3 pos = transform.position + transform.forward * -3 + transform.right * UnityEngine.Random.Range(-2.5f, 2.5f);
            pos = new Vector3(pos.x, 0, pos.z);
            gold.position = initPos;
            gold.DOJump(pos, 3, 1, 0.5f).OnComplete(() =>
            {
                gold.localEulerAngles = Vector3.zero;
                gold.DOLocalRotate(new Vector3(0, -45, 0), 0.4f).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
            });
            goldList.Add(gold);
        }
        claimReward += reward;
        reward = 0;
        PlayerPrefs.SetFloat("ClaimReward_" + frameIndex, claimReward);
    }

    /// <summary>
    /// Does nothing without coins; otherwise it floats a +amount label above the claim cube,
    /// credits MoneyManager, zeroes the saved amount, and flies each coin up, shrinks it and
    /// destroys it.
    /// </summary>
    public void ClaimGold()
    {
        if (goldList.Count <= 0)
        {
            return;
        }

        Transform goldTip = Instantiate(PaintingManager.Instance.goldTip).transform;
        goldTip.position = claimCube.position + claimCube.forward * -2 + claimCube.up * 2;
        goldTip.Find("text").GetComponent<TextMesh>().text = "+" + Conversion.StringUnit(claimReward);
        goldTip.DOLocalMove(goldTip.localPosition + Vector3.up * 3, 0.5f).OnComplete(() => { Destroy(goldTip.gameObject); });
        goldTip.Find("text").Find("text").GetComponent<TextMesh>().text = goldTip.Find("text").GetComponent<TextMesh>().text;

        MoneyManager.Instance.GetMoney(claimReward);
        MoneyManager.Instance.ShowGoldTip(claimReward);
        claimReward = 0;
        PlayerPrefs.SetFloat("ClaimReward_" + frameIndex, 0);
        for (int i = 0; i < goldList.Count; i++)
        {
            // Declared inside the loop so each completion callback keeps its own coin.
            Transform tempGold = goldList[i];
            tempGold.DOMove(tempGold.position + Vector3.up * 5, 1).OnComplete(() =>
            {
                tempGold.DOMove(tempGold.position + Vector3.down * 1, 0.3f);
                tempGold.DOScale(0, 0.3f).OnComplete(() =>
                {
                    Destroy(tempGold.gameObject);
                });
            });
        }
        goldList = new List<Transform>();
    }

    /// <summary>
    /// Adds the painting's per-minute rate divided by 60 each second, so 120 per minute adds 2; the
    /// state is re-read each tick, and locked or empty frames add nothing.
    /// </summary>
    IEnumerator RewardIe()
    {
        reward = 0;
        claimReward = 0;
        float[] rewardArr = GameData.Instance.paintingReward;
        while (true)
        {
            int state = PlayerPrefs.GetInt("frameState_" + frameIndex, -2);
            if (state >= 0)
            {
                int rateLevel = PaintingManager.Instance.GetPaintingRate(state);
                float rewardAmount = rewardArr[rateLevel];
                reward += rewardAmount / 60;
            }

            yield return new WaitForSeconds(1);
        }
    }

    public float GetCurFrameReward()
    {
        float[] rewardArr = GameData.Instance.paintingReward;
        int state = PlayerPrefs.GetInt("frameState_" + frameIndex, -2);
        if (state >= 0)
        {
            int rateLevel = PaintingManager.Instance.GetPaintingRate(state);
            return rewardArr[rateLevel];
        }
        return 0;
    }

    /// <summary>
    /// Half a star per 1-based rate level: painting index 20 is level 2, which gives 1 star; locked
    /// or empty frames give 0.
    /// </summary>
    public float GetCurFrameStar()
    {
        int state = PlayerPrefs.GetInt("frameState_" + frameIndex, -2);
        if (state >= 0)
        {
            return PaintingManager.Instance.GetPaintingRate(state) * 0.5f;
        }
        return 0;
    }
}
