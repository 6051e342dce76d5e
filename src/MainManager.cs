/*
 * Coordinates the scene. On start it caches camera and fade-mask references, then initializes the
 * game's managers in a fixed order; on resume from pause it reopens the offline popup. popCount
 * counts open overlays so that camera touch stays disabled while any of them is open. The fade
 * helpers run a callback after a half-second fade of the idle or play mask.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using System;
using BitBenderGames;

public class MainManager : MonoBehaviour
{
    private static MainManager instance;
    public static MainManager Instance { get { return instance; } }

    /// <summary>
    /// Each overlay adds 1 when it opens and subtracts 1 when it closes; camera control is enabled
    /// only at 0 or below.
    /// </summary>
    [HideInInspector]
    public int popCount;

    private TouchInputController cameraTouch;

    private MobileTouchCamera cameraMobile;

    public GameObject idleScene;
    public GameObject playScene;
    private Image idleMask;
    private Image playMask;

    private void Awake()
    {
        instance = this;
        Application.targetFrameRate = 60;
        // Preallocates room for 500 tweeners and 50 sequences.
        DOTween.SetTweensCapacity(500, 50);
    }

    void Start()
    {
        // Init runs first because GuideManager.Init may lock the camera through UpdateCameraTouch,
        // which needs the camera components cached here.
        Init();
        AudioManager.Instance.UpdateBgm();

        GameData.Instance.Init();
        PaintingManager.Instance.Init();
        ShopManager.Instance.Init();
        PackageManager.Instance.Init();
        DoorManager.Instance.Init();
        CustomerManager.Instance.Init();
        CarManager.Instance.Init();
        GuideManager.Instance.Init();
        OfflineManager.Instance.OpenOfflinePop();
        ImageToPixelManager.Instance.Init();
        UpgradeManager.Instance.Init();
        RobotManager.Instance.Init();
    }

    private void OnApplicationPause(bool pause)
    {
        if (!pause)
        {
            // Waits 0.05 s after resuming before opening the offline popup; Invoke looks up
            // DelayOffline by name.
            Invoke("DelayOffline", 0.05f);
        }
    }

    private void DelayOffline()
    {
        OfflineManager.Instance.OpenOfflinePop();
    }

    void Init()
    {
        popCount = 0;

        cameraTouch = Camera.main.GetComponent<TouchInputController>();
        cameraMobile = Camera.main.GetComponent<MobileTouchCamera>();

        idleMask = idleScene.transform.Find("Canvas").Find("mask").GetComponent<Image>();
        playMask = playScene.transform.Find("BrushCanvas").Find("mask").GetComponent<Image>();
    }

    public void UpdateCameraTouch(int count)
    {
        // With two overlays open the count is 2 and the camera is off. Closing one leaves 1, so
        // the camera stays off; closing the other reaches 0 and re-enables both components.
        popCount += count;
        cameraTouch.enabled = popCount <= 0;
        cameraMobile.enabled = popCount <= 0;
    }

    public void ShowIdleMask(Action action)
    {
        // Starts fully transparent and fades to opaque over 0.5 s, then calls action. The mask
        // stays active, covering the scene, until a Hide call.
        idleMask.gameObject.SetActive(true);
        idleMask.color = new Color(idleMask.color.r, idleMask.color.g, idleMask.color.b, 0);
        idleMask.DOFade(1, 0.5f).OnComplete(() =>
        {
            action();
        });
    }

    public void HideIdleMask(Action action)
    {
        idleMask.gameObject.SetActive(true);
        idleMask.color = new Color(idleMask.color.r, idleMask.color.g, idleMask.color.b, 1);
        // action runs before the mask is deactivated, once the mask is fully transparent; action
        // must not be null.
        idleMask.DOFade(0, 0.5f).OnComplete(() =>
        {
            action();
            idleMask.gameObject.SetActive(false);
        });
    }

    public void ShowPlayMask(Action action)
    {
        playMask.gameObject.SetActive(true);
        playMask.color = new Color(playMask.color.r, playMask.color.g, playMask.color.b, 0);
        playMask.DOFade(1, 0.5f).OnComplete(() =>
        {
            action();
        });
    }

    public void HidePlayMask(Action action)
    {
        playMask.gameObject.SetActive(true);
        playMask.color = new Color(playMask.color.r, playMask.color.g, playMask.color.b, 1);
        playMask.DOFade(0, 0.5f).OnComplete(() =>
        {
            action();
            playMask.gameObject.SetActive(false);
        });
    }

    //延时方法
    public IEnumerator Delay(float time, Action action)
    {
        // Does nothing unless started with StartCoroutine; action then runs once after time
        // seconds.
        yield return new WaitForSeconds(time);
        action();
    }
}
