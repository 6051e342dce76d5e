/*
 * Collects the image targets under "imageParent" and sets them up for a round. GenerateAllTarget
 * reads from GameData how many targets the shop shows and picks which one is real. It passes each
 * target its layout offset and fake flag, and hides the targets that are not used. ClearAllTarget
 * and ResetAllFrame forward to every target when a round ends.
 */
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

public class ImageToPixelManager : MonoBehaviour
{
    private static ImageToPixelManager instance;

    public static ImageToPixelManager Instance
    {
        get { return instance; }
    }

    private Transform imageParent;

    [HideInInspector] public List<ImageToPixel> toPixelList;

    /// <summary>
    /// Number of targets per shop, indexed by shop index and taken from GameData.
    /// </summary>
    private int[] selectCount;

    /// <summary>
    /// Trigger offsets per layout, indexed by shop index; each array holds one offset per target
    /// for that shop.
    /// </summary>
    private List<Vector3[]> downSideOffset;

    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        imageParent = MainManager.Instance.playScene.transform.Find("imageParent");
        for (int i = 0; i < imageParent.childCount; i++)
        {
            // The list follows child order, so toPixelList[i] is the object that receives offset
            // i.
            toPixelList.Add(imageParent.GetChild(i).GetComponent<ImageToPixel>());
        }

        selectCount = GameData.Instance.shopSelectCount;

        InitDownOffset();
    }

    void InitDownOffset()
    {
        downSideOffset = new List<Vector3[]>();
        //一个
        Vector3[] singleV3 = new[]
        {
            new Vector3(0,0.5f,0)
        };
        //两个
        Vector3[] doubleV3 = new[]
        {
            new Vector3(0.25f,0.5f,0),
            new Vector3(-0.25f,0.5f,0)
        };
        //三个
        Vector3[] threeV3 = new[]
        {
            new Vector3(0.25f,0.2f,0),
            new Vector3(-0.25f,0.2f,0),
            new Vector3(0,0.8f,0)
        };
        //四个
        Vector3[] fourV3 = new[]
        {
            new Vector3(0.25f,0.2f,0),
            new Vector3(-0.25f,0.2f,0),
            new Vector3(0.25f,0.8f,0),
            new Vector3(-0.25f,0.8f,0)
        };
        //五个
        Vector3[] fiveV3 = new[]
        {
            new Vector3(0.35f,0,0),
            new Vector3(-0.35f,0,0),
            new Vector3(0.35f,1f,0),
            new Vector3(-0.35f,1f,0),
            new Vector3(0,0.5f,0)
        };
        downSideOffset.Add(singleV3);
        downSideOffset.Add(doubleV3);
        downSideOffset.Add(threeV3);
        downSideOffset.Add(fourV3);
        downSideOffset.Add(fiveV3);
        // Shop indices 4 to 6 reuse the five-position layout.
        downSideOffset.Add(fiveV3);
        downSideOffset.Add(fiveV3);
    }

    public void GenerateAllTarget(int paintingIndex,int shopIndex)
    {
        int count = selectCount[shopIndex];
        bool[] fakeArr = new bool[count];
        int rf = Random.Range(0, count);
        if (count==1)
        {
            fakeArr[0] = false;
        }
        else
        {
            // Exactly one target, at the random index rf, is real and every other is fake; with
            // count 3 and rf 1 the flags are {true, false, true}.
            for (int i = 0; i < fakeArr.Length; i++)
            {
                fakeArr[i] = i != rf;
            }
        }

        for (int i = 0; i < count; i++)
        {
            toPixelList[i].paintingIndex = paintingIndex;
            // Offsets are looked up by shopIndex, not by count, so selectCount[shopIndex] must not
            // exceed the length of that layout or of toPixelList.
            toPixelList[i].GenerateTarget(downSideOffset[shopIndex][i],fakeArr[i],shopIndex);
            toPixelList[i].gameObject.SetActive(true);
           
        }

        for (int i = count; i < toPixelList.Count; i++)
        {
            toPixelList[i].gameObject.SetActive(false);
        }
        //如果只有1个，则勾选draw自动绘制
        if (count==1)
        {
            toPixelList[0].DownSideClick();
        }
    }

    public void ClearAllTarget()
    {
        for (int i = 0; i < toPixelList.Count; i++)
        {
            toPixelList[i].ClearTarget();
        }
    }

    public void ResetAllFrame()
    {
        foreach (var toPixel in toPixelList)
        {
            toPixel.GetComponentInChildren<DownSideTrigger>(true).ResetFrame();
        }
    }
    
}
