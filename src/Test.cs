using GameCenterUtility.Internal;
using UnityEngine;


public class Test : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Set in Start, so the ID is in place before OnGUI draws the popup button.
        AppraterScript.SharedController().AppId = "YOUR_APP_ID";
    }

    void OnGUI()
    {
        if (GUI.Button(new Rect(10, 70, 100, 60), "ShowPopup"))
        {
            AppraterScript.ShowRaterPopup();
        }
    }
}
