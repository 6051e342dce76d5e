/*
 * Keeps the coin balance as a float under the PlayerPrefs key "money" and copies it into every
 * Text on a GameObject tagged "money" after each change. GetMoney and UseMoney read, update and
 * write the key, then refresh the labels. Start grants a starting amount once. FlyAnima and
 * ShowGoldTip only animate, so callers add the coins through GetMoney separately, as the offline
 * reward does.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
/// <summary>
/// 货币管理器
/// </summary>
public class MoneyManager : MonoBehaviour {
    private static MoneyManager instance;
    public static MoneyManager Instance {
        get {
            return instance;
        }
    }

    public GameObject flyGold; //飞舞的金币
    public GameObject goldTip;
    private void Awake () {
        instance = this;
    }

    private void Start () {
        // The "firstMoney" flag makes the 8000 grant happen once per saved profile; the flag is
        // set after the grant.
        if (PlayerPrefs.GetInt ("firstMoney", 0) == 0) {
            GetMoney (8000);
            PlayerPrefs.SetInt ("firstMoney", 1);
        }
        UpdateMoney ();
    }
    /// <summary>
    /// 获得金钱
    /// </summary>
    /// <param name="count"></param>
    public void GetMoney (float count) {
        // Adds without any check, so a negative count lowers the balance and can take it below
        // zero.
        float currentCount = PlayerPrefs.GetFloat ("money", 0);
        PlayerPrefs.SetFloat ("money", currentCount + count);
        UpdateMoney ();
    }
    /// <summary>
    /// 使用金钱
    /// </summary>
    /// <param name="count"></param>
    /// <returns></returns>
    public bool UseMoney (float count) {
        float currentCount = PlayerPrefs.GetFloat ("money", 0);
        // When the balance is short, nothing changes and false is returned; callers must check the
        // result before granting the purchase.
        if (currentCount < count) {
            return false;
        }
        PlayerPrefs.SetFloat ("money", currentCount - count);
        UpdateMoney ();
        return true;
    }
    public void UpdateMoney () {
        // FindGameObjectsWithTag returns only active objects, so a label that is inactive now
        // keeps its old text until the next refresh. Each tagged object needs a Text component.
        GameObject[] taglist = GameObject.FindGameObjectsWithTag ("money");
        float money = PlayerPrefs.GetFloat ("money", 0);
        foreach (GameObject g in taglist) {
            g.GetComponent<Text> ().text = Conversion.StringUnit (money);
        }
    }
    private void Update () {
        // Key M adds 100000000 coins. Key Q bumps the saved "packageMaxIndex" counter and passes
        // its previous value, with 40 and false, to PackageManager.AddPainting.
        if (Input.GetKeyDown (KeyCode.M)) {
            GetMoney (100000000);
        }
        if (Input.GetKeyDown (KeyCode.Q)) {
            int packageMaxIndex = PlayerPrefs.GetInt ("packageMaxIndex", 0);
            PlayerPrefs.SetInt ("packageMaxIndex", packageMaxIndex + 1);
            PackageManager.Instance.AddPainting (40, false, packageMaxIndex);
        }
    }

    /// <summary>
    /// 金币飞行动画
    /// </summary>
    /// <param name="count"></param>
    public void FlyAnima (float count) {
        Transform canvas = MainManager.Instance.idleScene.transform.Find ("Canvas");
        Transform goldIcon = canvas.Find ("Top").Find ("gold").Find ("gold").transform;
        bool hasShowTip = false;
        // Ten coins spawn at random local points with x from -150 to 149 and y from -450 to -1,
        // because integer Random.Range excludes the max. Each flies to the icon's world position,
        // which is read once per loop step before its tween starts.
        for (int i = 0; i < 10; i++) {
            Transform gold = GameObject.Instantiate (flyGold, canvas).transform; //生成一个金币
            gold.localPosition = new Vector3 (Random.Range (-150, 150), Random.Range (-450, 0), 0);
            Vector3 v = goldIcon.position;
            gold.DOMove (v, Random.Range (1f, 2f)).SetEase (Ease.InBack).OnComplete (() => { //这个动画是缓动函数动画
                GameObject.Destroy (gold.gameObject); //动画结束销毁自身
                // hasShowTip is captured by all ten callbacks, so only the first coin to land
                // shows the tip.
                if (!hasShowTip) {
                    ShowGoldTip (count);
                    hasShowTip = true;
                }
            });
        }
    }
    /// <summary>
    /// 显示函数 数据显示
    /// </summary>
    /// <param name="count"></param>
    public void ShowGoldTip (float count) {
        Transform topUI = MainManager.Instance.idleScene.transform.Find ("Canvas").Find ("Top").Find ("gold");
        Transform tip = GameObject.Instantiate (goldTip, topUI).transform;
        tip.GetComponent<Text> ().text = "+" + Conversion.StringUnit (count);
        // The tip starts 10 units below its prefab position, rises 30 over 1.5 s and then destroys
        // itself.
        tip.localPosition += Vector3.down * 10;
        tip.DOLocalMove (tip.localPosition + Vector3.up * 30, 1.5f).OnComplete (() => {
            GameObject.Destroy (tip.gameObject);
        });
    }
}
