/*
 * Claims the linked cell's gold on a tap, or when an object named Robot enters its trigger. A tap
 * counts only when no pop-up is open, the pointer moved at most 2 pixels between press and
 * release, and the release is not over UI.
 */
using UnityEngine;

public class ClaimCube : MonoBehaviour
{
    [HideInInspector]
    public PaintingCell cell;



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
        cell.ClaimGold();
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.name != "Robot")
        {
            return;
        }
        cell.ClaimGold();
        ShopManager.Instance.UpdateShopEnterBtn();
    }
}
