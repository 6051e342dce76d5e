/*
 * Lets the player drag a brush object with the mouse or a touch, switch it between two scan modes,
 * and watch a draining charge meter. StartMove resets the brush and runs the ControllerMove
 * coroutine, which moves the brush by the pointer's movement each frame and snaps it back if it is
 * released outside the BrushBound rectangle. ChangeScan shows one scan child and enables its
 * collider. ChangeScanWithAnima wraps that in a move out and back. CheckProgress compares
 * curSplitCount, raised through AddSplitCount, with a maximum and updates the fill and text every
 * frame. Init must run before StartCheckDianliang or ShowDianliang, because it looks up the
 * dianliang transform they use.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;

public class BrushController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Instance is null until this object has woken, and a later instance would
    /// replace it.
    /// </summary>
    static BrushController instance;

    public static BrushController Instance { get => instance; }

    [HideInInspector]
    public int scanIndex = 0;

    public Collider2D scan1Collider;
    public Collider2D scan2Collider;

    private Vector3 changePos;
    private Vector3 initPos;

    private Vector3 leftUp;
    private Vector3 rightDown;

    private SpriteRenderer scan1Sprite;
    private SpriteRenderer scan1PointSprite;
    private SpriteRenderer scan2Sprite;
    
    private GameObject scan2Tip;
    
    private Transform dianliang;
    private GameObject dianliangTip;
    private bool hasDianliang = false;
    private int curSplitCount = 0;

    private float settleDianliangPercent = 0;
    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        initPos = transform.position;
        // A point 5 units to the right of the start, where ChangeScanWithAnima parks the brush
        // while it swaps modes.
        changePos = initPos + Vector3.right * 5;

        var brushBound = MainManager.Instance.playScene.transform.Find("BrushBound");
        
        // The two corners of the drop area; the release check treats leftUp as the top-left corner
        // and rightDown as the bottom-right.
        leftUp = brushBound.Find("leftUp").position;
        rightDown = brushBound.Find("rightDown").position;

        scan1Sprite = transform.Find("scan1").GetComponent<SpriteRenderer>();
        scan2Sprite = transform.Find("scan2").GetComponent<SpriteRenderer>();
        scan1PointSprite = transform.Find("scan1").Find("point").GetComponent<SpriteRenderer>();

        scan2Tip = MainManager.Instance.playScene.transform.Find("BrushCanvas").Find("scan2Tip").gameObject;
        scan2Tip.SetActive(false);

        scan1Sprite.enabled = false;
        scan1PointSprite.enabled = false;
        scan2Sprite.enabled = false;
    }

    /// <summary>
    /// Resets the used charge to zero and hides the empty-charge tip; hasDianliang becomes true
    /// again.
    /// </summary>
    public void Init()
    {
        curSplitCount = 0;
        
        dianliang = MainManager.Instance.playScene.transform.Find("BrushCanvas").Find("dianliang");
        dianliangTip = dianliang.Find("tip").gameObject;
        dianliangTip.SetActive(false);

        hasDianliang = true;
    }

    public void StartMove()
    {
        transform.position = initPos;

        scan1Sprite.enabled = true;
        scan1PointSprite.enabled = true;
        scan2Sprite.enabled = true;
        
        // Started by name so that StopMove and ChangeScanWithAnima can stop it by the same string.
        StartCoroutine("ControllerMove");
    }

    public void StopMove()
    {
        scan1Sprite.enabled = false;
        scan1PointSprite.enabled = false;
        scan2Sprite.enabled = false;
        
        StopCoroutine("ControllerMove");
    }

    IEnumerator ControllerMove()
    {
        Vector3 downPos = Vector3.zero;
        Vector3 dPos = Vector3.zero;
        Vector3 transPos = Vector3.zero;
        bool firstDown = false;
        while (true)
        {
            // The press records both pointer and brush positions, so a drag moves the brush by the
            // pointer's change instead of jumping to it.
            if (Input.GetMouseButtonDown(0))
            {
                downPos = Input.mousePosition;
                transPos = transform.position;
                firstDown = true;
            }

            // The brush only follows a button held after a press seen inside this loop.
            if (firstDown)
            {
                if (Input.GetMouseButton(0))
                {
                    // Pixel delta times 0.012, then scaled to a 750x1334 reference. Dragging half
                    // the screen width gives 375 × 0.012 = 4.5 units on any resolution.
                    dPos = (Input.mousePosition - downPos) * 0.012f;
                    Vector3 targetPos = transPos + new Vector3(dPos.x * (750f / Screen.width), dPos.y * (1334f / Screen.height), 0);
                    transform.position = targetPos;
                }
            }

            if (Input.GetMouseButtonUp(0))
            {
                firstDown = false;
                Vector3 pos = transform.position;

                // Bounds are checked only on release, so the brush can leave the area during a
                // drag and then snaps back to initPos.
                if (pos.x < leftUp.x || pos.x > rightDown.x || pos.y > leftUp.y || pos.y < rightDown.y)
                {
                    transform.position = initPos;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Any index other than 1 or 2 changes nothing. scanIndex is read by CheckProgress to decide
    /// whether empty charge ends mode 1.
    /// </summary>
    public void ChangeScan(int index)
    {
        Transform scan1 = transform.Find("scan1");
        Transform scan2 = transform.Find("scan2");

        if (index == 1)
        {
            scan1.gameObject.SetActive(true);
            scan2.gameObject.SetActive(false);

            scan1Collider.enabled = true;
            scan2Collider.enabled = false;

            scanIndex = 1;
        }
        else if (index == 2)
        {
            scan1.gameObject.SetActive(false);
            scan2.gameObject.SetActive(true);

            scan1Collider.enabled = false;
            scan2Collider.enabled = true;

            scanIndex = 2;
        }
    }

    public void ChangeScanWithAnima()
    {
        // Dragging is stopped during the tween, and StartMove at the end restarts it from initPos.
        StopCoroutine("ControllerMove");
        transform.DOMove(changePos, 0.5f).OnComplete(() =>
        {
            ChangeScan(2);
            transform.DOMove(initPos, 0.5f).OnComplete(() =>
            {
                StartMove();
                scan2Tip.SetActive(true);
                // From() grows the tip from scale 0 to its current scale with an overshoot, and
                // the tip is hidden 2 s after that.
                scan2Tip.transform.DOScale(0, 0.5f).From().SetEase(Ease.OutBack).OnComplete(() =>
                {
                    Invoke("HideScan2Tip", 2f);
                });
            });
        });

    }

    private void HideScan2Tip()
    {
        scan2Tip.SetActive(false);
    }

    public void StartCheckDianliang()
    {
        StartCoroutine("CheckProgress");
    }

    /// <summary>
    /// Hides the meter as well as stopping the per-frame update.
    /// </summary>
    public void StopCheckDianliang()
    {
        ShowDianliang(false);
        StopCoroutine("CheckProgress");
    }

    public void ShowDianliang(bool show)
    {
        dianliang.gameObject.SetActive(show);
    }

    public void AddSplitCount(int count)
    {
        curSplitCount += count;
    }

    IEnumerator CheckProgress()
    {
        Image fill = dianliang.Find("fill").GetComponent<Image>();
        Text remainText = dianliang.Find("remain").GetComponent<Text>();
        fill.fillAmount = 1;
        float addition = UpgradeManager.Instance.GetAddition();
        // Example: an addition of 0.2 gives (int)(3000 × 1.2) = 3600 units of charge.
        int maxDianliangCount = (int)(3000f * (1 + addition));
        while (true)
        {
            // Remaining fraction: 900 used of 3000 gives 0.7, shown as 70 in the text.
            float fillAmount = (maxDianliangCount - curSplitCount) * 1f / maxDianliangCount;
            settleDianliangPercent = fillAmount;
            fill.fillAmount = fillAmount;
            remainText.text = "剩余电量" + (int)(fillAmount * 100) + "%";

            // The loop ends only in mode 1. In mode 2 it keeps updating the display even at zero.
            if (fillAmount <= 0 && scanIndex == 1)
            {
                dianliangTip.SetActive(true);
                fill.DOFillAmount(0, 1);
                remainText.text = "剩余电量0%";
                // With scan1's collider off the brush stops acting in mode 1, and
                // CheckHasDianliang reports false.
                scan1Collider.enabled = false;
                hasDianliang = false;
                settleDianliangPercent = 0;
                yield break;
            }

            yield return null;
        }
    }

    /// <summary>
    /// The fraction last computed by CheckProgress, set to 0 once mode 1 runs out.
    /// </summary>
    public float GetRemainDianliang()
    {
        return settleDianliangPercent;
    }

    public bool CheckHasDianliang()
    {
        return hasDianliang;
    }
}
