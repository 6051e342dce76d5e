using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class Test2 : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(replace());
    }

    IEnumerator replace()
    {
        // Scaled time: with Time.timeScale at 0 the switch never happens.
        yield return new WaitForSeconds(2);
        Application.LoadLevel("TestScene");
    }
}
