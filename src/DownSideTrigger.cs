/*
 * Turns a small tilted thumbnail into a full framed view when it is tapped, and back again. Init
 * records the laid-out transform as the open state, then shrinks, tilts and parks the object at
 * generatePos. It also shifts the frame and up children by posOffset and hides them. ShowFrame
 * grows the object back, slides the children in, and then starts ProgressManager and the brush. It
 * also rewires the shared Reselect and Locking buttons to this piece. HideFrame reverses those
 * steps and re-enables the collider so the thumbnail can be tapped again.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class DownSideTrigger : MonoBehaviour
{
    private Vector3 mousePos;
    private bool isDown;

    private Vector3 initScale;
    private Vector3 initPos;
    private Vector3 initAngle;
    private Transform frame;
    private Transform up;

    private Vector3 generatePos;
    private Vector3 posOffset;
    private Vector3 angleOffset;
    private Vector3 scaleOffset;
    SpriteMask mask;
    Button reselectBtn;
    Button lockingBtn;

    SpriteRenderer downSprite;
    SpriteRenderer upSprite;

    private bool hasInit = false;
    /// <summary>
    /// Must run before the other methods, because they use the fields it fills; the current local
    /// transform becomes the open pose.
    /// </summary>
    public void Init(Vector3 generatePos)
    {
        hasInit = true;
        initScale = transform.localScale;
        initPos = transform.localPosition;
        initAngle = transform.localEulerAngles;
        frame = transform.Find("PhotoFrame");
        up = transform.Find("up");
        downSprite = GetComponent<SpriteRenderer>();
        upSprite = up.GetComponent<SpriteRenderer>();

        reselectBtn = MainManager.Instance.playScene.transform.Find("BrushCanvas").Find("ReSelect").GetComponent<Button>();
        lockingBtn = MainManager.Instance.playScene.transform.Find("BrushCanvas").Find("Locking").GetComponent<Button>();

        mask = transform.parent.GetComponent<SpriteMask>();
        posOffset = new Vector3(-7.2f, 0, 0);
        angleOffset = new Vector3(0, 0, 45f);
        // The parked thumbnail is one third of the open size and rotated 45 degrees.
        scaleOffset = initScale / 3f;

        // The children start 7.2 units left; sliding in subtracts posOffset and sliding out adds
        // it back.
        frame.localPosition += posOffset;
        up.localPosition += posOffset;
        transform.localScale = scaleOffset;
        transform.localEulerAngles = angleOffset;
        transform.localPosition = generatePos;
        this.generatePos = generatePos;
        mask.enabled = false;

        frame.gameObject.SetActive(false);

        SetSortToLow();
    }

    /// <summary>
    /// The parked piece draws at sorting order -3, behind the open piece at -1.
    /// </summary>
    private void SetSortToLow()
    {
        downSprite.sortingOrder = -3;
        upSprite.sortingOrder = -3;
    }

    private void SetSortToHigh()
    {
        downSprite.sortingOrder = -1;
        upSprite.sortingOrder = -1;
    }

    public void ShowFrame()
    {
        // The parent's parent holds the ImageToPixel that ProgressManager works on.
        ProgressManager.Instance.curImageToPixel = transform.parent.parent.GetComponent<ImageToPixel>();
        transform.DOLocalMove(initPos, 0.5f);
        transform.DOLocalRotate(initAngle, 0.5f);
        // The children slide in only after the 0.5 s grow. The brush session starts only after the
        // further 1 s slide.
        transform.DOScale(initScale, 0.5f).OnComplete(() =>
        {
            mask.enabled = true;
            frame.gameObject.SetActive(true);
            SetSortToHigh();
            up.DOLocalMove(up.localPosition - posOffset, 1f);
            frame.DOLocalMove(frame.localPosition - posOffset, 1f).OnComplete(() =>
            {
                ProgressManager.Instance.Init();
                BrushController.Instance.StartMove();
            });

            ShowBtn();
            
        });

        // The buttons are shared scene objects, so old listeners are removed and only this piece's
        // handlers remain.
        reselectBtn.onClick.RemoveAllListeners();
        lockingBtn.onClick.RemoveAllListeners();
        reselectBtn.onClick.AddListener(
            delegate
            {
                HapticManager.ButtonHaptic();
                HideFrame();
            });

        lockingBtn.onClick.AddListener(
            delegate
            {
                HapticManager.ButtonHaptic();
                BrushController.Instance.ChangeScanWithAnima();
                // Locking switches the brush to scan 2 with its animation and stops the charge
                // check, which also hides the meter.
                BrushController.Instance.StopCheckDianliang();
                HideBtn();
            });

        ImageToPixel itp = transform.parent.parent.GetComponent<ImageToPixel>();
        // A fake piece shows its tempFake child's sprite; any other piece shows
        // painting256[paintingIndex]. The flag tells ProgressManager which case applies.
        if (itp.isFake)
        {
            Sprite tempFakeSprite = transform.parent.parent.Find("tempFake").GetComponent<SpriteRenderer>().sprite;
            ProgressManager.Instance.SetFadeSprite(tempFakeSprite, true);
        }
        else
        {
            ProgressManager.Instance.SetFadeSprite(PaintingManager.Instance.painting256[itp.paintingIndex], false);
        }
    }

    /// <summary>
    /// Opens the view without starting a session or buttons. Clearing hasInit makes later calls
    /// return at once until Init runs again.
    /// </summary>
    public void ResetFrame()
    {
        if (!hasInit)
        {
            return;
        }

        hasInit = false;
        transform.DOLocalMove(initPos, 0.5f);
        transform.DOLocalRotate(initAngle, 0.5f);
        transform.DOScale(initScale, 0.5f).OnComplete(() =>
        {
            mask.enabled = true;
            frame.gameObject.SetActive(true);
            SetSortToHigh();
            up.DOLocalMove(up.localPosition - posOffset, 1f);
            frame.DOLocalMove(frame.localPosition - posOffset, 1f);
        });
    }

    public void HideFrame()
    {
        // A slide-in still under way ends first, so the slide-out starts from the shown place and
        // the steps that the slide-in starts are stopped below.
        up.DOKill(true);
        frame.DOKill(true);
        // Ending any slide first means adding posOffset restores exactly the offset Init applied.
        up.DOLocalMove(up.localPosition + posOffset, 1f);
        frame.DOLocalMove(frame.localPosition + posOffset, 1f).OnComplete(() =>
        {
            mask.enabled = false;
            frame.gameObject.SetActive(false);
            SetSortToLow();
            transform.DOLocalMove(generatePos, 0.5f);
            transform.DOLocalRotate(angleOffset, 0.5f);
            transform.DOScale(scaleOffset, 0.5f).OnComplete(() =>
            {
                GetComponent<Collider>().enabled = true;
            });
        });
        // The buttons, brush and guide stop at once, not after the tweens.
        HideBtn();
        BrushController.Instance.StopMove();
        ProgressManager.Instance.StopGuide();
    }

    private void ShowBtn()
    {
        var reselectImg = reselectBtn.image;
        var lockingImg = lockingBtn.image;
        var reselectText = reselectBtn.GetComponentInChildren<Text>();
        var lockingText = lockingBtn.GetComponentInChildren<Text>();

        reselectBtn.gameObject.SetActive(true);
        lockingBtn.gameObject.SetActive(true);
        BrushController.Instance.ShowDianliang(true);

        // The buttons start fully transparent and fade in over 0.5 s.
        Color fadeColor = new Color(1, 1, 1, 0);
        reselectImg.color = fadeColor;
        lockingImg.color = fadeColor;
        reselectText.color = fadeColor;
        lockingText.color = fadeColor;
        reselectImg.DOFade(1, 0.5f);
        lockingImg.DOFade(1, 0.5f);
        reselectText.DOFade(1, 0.5f);
        lockingText.DOFade(1, 0.5f);
    }

    private void HideBtn()
    {
        var reselectImg = reselectBtn.image;
        var lockingImg = lockingBtn.image;
        var reselectText = reselectBtn.GetComponentInChildren<Text>();
        var lockingText = lockingBtn.GetComponentInChildren<Text>();

        // The buttons start opaque. They and the meter are switched off only when the last fade
        // completes.
        Color fadeColor = new Color(1, 1, 1, 1);
        reselectImg.color = fadeColor;
        lockingImg.color = fadeColor;
        reselectText.color = fadeColor;
        lockingText.color = fadeColor;
        reselectImg.DOFade(0, 0.5f);
        lockingImg.DOFade(0, 0.5f);
        reselectText.DOFade(0, 0.5f);
        lockingText.DOFade(0, 0.5f).OnComplete(() => {
            reselectBtn.gameObject.SetActive(false);
            lockingBtn.gameObject.SetActive(false);
            BrushController.Instance.ShowDianliang(false);
        });
    }

    private void OnMouseDown()
    {
        isDown = true;
        mousePos = Input.mousePosition;
    }

    private void OnMouseUp()
    {
        if(isDown)
        {
            // A release within 2 pixels of the press counts as a tap; larger movement is treated
            // as a drag and ignored.
            if(Vector3.Distance(mousePos, Input.mousePosition) <= 2)
            {
                isDown = false;
                HapticManager.ButtonHaptic();
                ShowFrame();
                // The collider stays off while the view is open; HideFrame's final tween turns it
                // back on.
                GetComponent<Collider>().enabled = false;
                GuideManager.Instance.HideBofuGuide2Tip();
            }
        }
    }

    /// <summary>
    /// Opens the view from code. HideBtn starts now, before the grow tween's completion calls
    /// ShowBtn.
    /// </summary>
    public void Click()
    {
        ShowFrame();
        GetComponent<Collider>().enabled = false;
        HideBtn();
    }
}
