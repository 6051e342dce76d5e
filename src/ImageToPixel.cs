/*
 * Turns a painting sprite into a pyramid of coloured dot sprites that the player splits apart
 * level by level. GenerateTarget builds the full-resolution grid in Init. It then calls
 * TranslateToOne repeatedly: each pass merges every 2×2 block into one larger dot carrying a
 * PixelCell and hides the four smaller dots, until a single dot is left. Each level lives under
 * its own "parent_N" object, and PixelCell reads that number back. ResetPos, DownSideClick and the
 * show and clear methods later move, reveal or destroy these level containers.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ImageToPixel : MonoBehaviour
{
    public GameObject circle;

    /// <summary>
    /// Read pixel by pixel in Init; its width and height set the size of the base grid.
    /// </summary>
    private Texture2D texture;

    private int parentIndex;

    /// <summary>
    /// Dots of the most recently built level, indexed [column][row]; after the loop in
    /// GenerateTarget it holds one list with one dot.
    /// </summary>
    private List<List<GameObject>> curGoList;

    /// <summary>
    /// Scale and spacing of the current level: 0.1 at the base and doubled per merged level, so
    /// level 3 uses 0.4.
    /// </summary>
    private float baseScale;

    /// <summary>
    /// One container per level in creation order; index 0 is the full-resolution grid and the last
    /// is the single top dot.
    /// </summary>
    private List<GameObject> parentList;

    [HideInInspector]
    public int paintingIndex;

    [HideInInspector]
    public bool isFake;

    private Transform pixelFrame;

    private Transform downSide;

    [HideInInspector] public Vector3 downSideOffset;

    public void GenerateTarget(Vector3 downSideOffset,bool fake ,int shopIndex)
    {
        GetComponent<SpriteRenderer>().sprite = PaintingManager.Instance.painting64[paintingIndex];
        transform.Find("tempFake").GetComponent<SpriteRenderer>().sprite =
            PaintingManager.Instance.painting256[paintingIndex];
        // FakeGenerate runs before Init, which samples whatever sprite the SpriteRenderer holds at
        // that point.
        if (fake)
        {
            GetComponent<FakeGenerate>().SetFakeTexture(shopIndex);
        }

        isFake = fake;

        Init();
        // Each pass halves the grid, so a 64-wide texture needs six passes (32, 16, 8, 4, 2, 1),
        // giving parent_1 through parent_7.
        while (curGoList.Count > 1)
        {
            TranslateToOne();
        }

        // The offset is stored before the delayed ResetPos runs, because ResetPos reads it from
        // this field.
        this.downSideOffset = downSideOffset;
        Invoke("ResetPos",0.02f);
    }

    //重置图片位置
    private void ResetPos()
    {
        // Setting the world position to zero moves every dot by (-3.15, -3.15), so a 64-wide grid
        // spanning 0 to 6.3 ends up centred on the origin.
        for (int i = 0; i < parentList.Count; i++)
        {
            parentList[i].transform.position = Vector3.zero;
        }

        // The trigger starts from its own local position plus the layout offset chosen by
        // ImageToPixelManager.
        downSide.GetComponent<DownSideTrigger>().Init(downSide.localPosition + downSideOffset);
    }

    public void DownSideClick()
    {
        Invoke("DelayClick",0.05f);
    }

    private void DelayClick()
    {
        // Switching the brush to scan mode 2 matters because ProgressManager's CheckProgress only
        // finishes the level in that mode.
        downSide.GetComponent<DownSideTrigger>().Click();
        BrushController.Instance.ChangeScan(2);
    }

    //完成时弹动第一层父物体并显示其所有格子
    public void ScaleAllParent()
    {
        for (int i = 0; i < parentList.Count; i++)
        {
            // Index 0 is the full-resolution grid: it gets a punch and all its dots are shown,
            // while every merged level is hidden, so the finished picture appears at full detail.
            if (i==0)
            {
                parentList[i].transform.DOPunchScale(Vector3.one * 0.4f, 0.5f,6,0.4f);
                for (int j = 0; j < parentList[i].transform.childCount; j++)
                {
                    parentList[i].transform.GetChild(j).gameObject.SetActive(true);
                }
            }
            else
            {
                parentList[i].SetActive(false);
            }
        }
    }
    //开始时清除所有格子
    public void ClearTarget()
    {
        // parentList stays null until the first GenerateTarget, so clearing before any generation
        // does nothing.
        if (parentList!=null)
        {
            for (int i = 0; i < parentList.Count; i++)
            {
                Destroy(parentList[i]);
            }   
        }
    }

    public void ShowAllCell()
    {
        for (int i = 0; i < parentList.Count; i++)
        {
            if (i==0)
            {
                for (int j = 0,childCount = parentList[i].transform.childCount; j < childCount; j++)
                {
                    Transform child = parentList[i].transform.GetChild(j);
                    // Only dots that are still hidden pop in. DOKill stops any running tween
                    // first, so the new tween really starts from zero and grows to the base scale
                    // factor of 0.1.
                    if (!child.gameObject.activeSelf)
                    {
                        child.gameObject.SetActive(true);
                        child.DOKill();
                        child.localScale = Vector3.zero;
                        child.DOScale(0.1f, 0.5f).SetEase(Ease.OutBack);   
                    }
                    
                }
            }
            else
            {
                parentList[i].gameObject.SetActive(false);
            }
        }
    }

    void Init()
    {
        // Numbering starts at 1 so the first container is parent_1, matching countArr[0] in
        // PixelCell.
        parentIndex = 1;
        baseScale = 0.1f;
        parentList = new List<GameObject>();
        pixelFrame = transform.Find("FrameMask").Find("down").Find("PhotoFrame").Find("frame");
        downSide = transform.Find("FrameMask").Find("down");
        Transform parent = new GameObject("parent_" + parentIndex).transform;
        parent.SetParent(pixelFrame);
        parent.position = new Vector3(3.15f, 3.15f, 0);
        parentList.Add(parent.gameObject);
        // The sprite's own texture is read, so it must be readable for GetPixel.
        texture = GetComponent<SpriteRenderer>().sprite.texture;
        texture.Apply();
        curGoList = new List<List<GameObject>>();
        // Texel (i, j) becomes one dot at (i, j) × 0.1, so texel (5, 2) lands at (0.5, 0.2). Base
        // dots get no PixelCell, so the brush never splits them.
        for (int i = 0; i < texture.width; i++)
        {
            List<GameObject> list = new List<GameObject>();
            for (int j = 0; j < texture.height; j++)
            {
                Color col = texture.GetPixel(i, j);
                Transform tempCircle = Instantiate(circle, parent).transform;
                tempCircle.GetComponent<SpriteRenderer>().color = col;
                tempCircle.GetComponent<SpriteRenderer>().sortingOrder = -1;
                tempCircle.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                tempCircle.localScale *= baseScale;
                tempCircle.position = new Vector3(i * baseScale, j * baseScale, 0);
                list.Add(tempCircle.gameObject);
            }
            curGoList.Add(list);
        }
        // Width squared counts every base dot when the texture is square: 64 gives 4096.
        ProgressManager.Instance.SetTotalCellCount(curGoList.Count*curGoList.Count);
    }

    void TranslateToOne()
    {
        parentIndex++;

        Transform parent = new GameObject("parent_" + parentIndex).transform;

        parent.SetParent(pixelFrame);
        parent.position = new Vector3(3.15f, 3.15f, 0);
        parentList.Add(parent.gameObject);
        //*2
        baseScale *= 2f;
        List<List<GameObject>> newGoList = new List<List<GameObject>>();
        // Both loops step by 2 and read i+1 and j+1, so each level's side must be even; a 4-wide
        // level yields a 2×2 level.
        for (int i = 0; i < curGoList.Count; i += 2)
        {
            List<GameObject> tempGoList = curGoList[i];
            List<GameObject> insertGoList = new List<GameObject>();
            for (int j = 0; j < tempGoList.Count; j += 2)
            {
                Transform tempCircle = Instantiate(circle, parent).transform;
                // The merged dot takes the colour of only the lower-left dot of its 2×2 block.
                tempCircle.GetComponent<SpriteRenderer>().color = tempGoList[j].GetComponent<SpriteRenderer>().color;
                tempCircle.GetComponent<SpriteRenderer>().sortingOrder = -1;
                tempCircle.GetComponent<SpriteRenderer>().maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
                tempCircle.localScale *= baseScale;
                // After doubling, baseScale/4 is half the old spacing, which puts the new dot at
                // the centre of its four children. At level 2, children sit at 0 and 0.1, and 0 +
                // 0.2/4 gives the centre 0.05.
                tempCircle.position = tempGoList[j].transform.position + new Vector3(baseScale / 4, baseScale / 4, 0);

                PixelCell cell = tempCircle.gameObject.AddComponent<PixelCell>();
                cell.Init();
                cell.childList.Add(curGoList[i][j]);
                cell.childList.Add(curGoList[i][j + 1]);
                cell.childList.Add(curGoList[i + 1][j]);
                cell.childList.Add(curGoList[i + 1][j + 1]);
                foreach (GameObject item in cell.childList)
                {
                    // The children stay hidden until PixelCell reactivates them when this merged
                    // dot is split.
                    item.SetActive(false);
                }
                insertGoList.Add(tempCircle.gameObject);
            }
            newGoList.Add(insertGoList);
        }
        curGoList = newGoList;
    }
}
