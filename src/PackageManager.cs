/*
 * Keeps the player's stored paintings (the package) as UI cells and links them to wall frames,
 * with all of that state held in PlayerPrefs. Init runs after Awake: it finds the PackagePop
 * panel, copies the tier tables from GameData and rebuilds one cell per stored slot through
 * AddPainting. OpenPackage slides the panel in and fills its top section for the frame in
 * curFrameIndex through UpdateCurPainting, which also records that frame's reward in curReward.
 * Tapping a cell opens OpenCellInfo, whose buttons place or sell that painting and keep the
 * two-way package/frame links in step; CancelDisplayPainting undoes one link.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.Events;

public class PackageManager : MonoBehaviour {
    private static PackageManager instance;
    public static PackageManager Instance {
        get {
            return instance;
        }
    }
    /// <summary>
    /// Stores this object as the shared instance; a PackageManager that wakes later replaces it.
    /// </summary>
    void Awake () {
        instance = this;
    }
    public GameObject packageCell;
    private Transform packagePop;

    private string[] paintingQuality;
    private float[] paintingPrice;
    private float[] paintingReward;
    [HideInInspector]
    public int curFrameIndex;
    [HideInInspector]
    public Vector3 cameraPos;
    [HideInInspector]
    public float cameraSize;
    
    /// <summary>
    /// Maps each package slot index to its UI cell. AddPainting uses Add, which throws on a
    /// repeated key, so each slot can be added only once per Init.
    /// </summary>
    private Dictionary<int, Transform> packageIndexCellDic;
    public void Init () {
        packageIndexCellDic = new Dictionary<int, Transform>();

        packagePop = MainManager.Instance.idleScene.transform.Find("Canvas").Find("Pop").Find("PackagePop");
        cellPop = packagePop.Find("CellPop");
        // The panel starts off-screen and inactive, and OpenPackage slides it in from here.
        packagePop.transform.localPosition = hidePos;
        packagePop.gameObject.SetActive(false);

        paintingQuality = GameData.Instance.paintingQuality;
        paintingPrice = GameData.Instance.paintingPrice;
        paintingReward = GameData.Instance.paintingReward;

        InitPackage();
        PaintingManager.Instance.UpdateRewardRateText();
    }
    private void InitPackage() {
        // Scans slots 0 to packageMaxIndex-1. A state of -1 or a missing key marks an empty slot,
        // such as a sold one, which gets no cell, so slot indices keep their gaps instead of being
        // renumbered.
        int packageMaxIndex = PlayerPrefs.GetInt("packageMaxIndex", 0);
        for (int i = 0; i < packageMaxIndex; i++) {
            int state = PlayerPrefs.GetInt("packageState_" + i, -1);
            if (state > -1) {           // 不为空包
                bool isFake = (PlayerPrefs.GetInt("packageFake_" + i, 0) == 1);
                AddPainting(state, isFake, i);
            }
        }
    }
    /// <summary>
    /// Parked position, 1000 units below the shown position.
    /// </summary>
    private Vector3 hidePos = new Vector3(0f, -1000f, 0f);
    private Vector3 showPos = new Vector3(0, 0f, 0f);
    public float lookDistance = 80f;

    public void OpenPackage () {
        UpdateCurPainting();
        Button backBtn = packagePop.Find("backBtn").GetComponent<Button>();
        // Back stays disabled until the slide-in finishes, so it cannot be tapped mid-slide.
        backBtn.interactable = false;

        // Paired with the -1 call in the close callback.
        MainManager.Instance.UpdateCameraTouch(1);
        // Stops any close tween still running, so its OnComplete cannot deactivate the panel after
        // it reopens.
        packagePop.DOKill();
        packagePop.gameObject.SetActive(true);
        packagePop.transform.localPosition = hidePos;
        packagePop.DOLocalMove(showPos, 0.5f).OnComplete(delegate {
            backBtn.interactable = true;
        });
        
        // Listeners are replaced on each open, so repeated opens do not stack handlers.
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(delegate {
            HapticManager.ButtonHaptic();
            // The panel cannot be closed during the put2 guide step.
            if (GuideManager.Instance.IsInGuide("put2")) {
                return;
            }
            packagePop.DOKill();
            packagePop.transform.localPosition = showPos;
            packagePop.DOLocalMove(hidePos, 0.5f).OnComplete(delegate {
                packagePop.gameObject.SetActive(false);
                MainManager.Instance.UpdateCameraTouch(-1);
            });
            ResetCameraPos();
            if (GuideManager.Instance.inPut4Guide) {
                GuideManager.Instance.EndPut4Guide();
                GuideManager.Instance.ShowBuyEndGuide();
            }
        });

    }
    private void UpdateCurPainting () {
        Transform curPainting = packagePop.Find("curPainting");
        Image target = curPainting.Find("target").GetComponent<Image>();
        Text title = curPainting.Find("name").GetComponent<Text>();
        Text rateText = curPainting.Find("rate").Find("text").GetComponent<Text>();
        Text rate = curPainting.Find("rate").GetComponent<Text>();
        Text reward = curPainting.Find("reward").Find("text").GetComponent<Text>();
        Button sale = curPainting.Find("saleBtn").GetComponent<Button>();
        Button cancelBtn = curPainting.Find("cancelBtn").GetComponent<Button>();
        Text price = sale.transform.Find("price").GetComponent<Text>();

        // frameState_ holds -2 for an unbought frame, -1 for a bought empty frame, and otherwise
        // the painting index.
        int curFramePaintingIndex = PlayerPrefs.GetInt("frameState_" + curFrameIndex, -2);  
        bool isFake = (PlayerPrefs.GetInt("frameIsFake_" + curFrameIndex, 0) == 1);         
        // For an unbought frame only curReward and topPackageIndex change, and the widgets keep
        // what they last showed.
        if (curFramePaintingIndex == -2) {       // 未购买国图
            curReward = 0f;
            topPackageIndex = -2;
        } else if (curFramePaintingIndex == -1) {    // 国图无画
            target.gameObject.SetActive(false);
            title.text = "???";
            Color c = PaintingManager.Instance.rateColor[0];
            rate.color = c;
            rateText.color = c;
            rateText.text = "???";
            reward.text = "???";
            
            sale.gameObject.SetActive(false);
            cancelBtn.gameObject.SetActive(false);

            curReward = 0f;
            topPackageIndex = -1;
        } else {
            sale.gameObject.SetActive(true);
            cancelBtn.gameObject.SetActive(true);
            target.gameObject.SetActive(true);
            // The display name is the part after the first underscore of the sprite name, so every
            // painting sprite name needs one or the index throws.
            title.text = PaintingManager.Instance.painting256[curFramePaintingIndex].name.Split('_')[1];
            
            Color color;
            int rateLevel = PaintingManager.Instance.GetPaintingRate(curFramePaintingIndex);
            string levelText;
            float _price;
            float _reward;
            // A fake uses tier 0's price, reward and colour whatever its real tier is.
            if (isFake) {
                target.sprite = PaintingManager.Instance.fake256[curFramePaintingIndex];
                levelText = "赝品";
                color = PaintingManager.Instance.rateColor[0];
                _price = paintingPrice[0];
                _reward = paintingReward[0];
            } else {
                target.sprite = PaintingManager.Instance.painting256[curFramePaintingIndex];
                levelText = paintingQuality[rateLevel];
                _price = paintingPrice[rateLevel];
                _reward = paintingReward[rateLevel];
                color = PaintingManager.Instance.rateColor[rateLevel];
            }

            // curReward is the baseline that OpenCellInfo subtracts to show what swapping in
            // another painting gains or loses.
            curReward = _reward;
            rate.color = color;
            rateText.color = color;
            rateText.text = levelText;
            price.text = Conversion.StringUnit(_price);
            reward.text = Conversion.StringUnit(_reward) + "/min";

            // This read has no default, so a missing key reads as 0. The index must have a cell in
            // packageIndexCellDic or the lookup throws.
            int packageIndex = PlayerPrefs.GetInt("framePackageIndex_" + curFrameIndex);
            topPackageIndex = packageIndex;
            Transform cell = packageIndexCellDic[packageIndex];
            sale.onClick.RemoveAllListeners();
            sale.onClick.AddListener(delegate {
                // Selling first runs the cancel handler to take the painting off the frame and
                // refresh the panel, then pays out, empties the slot and destroys its cell.
                cancelBtn.onClick.Invoke();
                MoneyManager.Instance.GetMoney(_price);
                MoneyManager.Instance.FlyAnima(_price);
                PlayerPrefs.SetInt("packageState_" + packageIndex, -1);
                Destroy(cell.gameObject);
                DoorManager.Instance.UpdateTip();
                TTADManager.Instance.SalePainting();
            });
            cancelBtn.onClick.RemoveAllListeners();
            cancelBtn.onClick.AddListener(delegate {
                HapticManager.ButtonHaptic();
                // Clears the link from both sides: the package's display flag and frame on one
                // side, the frame's package index on the other.
                cell.Find("displaying").gameObject.SetActive(false);
                PaintingManager.Instance.ClearFrame(curFrameIndex);
                PlayerPrefs.SetInt("packageDisplay_" + packageIndex, 0);
                PlayerPrefs.SetInt("framePackageIndex_" + curFrameIndex, -1);
                PlayerPrefs.SetInt("packageFrame_" + packageIndex, -1);
                PaintingManager.Instance.UpdateRewardRateText();

                UpdateCurPainting();
                DoorManager.Instance.UpdateTip();
            });
        }
        
    }
    /// <summary>
    /// Removes one package from its frame, using the frame index stored under packageFrame_ to
    /// clear the frame and its back-link.
    /// </summary>
    private void CancelDisplayPainting (int packageIndex) {
        packageIndexCellDic[packageIndex].Find("displaying").gameObject.SetActive(false);
        int frameIndex = PlayerPrefs.GetInt("packageFrame_" + packageIndex, -1); 
        PaintingManager.Instance.ClearFrame(frameIndex);        
        PlayerPrefs.SetInt("packageDisplay_" + packageIndex, 0);
        PlayerPrefs.SetInt("framePackageIndex_" + frameIndex, -1);
        PlayerPrefs.SetInt("packageFrame_" + packageIndex, -1);
        PaintingManager.Instance.UpdateRewardRateText();
    }
    /// <summary>
    /// Builds one cell for a slot and writes the slot's state and fake flag to PlayerPrefs, so the
    /// same call serves both restoring at Init and adding a new painting.
    /// </summary>
    public void AddPainting(int paintingIndex, bool isFake, int packageIndex) {
        Transform cellParent = packagePop.Find("Scroll").Find("Viewport").Find("Content");
        Transform cell = GameObject.Instantiate(packageCell, cellParent).transform;
        Image target = cell.Find("mask").Find("target").GetComponent<Image>();
        Text name = cell.Find("name").GetComponent<Text>();
        Button infoMask = cell.Find("infoMask").GetComponent<Button>();
        GameObject displaying = cell.Find("displaying").gameObject;
        packageIndexCellDic.Add(packageIndex ,cell);

        infoMask.onClick.RemoveAllListeners();
        // The handler captures this slot's values. During the put2 guide, opening a cell moves the
        // guide on to step 3.
        infoMask.onClick.AddListener(delegate {
            HapticManager.ButtonHaptic();
            OpenCellInfo(paintingIndex, isFake, packageIndex);
            if (GuideManager.Instance.IsInGuide("put2")) {
                GuideManager.Instance.ShowPutGuide(3);
            }
        });
        
        Transform star = cell.Find("star").Find("star");
        if (isFake) {
            target.sprite = PaintingManager.Instance.fake256[paintingIndex];
            // Fakes show no stars.
            foreach (Transform t in star) {
                t.gameObject.SetActive(false);
            }
        } else {
            target.sprite = PaintingManager.Instance.painting256[paintingIndex];
            int rateLevel = PaintingManager.Instance.GetPaintingRate(paintingIndex);
            // A real painting shows its first rateLevel stars and hides the rest: rateLevel 2 with
            // five stars lights children 0 and 1 and hides 2 to 4. rateLevel must not exceed the
            // star count, or GetChild throws.
            for (int i = 0; i < rateLevel; i++) {
                star.GetChild(i).gameObject.SetActive(true);
            }
            for (int i = rateLevel; i < star.childCount; i++) {
                star.GetChild(i).gameObject.SetActive(false);
            }
        }
        name.text = PaintingManager.Instance.painting256[paintingIndex].name.Split('_')[1];
        bool isDisplaying = (PlayerPrefs.GetInt("packageDisplay_" + packageIndex, 0) == 1);
        displaying.SetActive(isDisplaying);

        // Writing the slot here lets it survive a restart; the replay in InitPackage just rewrites
        // the same values.
        PlayerPrefs.SetInt("packageState_" + packageIndex, paintingIndex);
        if (isFake) {
            PlayerPrefs.SetInt("packageFake_" + packageIndex, 1);
        } else {
            PlayerPrefs.SetInt("packageFake_" + packageIndex, 0);
        }
    }
    private Transform cellPop;
    private float curReward;
    private int topPackageIndex;
    /// <summary>
    /// Shows one slot's details in cellPop and wires its two actions: cancelBtn places the painting
    /// into curFrameIndex, and saleBtn sells it.
    /// </summary>
    private void OpenCellInfo(int paintingIndex, bool isFake, int packageIndex) {
        cellPop.gameObject.SetActive(true);
        Transform content = cellPop.Find("content");
        // From() tweens the scale up from 0 to its current value, giving a pop-in.
        content.DOScale(0f, 0.5f).From().SetEase(Ease.OutBack);
        Button backBtn = content.Find("backBtn").GetComponent<Button>();
        backBtn.onClick.RemoveAllListeners();
        backBtn.onClick.AddListener(delegate {
            HapticManager.ButtonHaptic();
            // The popup cannot be closed during the put3 guide step.
            if (GuideManager.Instance.IsInGuide("put3")) {
                return;
            }
            cellPop.gameObject.SetActive(false);
        });
        Image target = content.Find("frame").Find("target").GetComponent<Image>();
        Text title = content.Find("name").GetComponent<Text>();
        Text rate = content.Find("rate").GetComponent<Text>();
        Text rateText = content.Find("rate").Find("text").GetComponent<Text>();
        Text rewardCur = content.Find("reward").Find("cur").GetComponent<Text>();
        Text rewardAdd = content.Find("reward").Find("add").GetComponent<Text>();
        Text rewardDown = content.Find("reward").Find("down").GetComponent<Text>();
        Button cancelBtn = content.Find("cancelBtn").GetComponent<Button>();
        Button sale = content.Find("saleBtn").GetComponent<Button>();
        Text price = sale.transform.Find("price").GetComponent<Text>();
        GameObject displaying = content.Find("displaying").gameObject;
        Transform cell = packageIndexCellDic[packageIndex];
        bool isDisplaying = (PlayerPrefs.GetInt("packageDisplay_" + packageIndex, 0) == 1);

        string levelText = "";
        float _price = 0;
        float _reward = 0;
        // The real tier is looked up even for fakes, and cancelBtn checks that tier against the
        // area limit.
        int rateLevel = PaintingManager.Instance.GetPaintingRate(paintingIndex);
        Color levelColor;
        if (isFake) {
            target.sprite = PaintingManager.Instance.fake256[paintingIndex];
            levelText = "赝品";
            _price = paintingPrice[0];
            _reward = paintingReward[0];
            levelColor = PaintingManager.Instance.rateColor[0];
        } else {
            target.sprite = PaintingManager.Instance.painting256[paintingIndex];
            levelText = paintingQuality[rateLevel];
            _price = paintingPrice[rateLevel];
            _reward = paintingReward[rateLevel];
            levelColor = PaintingManager.Instance.rateColor[rateLevel];
        }
        
        title.text = PaintingManager.Instance.painting256[paintingIndex].name.Split('_')[1];
        rateText.text = levelText;
        price.text = Conversion.StringUnit(_price);
        rewardCur.text = Conversion.StringUnit(_reward) + "/min";
        rate.color = levelColor;
        rateText.color = levelColor;
        displaying.SetActive(isDisplaying);
        // The comparison is with the painting in the current frame. With curReward 5, a reward of
        // 8 shows "+3/m", a reward of 2 gives -3 and shows "-3/m", and equal rewards show "+0/m".
        float rewardChange = _reward - curReward;
        if (rewardChange >= 0) {
            rewardAdd.gameObject.SetActive(true);
            rewardDown.gameObject.SetActive(false);
            rewardAdd.text = "+" + rewardChange + "/m";
        } else {
            rewardAdd.gameObject.SetActive(false);
            rewardDown.gameObject.SetActive(true);
            rewardDown.text = "-" + (-rewardChange) + "/m";
        }
        
        cancelBtn.onClick.RemoveAllListeners();
        cancelBtn.onClick.AddListener(delegate {

            HapticManager.ButtonHaptic();
            if (GuideManager.Instance.IsInGuide("put3")) {
                GuideManager.Instance.ShowPutGuide(4);
            }
            // The display flag is read again because it may have changed since the popup opened,
            // which leaves the captured isDisplaying out of date.
            isDisplaying = (PlayerPrefs.GetInt("packageDisplay_" + packageIndex, 0) == 1);
            if (isDisplaying) {
                // The painting comes off its current frame before the limit check, so a rejected
                // placement still leaves it off display.
                CancelDisplayPainting(packageIndex);
            }

            // The tier limit comes from the area that holds the current frame.
            int areaIndex = PaintingManager.Instance.GetAreaIndex(curFrameIndex);
            int rateLimit = DoorManager.Instance.GetRateLimit(areaIndex);
            if (rateLevel > rateLimit) {
                TipPop.GenerateTip("请放置" + paintingQuality[rateLimit] + "及以下品质的画作", 0.5f);
            } else {
                // If this painting was just taken off this same frame, the key now reads -1 and no
                // second cancel runs.
                int oldPackageIndex = PlayerPrefs.GetInt("framePackageIndex_" + curFrameIndex, -1);
                if (oldPackageIndex > -1) {
                    CancelDisplayPainting(oldPackageIndex);
                }
                // Links both ways so each side can find the other: the package records its frame,
                // and the frame records its package.
                PlayerPrefs.SetInt("packageDisplay_" + packageIndex, 1);
                PlayerPrefs.SetInt("packageFrame_" + packageIndex, curFrameIndex);
                PlayerPrefs.SetInt("framePackageIndex_" + curFrameIndex, packageIndex);
                packageIndexCellDic[packageIndex].Find("displaying").gameObject.SetActive(true);
                PaintingManager.Instance.DisplayFrame(curFrameIndex, paintingIndex, isFake);
                PaintingManager.Instance.UpdateRewardRateText();
                UpdateCurPainting();
                // Closes the popup through the back handler, which returns early while the put3
                // guide is active.
                backBtn.onClick.Invoke();
            }
            DoorManager.Instance.UpdateTip();
        });
        sale.onClick.RemoveAllListeners();
        sale.onClick.AddListener(delegate {
            HapticManager.ButtonHaptic();
            if (GuideManager.Instance.IsInGuide("put3")) {
                return;
            }
            // Read before CancelDisplayPainting, which resets packageFrame_ to -1.
            int frameIndex = PlayerPrefs.GetInt("packageFrame_" + packageIndex, -1); 
            isDisplaying = (PlayerPrefs.GetInt("packageDisplay_" + packageIndex, 0) == 1);
            if (isDisplaying) {
                CancelDisplayPainting(packageIndex);
            }
            MoneyManager.Instance.GetMoney(_price);
            MoneyManager.Instance.FlyAnima(_price);
            // Marks the slot empty so InitPackage skips it on the next load.
            PlayerPrefs.SetInt("packageState_" + packageIndex, -1);
            Destroy(cell.gameObject);
            PaintingManager.Instance.ClearFrame(frameIndex);
            PaintingManager.Instance.UpdateRewardRateText();
            UpdateCurPainting();
            backBtn.onClick.Invoke();
            DoorManager.Instance.UpdateTip();
            TTADManager.Instance.SalePainting();
        });
    }
    /// <summary>
    /// Stops any camera move in progress, then tweens position and orthographic size back to the
    /// stored cameraPos and cameraSize over 0.5 s.
    /// </summary>
    private void ResetCameraPos () {
        Transform mainTransform = Camera.main.transform;
        mainTransform.DOKill();
        mainTransform.DOMove(cameraPos, 0.5f);
        Camera.main.DOOrthoSize(cameraSize, 0.5f);
    }
    
}
