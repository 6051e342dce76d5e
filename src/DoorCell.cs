/*
 * Handles a tap on a locked door with the same tap check as other scene objects. It opens the
 * unlock pop-up when this door is the next in order, or shows a tip for a later door, and in every
 * case moves the camera to the door.
 */
using UnityEngine;
using DG.Tweening;

public class DoorCell : MonoBehaviour
{
    [HideInInspector]
    public int doorIndex;

    private Vector3 mousePos;

    private bool isDown;

    private void OnMouseDown()
    {
        if (MainManager.Instance.popCount > 0) return;
        isDown = true;
        mousePos = Input.mousePosition;
    }

    private void OnMouseUp()
    {
        if (isDown == false || Vector3.Distance(mousePos,Input.mousePosition) > 2 || UIPenetrate.Instance.IsPointerOverUIObject(Input.mousePosition)) 
        {
            isDown = false;
            return;
        }
        isDown = false;
        int index = PlayerPrefs.GetInt("maxAreaIndex", 0);
        if(index+1 == doorIndex)
        {
            DoorManager.Instance.OpenUnlockPop();
        }
        else if(index + 1 <= doorIndex)
        {
            TipPop.GenerateTip("需要先解锁画廊" + (doorIndex-1), 0.5f);
        }
        Transform camTrans = Camera.main.transform;
        // The camera target backs off from the door along the view direction by lookDistance and
        // drops 11 units along the camera's up axis.
        Vector3 tarPos = transform.position -
          camTrans.forward * PackageManager.Instance.lookDistance + camTrans.up * -11f;
        camTrans.DOKill();
        camTrans.DOMove(tarPos, 0.5f);
        Camera.main.DOOrthoSize(24, 0.5f);
        HapticManager.ButtonHaptic();
    }
}
