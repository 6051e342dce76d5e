/*
 * Lets a merged dot split into its four smaller dots when the brush touches it while the mouse or
 * touch is held. Init gives the dot a collider and a kinematic body. OnTriggerEnter2D reveals and
 * grows the children and locks child cells until their grow tween ends. It then shrinks and hides
 * the dot itself and reports progress and split counts.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PixelCell : MonoBehaviour
{
    [HideInInspector]
    public bool inScale;

    [HideInInspector]
    public List<GameObject> childList;

    /// <summary>
    /// Split weight per level: entry N-1 belongs to parent_N, doubling from 1 to 64 across levels 1
    /// to 7.
    /// </summary>
    private int[] countArr;
    public void Init()
    {
        inScale = false;
        childList = new List<GameObject>();
        gameObject.AddComponent<CircleCollider2D>();

        // A kinematic body gives the collider physics callbacks without gravity or forces moving
        // the dot.
        gameObject.AddComponent<Rigidbody2D>().isKinematic = true;
        gameObject.GetComponent<Rigidbody2D>().collisionDetectionMode = CollisionDetectionMode2D.Continuous;

        countArr = new int[] {1, 2, 4, 8, 16, 32, 64};
    }

    public void ScaleInit()
    {
        inScale = true;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!Input.GetMouseButton(0))
        {
            return;
        }

        if (inScale)
        {
            return;
        }

        // The level comes from the parent's name: "parent_3" gives 3, so countArr[2] = 4 is added.
        int layer = int.Parse(transform.parent.name.Split('_')[1]);
        //像素块切割音效
        if (Application.platform==RuntimePlatform.IPhonePlayer)
        {
            AudioManager.Instance.PlayAudio("slice");
        }

        // Replacing one dot with four adds three visible cells.
        ProgressManager.Instance.AddCurCellCount(3);
        BrushController.Instance.AddSplitCount(countArr[layer - 1]);

        inScale = true;
        //只有真机才有震动
        if (Application.platform==RuntimePlatform.IPhonePlayer)
        {
            HapticManager.PixelHaptic();
        }

        foreach (var item in childList)
        {
            //先激活像素块，再缩放动效
            PixelCell cell = item.GetComponent<PixelCell>();
            // Locking the child before it appears stops the same sweep from splitting it during
            // its 0.3 s grow; base dots have no PixelCell, so cell is null for them.
            if (cell!=null)
            {
                cell.ScaleInit();
            }
            item.SetActive(true);
            item.transform.DOScale(0, 0.3f).From().OnComplete(() =>
            {
                if (cell!=null)
                {
                    cell.inScale = false;
                }
            });
        }

        transform.DOScale(0, 0.3f).OnComplete(() =>
        {
            gameObject.SetActive(false);
        });
        ProgressManager.Instance.StartGame();
    }
}
