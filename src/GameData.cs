/*
 * Loads game tables from the workbook bytes in the Config asset into arrays that other code reads
 * through the static Instance. Awake sets the instance, and Init then parses the Painting, Shop
 * and Area sheets in that order. The order matters because shop prices are computed from painting
 * prices. In each sheet a row holds one field, column 0 is skipped and each later column is one
 * entry, so index i of every array from one sheet describes the same item. The arrays are null
 * until Init runs.
 */
using FlexFramework.Excel;
using UnityEngine;
public class GameData : MonoBehaviour {
    /// <summary>
    /// Only the last GameData to run Awake is kept.
    /// </summary>
    private static GameData instance;
    public static GameData Instance {
        get {
            return instance;
        }
    }

    public Config Config;

    [HideInInspector]
    public string[] paintingQuality; //读取每个画框的品质
    [HideInInspector]
    public float[] paintingPrice; //读取每个画框的价格
    [HideInInspector]
    public float[] paintingReward; //读取每个画框的铜板收益

    [HideInInspector]
    public string[] shopName; //道具类型配置
    [HideInInspector]
    public float[] shopPrice; //价格配置
    [HideInInspector]
    public int[] rateLevel; //数组中大于等于浮动数量的数量
    [HideInInspector]
    public float[] fakeRate; //浮动x
    [HideInInspector]
    public float[] n1rate; //等级一的概率
    [HideInInspector]
    public float[] n2rate; //等级二的概率
    [HideInInspector]
    public float[] n3rate; //等级三的概率
    [HideInInspector]
    public int[] unlockRequire; //解锁道具的需要数量 默认4个
    [HideInInspector]
    public string[] shopContent; //道具描述

    [HideInInspector]
    public string[] shopCellContent; //道具内容
    [HideInInspector]
    public int[] shopSelectCount; //道具选择数量

    [HideInInspector]
    public string[] areaName; //区域名字
    [HideInInspector]
    public int[] areaRateRequire; //区域需要的画框品质
    [HideInInspector]
    public float[] areaUnlockPrice; //解锁区域的价格
    [HideInInspector]
    public float[] areaUnlockStar; //解锁区域的星星
    [HideInInspector]
    public float[] areaFrameStarCount; //每个区域能放的星星个数

    /// <summary>
    /// Holds the parsed workbook; it is set only by Init.
    /// </summary>
    private WorkBook ShopBook;

    private void Awake () {
        instance = this;
    }

    public void Init () {
        // The sheets are looked up by name below, so the workbook must contain sheets named
        // Painting, Shop and Area.
        ShopBook = new WorkBook (Config.ShopData);
        InitPainting ();
        InitShop ();
        InitArea ();
    }

    //读取画框的信息
    private void InitPainting () {
        WorkSheet sheet = ShopBook["Painting"];
        Row row0 = sheet[0];
        // Sized one less than the row so the label in column 0 is left out; a row of three cells
        // gives two entries.
        paintingQuality = new string[row0.Count - 1];
        for (int i = 1; i < row0.Count; i++) {
            paintingQuality[i - 1] = row0[i].Convert<string> ();
        }
        Row row1 = sheet[1];
        paintingPrice = new float[row1.Count - 1];
        for (int i = 1; i < row1.Count; i++) {
            paintingPrice[i - 1] = row1[i].Convert<float> ();
        }
        Row row2 = sheet[2];
        paintingReward = new float[row2.Count - 1];
        for (int i = 1; i < row2.Count; i++) {
            paintingReward[i - 1] = row2[i].Convert<float> ();
        }
    }

    //读取Shop表信息
    private void InitShop () {
        // Rows are read by fixed position: 0 names, 1 rate level, 2 floating value, 3 to 5 the
        // three rate rows, 6 unlock count, 7 description, 8 content, 9 selection count.
        WorkSheet sheet = ShopBook["Shop"];
        Row row0 = sheet[0];
        shopName = new string[row0.Count - 1];
        for (int i = 1; i < row0.Count; i++) {
            shopName[i - 1] = row0[i].Convert<string> ();
        }
        Row row1 = sheet[1];
        rateLevel = new int[row1.Count - 1];
        for (int i = 1; i < row1.Count; i++) {
            rateLevel[i - 1] = row1[i].Convert<int> ();
        }
        Row row2 = sheet[2];
        fakeRate = new float[row2.Count - 1];
        for (int i = 1; i < row2.Count; i++) {
            fakeRate[i - 1] = row2[i].Convert<float> ();
        }
        Row row3 = sheet[3];
        n1rate = new float[row3.Count - 1];
        for (int i = 1; i < row3.Count; i++) {
            n1rate[i - 1] = row3[i].Convert<float> ();
        }
        Row row4 = sheet[4];
        n2rate = new float[row4.Count - 1];
        for (int i = 1; i < row4.Count; i++) {
            n2rate[i - 1] = row4[i].Convert<float> ();
        }
        Row row5 = sheet[5];
        n3rate = new float[row5.Count - 1];
        for (int i = 1; i < row5.Count; i++) {
            n3rate[i - 1] = row5[i].Convert<float> ();
        }

        //计算出相应等级的商品价格
        shopPrice = new float[row0.Count - 1];
        // Each shop item's price is the weighted mean of three consecutive painting prices
        // starting at index rateLevel[i], with n1, n2 and n3 as percent weights. For example,
        // rateLevel 0, weights 50, 30, 20 and prices 100, 200, 400 give (5000 + 6000 + 8000) / 100
        // = 190. Every rate row needs at least as many entries as the name row, and rateLevel[i] +
        // 2 must be a valid painting index, or the indexing throws.
        for (int i = 0; i < shopPrice.Length; i++) {
            int firstrate = rateLevel[i] + 1;
            shopPrice[i] = (n1rate[i] * paintingPrice[firstrate - 1] +
                n2rate[i] * paintingPrice[firstrate] +
                n3rate[i] * paintingPrice[firstrate + 1]);
            shopPrice[i] /= 100f;
        }

        Row row6 = sheet[6];
        unlockRequire = new int[row6.Count - 1];
        for (int i = 1; i < row6.Count; i++) {
            unlockRequire[i - 1] = row6[i].Convert<int> ();
        }
        //读取文本内容
        Row row7 = sheet[7];
        shopContent = new string[row7.Count - 1];
        for (int i = 1; i < row7.Count; i++) {
            shopContent[i - 1] = row7[i].Convert<string> ();
        }

        Row row8 = sheet[8];
        shopCellContent = new string[row8.Count - 1];
        for (int i = 1; i < row8.Count; i++) {
            shopCellContent[i - 1] = row8[i].Convert<string> ();
        }

        Row row9 = sheet[9];
        shopSelectCount = new int[row9.Count - 1];
        for (int i = 1; i < row9.Count; i++) {
            shopSelectCount[i - 1] = row9[i].Convert<int> ();
        }
    }

    //读取Area表信息
    private void InitArea () {
        // Area rows are 0 names, 1 required quality level, 2 unlock price, 3 unlock stars and 4
        // stars per frame.
        WorkSheet sheet = ShopBook["Area"];
        Row row0 = sheet[0];
        areaName = new string[row0.Count - 1];
        for (int i = 1; i < row0.Count; i++) {
            areaName[i - 1] = row0[i].Convert<string> ();
        }
        Row row1 = sheet[1];
        // This array is sized to the full row length, so it holds one more slot than there are
        // areas and the last slot stays 0.
        areaRateRequire = new int[row1.Count];
        for (int i = 1; i < row1.Count; i++) {
            areaRateRequire[i - 1] = row1[i].Convert<int> ();
        }
        Row row2 = sheet[2];
        areaUnlockPrice = new float[row2.Count - 1];
        for (int i = 1; i < row2.Count; i++) {
            areaUnlockPrice[i - 1] = row2[i].Convert<float> ();
        }
        Row row3 = sheet[3];
        areaUnlockStar = new float[row3.Count - 1];
        for (int i = 1; i < row3.Count; i++) {
            areaUnlockStar[i - 1] = row3[i].Convert<float> ();
        }
        Row row4 = sheet[4];
        areaFrameStarCount = new float[row4.Count - 1];
        for (int i = 1; i < row4.Count; i++) {
            areaFrameStarCount[i - 1] = row4[i].Convert<float> ();
        }
    }
}
