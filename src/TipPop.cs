/*
 * Spawns short-lived text popups. The GenerateTip overloads load a prefab from Resources and
 * parent it to the object named "Canvas", or to "BrushCanvas" if that is not found. Each sets the
 * child Text, scales the popup to 1.1 while it rises 100 units over the given time, and destroys
 * it at the end. GenerateIncomeTip does the same with a world-space TextMesh that rises one unit
 * from a given position.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class TipPop : MonoBehaviour {

    /// <summary>
    /// 短时间的弹窗 "没钱";
    /// </summary>
    /// <param name="str"></param>
    /// <param name="time"></param>
    public static void GenerateTip (string str, float time) {
        // The "tip" prefab must sit under a Resources folder. GameObject.Find returns only active
        // objects, so an inactive Canvas is passed over.
        GameObject tipPrefab = Resources.Load ("tip") as GameObject;
        GameObject canvas = GameObject.Find ("Canvas");
        if (null == canvas) {
            canvas = GameObject.Find ("BrushCanvas");
        }
        // If neither canvas is found, canvas is null and this line throws.
        GameObject tipObj = GameObject.Instantiate (tipPrefab, canvas.transform);
        tipObj.GetComponentInChildren<Text> ().text = str;
        tipObj.transform.DOScale (1.1f, time);
        tipObj.transform.DOLocalMove (tipObj.transform.localPosition + Vector3.up * 100, time).OnComplete (() => {
            GameObject.Destroy (tipObj);
        });
    }
    /// <summary>
    /// 弹窗tip
    /// </summary>
    /// <param name="str"></param>
    /// <param name="time"></param>
    /// <param name="IsLong"></param>
    public static void GenerateTip (string str, float time, bool IsLong) {
        // The bool only selects this overload and its "tipLong" prefab; its value is never read.
        GameObject tipPrefab = Resources.Load ("tipLong") as GameObject;
        GameObject canvas = GameObject.Find ("Canvas");
        if (null == canvas) {
            canvas = GameObject.Find ("BrushCanvas");
        }
        GameObject tipObj = GameObject.Instantiate (tipPrefab, canvas.transform);
        tipObj.GetComponentInChildren<Text> ().text = str;
        tipObj.transform.DOScale (1.1f, time);
        tipObj.transform.DOLocalMove (tipObj.transform.localPosition + Vector3.up * 100, time).OnComplete (() => {
            GameObject.Destroy (tipObj);
        });
    }
    /// <summary>
    /// 显示带y轴偏移的提示弹窗
    /// </summary>
    /// <param name="str"></param>
    /// <param name="time"></param>
    /// <param name="offsetY"></param>
    public static void GenerateTip (string str, float time, float offsetY) {
        GameObject tipPrefab = Resources.Load ("tip") as GameObject;
        GameObject canvas = GameObject.Find ("Canvas");
        if (null == canvas) {
            canvas = GameObject.Find ("BrushCanvas");
        }
        GameObject tipObj = GameObject.Instantiate (tipPrefab, canvas.transform);
        tipObj.GetComponentInChildren<Text> ().text = str;
        // The offset is applied before the rise, so the tip travels from offsetY to offsetY + 100
        // above the prefab position.
        tipObj.transform.localPosition += Vector3.up * offsetY;
        tipObj.transform.DOScale (1.1f, time);
        tipObj.transform.DOLocalMove (tipObj.transform.localPosition + Vector3.up * 100, time).OnComplete (() => {
            GameObject.Destroy (tipObj);
        });
    }
    /// <summary>
    /// 飘出金币
    /// </summary>
    /// <param name="pos"></param>
    /// <param name="time"></param>
    public static void GenerateIncomeTip (string str, float time, Vector3 pos) {
        // Despite its name, tipPrefab holds the spawned instance. It is placed in world space
        // rather than under a canvas, and the prefab needs a TextMesh on its root.
        GameObject tipPrefab = Object.Instantiate (Resources.Load ("incomeTip") as GameObject);
        tipPrefab.transform.position = pos;
        TextMesh text = tipPrefab.GetComponent<TextMesh> ();
        text.text = str;
        text.transform.DOMove (text.transform.position + Vector3.up * 1, time).OnComplete (() => {
            GameObject.Destroy (text.gameObject);
        });
    }
}
