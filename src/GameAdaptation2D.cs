/*
 * On tall screens, shifts the listed UI transforms down and widens the listed cameras' field of
 * view once, in Awake. A ratio above 2.15 gets a 3% shift of the display height and 70 degrees; a
 * ratio above 2 gets 1% and 65.
 */
using UnityEngine;
/// <summary>
/// 长屏幕适配
/// </summary>
public class GameAdaptation2D : MonoBehaviour {
    public Transform[] uis;
    public Camera[] cameras;
    private void Awake () {
        if (Screen.height * 1f / Screen.width > 2.15f) {
            for (int i = 0; i < uis.Length; i++) {
                uis[i].localPosition -= new Vector3 (0, Screen.currentResolution.height * 0.03f, 0);
            }
            for (int i = 0; i < cameras.Length; i++) {
                cameras[i].fieldOfView = 70;
            }
            // Returning here stops the milder band below from applying as well.
            return;
        }
        if (Screen.height * 1f / Screen.width > 2f) {
            for (int i = 0; i < uis.Length; i++) {
                uis[i].localPosition -= new Vector3 (0, Screen.currentResolution.height * 0.01f, 0);
            }
            for (int i = 0; i < cameras.Length; i++) {
                cameras[i].fieldOfView = 65;
            }
        }
    }
}
