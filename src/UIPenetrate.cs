/*
 * Tells whether a screen point lies over any UI element, so that scene clicks under the UI can be
 * ignored; the static Instance is set in Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
/// <summary>
/// 区分点击UI和场景中模型的问题，用于点击UI的穿透问题解决
/// </summary>
public class UIPenetrate : MonoBehaviour {
    private static UIPenetrate instance;
    public static UIPenetrate Instance {
        get {
            return instance;
        }
    }
    private void Awake () {
        instance = this;
    }
    public bool IsPointerOverUIObject (Vector2 screenPosition) {
        PointerEventData eventDataCurrentPosition = new PointerEventData (EventSystem.current);
        eventDataCurrentPosition.position = new Vector2 (screenPosition.x, screenPosition.y);
        List<RaycastResult> results = new List<RaycastResult> ();
        // Raycasts through every raycaster of the current EventSystem, and any hit counts as over
        // UI. EventSystem.current must exist.
        EventSystem.current.RaycastAll (eventDataCurrentPosition, results);
        return results.Count > 0;
    }
}
