/*
 * Owns the gallery's frames: at start it sets up every PaintingCell, picks the texture and star
 * badge each one shows from saved state, and unlocks the first area. Frames are grouped into areas
 * laid out one after another in frameTrans, sized by areaFrameCount, and paintings into 1-based
 * rate levels sized by rateCount, so most lookups walk a running total. DisplayFrame, ClearFrame
 * and UnlockAreaFrame update both the PlayerPrefs state that PaintingCell reads and the visuals,
 * and they depend on starList, which InitFrame fills in frame order.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PaintingManager : MonoBehaviour
{
    static PaintingManager instance;
    /// <summary>
    /// Set in Awake, so it is null until this component has woken.
    /// </summary>
    public static PaintingManager Instance { get { return instance; } }

    public Texture2D emptyTexture;
    public Texture2D lockTexture;
    public Sprite[] painting64, painting256;
    public Sprite[] fake64, fake256;
    public Transform[] frameTrans;

    [HideInInspector]
    public int[] rateCount;
    [HideInInspector]
    public int[] areaFrameCount;

    public GameObject gold;
    public GameObject goldTip;
    public Transform claimCube;

    Text rewardRateText;
    Text starText;
    [HideInInspector]
    public Color[] rateColor;

    public Transform starParent;
    float[] areaFrameStarCount;
    List<Transform> starList;

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Needs MainManager's idle scene with its Canvas/Top reward and star labels.
    /// UnlockAreaFrame(0) comes after InitFrame, so on a first run area 0's frames are set up as
    /// locked and then switched to empty.
    /// </summary>
    public void Init()
    {
        rewardRateText = MainManager.Instance.idleScene.transform.Find("Canvas").Find("Top").Find("reward").Find("Text").GetComponent<Text>();
        starText = MainManager.Instance.idleScene.transform.Find("Canvas").Find("Top").Find("star").Find("Text").GetComponent<Text>();

        // Painting indices 0-14 are level 1 and 15-29 level 2, then blocks of 10 run up to level
        // 8, 90 indices in all.
        rateCount = new int[] { 15, 15, 10, 10, 10, 10, 10, 10 };
        // Thirteen areas: area 0 holds frames 0-2, area 1 holds frames 3-6, and so on.
        areaFrameCount = new int[] { 3, 4, 4, 6, 6, 4, 5, 5, 3, 5, 5, 4, 4 };

        rateColor = new Color[] {
            new Color(0.3137255f,0.3529412f,0.4392157f,1),
            new Color(0.53333336f,0.7647059f,0.35686275f,1),
            new Color(0.29411766f,0.7176471f,0.69803923f,1),
            new Color(0.21960784f,0.45882353f,0.94509804f,1),
            new Color(0.3529412f,0.27450982f,0.9254902f,1),
            new Color(0.78431374f,0.5529412f,1,1),
            new Color(0.92941177f,0.13725491f,1,1),
            new Color(1,0.13725491f,0.20784314f,1),
            new Color(1,0.34901962f,0.13725491f,1)
        };

        areaFrameStarCount = GameData.Instance.areaFrameStarCount;
        starList = new List<Transform>();

        InitFrame();

        UnlockAreaFrame(0);
    }

    void InitFrame()
    {
        for (int i = 0; i < frameTrans.Length; i++)
        {
            PaintingCell cell = frameTrans[i].GetComponent<PaintingCell>();
            cell.InitCell(i);

            int state = PlayerPrefs.GetInt("frameState_" + i, -2);
            MeshRenderer mesh = frameTrans[i].Find("painting").GetComponent<MeshRenderer>();
            int areaIndex = GetAreaIndexFromFrameIndex(i);

            // Each frame gets its own star badge, where the variant shown is child rate*2-1 for
            // the area's star count, so 2.5 picks child 4; all its stars start hidden.
            Transform bound = Instantiate(starParent, cell.transform.Find("bound")).transform;
            float rate = areaFrameStarCount[areaIndex];
            Transform tempStarBg = bound.GetChild((int)(rate * 2) - 1);
            tempStarBg.gameObject.SetActive(true);
            starList.Add(tempStarBg.Find("star"));
            foreach (Transform star in tempStarBg.Find("star"))
            {
                star.gameObject.SetActive(false);
            }

            // Locked frames hide the badge, and filled frames light one star per rate level unless
            // the painting is marked fake.
            if (state == -2)
            {
                mesh.material.mainTexture = lockTexture;
                bound.gameObject.SetActive(false);
            }
            else if (state == -1)
            {
                mesh.material.mainTexture = emptyTexture;
            }
            else
            {
                if (PlayerPrefs.GetInt("frameIsFake_" + i, 0) == 1)
                {
                    mesh.material.mainTexture = fake256[state].texture;
                }
                else
                {
                    mesh.material.mainTexture = painting256[state].texture;

                    // GetCurFrameStar gives half a star per level, so dividing by 0.5 recovers the
                    // level: index 20 gives 2 lit stars.
                    int amount = (int)(cell.GetCurFrameStar() / 0.5f);
                    for (int j = 0; j < amount; j++)
                    {
                        tempStarBg.Find("star").GetChild(j).gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    public void UpdateRewardRateText()
    {
        float amount = GetTotalFrameReward();
        // Shown as per-minute income, the same unit PaintingCell accrues in.
        rewardRateText.text = Conversion.StringUnit(amount) + "/m";

        float star = GetTotalFrameStar();
        starText.text = star.ToString();
    }

    /// <summary>
    /// Locked and empty frames contribute 0.
    /// </summary>
    public float GetTotalFrameReward()
    {
        float rewardRate = 0;
        for (int i = 0; i < frameTrans.Length; i++)
        {
            float amount = frameTrans[i].GetComponent<PaintingCell>().GetCurFrameReward();
            rewardRate += amount;
        }

        return rewardRate;
    }

    public float GetTotalFrameStar()
    {
        float rewardStar = 0;
        for (int i = 0; i < frameTrans.Length; i++)
        {
            float amount = frameTrans[i].GetComponent<PaintingCell>().GetCurFrameStar();
            rewardStar += amount;
        }
        return rewardStar;
    }

    /// <summary>
    /// Saves paintingIndex as the frame's state along with the fake flag, swaps the texture and
    /// resets the badge: fakes light no stars, and real paintings light the first stars up to their
    /// rate level and hide the rest.
    /// </summary>
    public void DisplayFrame(int frameIndex, int paintingIndex, bool isFake)
    {
        MeshRenderer mesh = frameTrans[frameIndex].Find("painting").GetComponent<MeshRenderer>();
        PlayerPrefs.SetInt("frameState_" + frameIndex, paintingIndex);
        Transform tempStarBg = starList[frameIndex];

        int fake = 0;
        if (isFake)
        {
            fake = 1;
            mesh.material.mainTexture = fake256[paintingIndex].texture;
            for (int i = 0; i < tempStarBg.childCount; i++)
            {
                tempStarBg.GetChild(i).gameObject.SetActive(false);
            }
        }
        else
        {
            mesh.material.mainTexture = painting256[paintingIndex].texture;
            int amount = GetPaintingRate(paintingIndex);
            for (int i = 0; i < amount; i++)
            {
                tempStarBg.GetChild(i).gameObject.SetActive(true);
            }
            // Taking the max with 0 keeps this loop from starting below index 0 when the rate is
            // -1.
            for (int i = Mathf.Max(amount, 0); i < tempStarBg.childCount; i++)
            {
                tempStarBg.GetChild(i).gameObject.SetActive(false);
            }
        }
        PlayerPrefs.SetInt("frameIsFake_" + frameIndex, fake);
    }

    /// <summary>
    /// Negative indices are ignored; otherwise the frame becomes empty (-1) with no stars, and its
    /// fake flag is left as it is.
    /// </summary>
    public void ClearFrame(int frameIndex)
    {
        if (frameIndex <= -1)
        {
            return;
        }

        MeshRenderer mesh = frameTrans[frameIndex].Find("painting").GetComponent<MeshRenderer>();
        PlayerPrefs.SetInt("frameState_" + frameIndex, -1);
        mesh.material.mainTexture = emptyTexture;

        Transform tempStarBg = starList[frameIndex];
        for (int i = 0; i < tempStarBg.childCount; i++)
        {
            tempStarBg.GetChild(i).gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs once per area, guarded by areaUnlock_, and overwrites maxAreaIndex with this area. The
    /// area's frames start after the sum of the earlier areas, so area 2 covers frames 7-10; each
    /// is emptied, gets its badge shown with stars off, and scales in from 0 after 0.5 seconds.
    /// </summary>
    public void UnlockAreaFrame(int areaIndex)
    {
        if (PlayerPrefs.GetInt("areaUnlock_" + areaIndex, 0) == 1)
        {
            return;
        }
        PlayerPrefs.SetInt("areaUnlock_" + areaIndex, 1);
        PlayerPrefs.SetInt("maxAreaIndex", areaIndex);

        int count = 0;
        for (int i = 0; i < areaIndex; i++)
        {
            count += areaFrameCount[i];
        }
        int length = count + areaFrameCount[areaIndex];
        for (int i = count; i < length; i++)
        {
            PlayerPrefs.SetInt("frameState_" + i, -1);
            frameTrans[i].Find("painting").GetComponent<MeshRenderer>().material.mainTexture = emptyTexture;
            // Found by the name Instantiate gave the badge in InitFrame, so InitFrame must have
            // run first.
            var tempBound = frameTrans[i].Find("bound").Find("paintingStar(Clone)");
            tempBound.gameObject.SetActive(true);
            foreach (Transform starBg in tempBound)
            {
                if (starBg.gameObject.activeSelf)
                {
                    foreach (Transform star in starBg.Find("star"))
                    {
                        star.gameObject.SetActive(false);
                    }
                }
            }

            frameTrans[i].DOScale(0, 0.5f).From().SetEase(Ease.OutCirc).SetDelay(0.5f);
        }
    }

    /// <summary>
    /// Walks a running total of frame counts: frame 3 passes 3 and falls under 7, giving area 1.
    /// Past the last area it returns -1, where GetAreaIndex returns 0.
    /// </summary>
    int GetAreaIndexFromFrameIndex(int frameIndex)
    {
        int count = 0;
        for (int i = 0; i < areaFrameCount.Length; i++)
        {
            count = count + areaFrameCount[i];
            if (frameIndex < count)
            {
                return i;
            }
        }
        return -1;
    }

    public List<Transform> GetAreaFrame(int areaIndex)
    {
        List<Transform> result = new List<Transform>();
        int count = 0;
        for (int i = 0; i < areaIndex; i++)
        {
            count += areaFrameCount[i];
        }
        int length = count + areaFrameCount[areaIndex];
        for (int i = count; i < length; i++)
        {
            result.Add(frameTrans[i]);
        }
        return result;
    }

    public int GetAreaIndex(int frameIndex)
    {
        int count = 0;
        for (int i = 0; i < areaFrameCount.Length; i++)
        {
            count = count + areaFrameCount[i];
            if (frameIndex < count)
            {
                return i;
            }
        }
        return 0;
    }

    /// <summary>
    /// Picks a random painting index within a 1-based level: level 3 starts after 15+15 and spans
    /// 10, giving 30-39. rateLevel must be at least 1.
    /// </summary>
    public int GetPaintingIndex(int rateLevel)
    {
        int lowerLimit = 0;
        for (int i = 1; i < rateLevel; i++)
        {
            lowerLimit += rateCount[i - 1];
        }
        int upperLimit = lowerLimit + rateCount[rateLevel - 1];
        return UnityEngine.Random.Range(lowerLimit, upperLimit);
    }

    /// <summary>
    /// Inverse of GetPaintingIndex: index 35 passes the totals 15 and 30 and falls under 40,
    /// returning level 3.
    /// </summary>
    public int GetPaintingRate(int index)
    {
        int level;
        int count = 0;
        for (level = 0; level <= rateCount.Length; level++)
        {
            count += rateCount[level];
            if (index < count)
            {
                return level + 1;
            }
        }

        return -1;
    }
}
