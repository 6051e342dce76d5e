/*
 * Spawns customers and builds their walking routes. Init finds AreaPoint and customerParent in the
 * idle scene and places customers already inside once bofuGuide is set. It then spawns an outside
 * customer every 3 or 4 seconds. GetAreaPath turns marker transforms into random route points with
 * a parallel painting list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;


public class CustomerManager : MonoBehaviour
{
    private static CustomerManager instance;
    private Transform areaPoint;
    public Transform[] customers;
    private Transform customerParent;
    public GameObject biaoqingGos;
    public Sprite[] biaoqings;
    public static CustomerManager Instance { get => instance;}

    private void Awake()
    {
        instance = this;
    }

    public void Init()
    {
        areaPoint = MainManager.Instance.idleScene.transform.Find("AreaPoint");
        customerParent = MainManager.Instance.idleScene.transform.Find("customerParent");
        InitCustomer();
        StartCoroutine("GenerateCustomerIe");
    }

    private void InitCustomer()
    {
        if(PlayerPrefs.GetInt("bofuGuide",0) == 0)
        {
            return;
        }
        int index = PlayerPrefs.GetInt("maxAreaIndex", 0);
        // (maxAreaIndex + 1) * 2 customers, e.g. maxAreaIndex 1 spawns 4.
        for (int i = 0; i < (index +1) * 2; i++)
        {
            var go = Instantiate(customers[UnityEngine.Random.Range(0, customers.Length)],customerParent);
            go.GetComponent<CustomerAi>().InInit();
            go.GetComponent<CustomerAi>().StartMove();
        }
    }

    private void GenerateCustomer()
    {
        var go = Instantiate(customers[UnityEngine.Random.Range(0, customers.Length)], customerParent);
        go.GetComponent<CustomerAi>().OutInit();
        go.GetComponent<CustomerAi>().StartMove();
    }

    private IEnumerator GenerateCustomerIe()
    {
        while (true)
        {
            GenerateCustomer();
            // Range(3,5) is the integer overload, so the wait is 3 or 4 seconds, never 5.
            yield return new WaitForSeconds(UnityEngine.Random.Range(3,5));
        }
    }



    /// <summary>
    /// 返回的是点列表，且转成了可行走的清单
    /// </summary>
    /// <param name="areaIndex">-1是外面</param>
    public List<Vector3> GetAreaPath(int areaIndex, bool watch, bool back, out List<Transform> paintingList)
    {
        #region 局部函数
        // Returns a random point on the segment between a marker's first two children; children 6
        // units apart give a point 0 to 6 units from the first child.
        Vector3 GetPosition(Transform trans)
        {
            Vector3 pos1 = trans.GetChild(0).position;
            Vector3 pos2 = trans.GetChild(1).position;
            Vector3 dir = (pos2 - pos1).normalized;
            float length = Vector3.Distance(pos1, pos2);
            return pos1 + dir * UnityEngine.Random.Range(0, length);
        }
        #endregion
        List<Vector3> poslist = new List<Vector3>();
        paintingList = new List<Transform>();
        // AreaPoint children 0 and 1 are the two outside routes, picked with equal chance. The
        // route is enter then exit, or exit then enter when back is true; both painting entries
        // stay null.
        if (areaIndex == -1)
        {
            int targetIndex;
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                targetIndex = 0;
            }
            else
            {
                targetIndex = 1;
            }
            Vector3 enterPos = GetPosition(areaPoint.GetChild(targetIndex).Find("enter"));
            poslist.Add(enterPos);
            paintingList.Add(null);
            Vector3 exitPos = GetPosition(areaPoint.GetChild(targetIndex).Find("exit"));
            poslist.Add(exitPos);
            paintingList.Add(null);
            if (back == true)
            {
                poslist = new List<Vector3>();
                poslist.Add(exitPos);
                poslist.Add(enterPos);
            }
        }
        else
        {
            // Area n uses AreaPoint child n+2, after the two outside entries, so area 0 is child
            // 2.
            Transform tempTrans = areaPoint.GetChild(areaIndex + 2);
            Vector3 enterPos = GetPosition(tempTrans.Find("enter"));
            poslist.Add(enterPos);
            paintingList.Add(null);

            Transform parent1 = tempTrans.Find("path");
            for (int i = 0; i < parent1.childCount; i++)
            {
                Vector3 tarPos = GetPosition(parent1.GetChild(i));
                poslist.Add(tarPos);
                paintingList.Add(null);
            }

            Vector3 exitPos = GetPosition(tempTrans.Find("exit"));
            poslist.Add(exitPos);
            paintingList.Add(null);
            if (back == false)
            {
                // A watching walk replaces the plain enter-path-exit route. It goes to enter, then
                // through each frame's own path points and a viewing spot in front of its
                // painting, then to exit. Only viewing spots carry a painting transform, so
                // CustomerAi stops only there.
                if (watch == true)
                {
                    poslist = new List<Vector3>();
                    poslist.Add(enterPos);

                    paintingList = new List<Transform>();
                    paintingList.Add(null);


                    List<Transform> framePath = PaintingManager.Instance.GetAreaFrame(areaIndex);

                    for (int i = 0; i < framePath.Count; i++)
                    {
                        Transform parent = framePath[i].Find("path");
                        for (int j = 0; j < parent.childCount; j++)
                        {
                            Vector3 tarPos = GetPosition(parent.GetChild(j));
                            poslist.Add(tarPos);
                            paintingList.Add(null);
                        }
                        // The viewing spot lies 2.5 to 4 units along the painting's forward, plus
                        // up to 2.5 units sideways along world x.
                        Vector3 lookPainting = (framePath[i].Find("painting").position
                            + framePath[i].Find("painting").forward * UnityEngine.Random.Range(2.5f, 4))
                            + new Vector3(UnityEngine.Random.Range(-2.5f, 2.5f), 0, 0);

                        // Frames at list positions 0, 27 and 28 get their viewing spot pushed 2
                        // more units along the painting's forward.
                        if (i == 0 || i == 27 || i ==28)
                        {
                            lookPainting += framePath[i].Find("painting").forward * 2;
                        }
                        lookPainting = new Vector3(lookPainting.x, 0, lookPainting.z);
                        poslist.Add(lookPainting);
                        paintingList.Add(framePath[i]);
                    }
                    poslist.Add(exitPos);
                    paintingList.Add(null);
                }
            }
            else
            {
                // A back walk reverses only the points. paintingList keeps the same number of null
                // entries, so the two lists stay aligned.
                List<Vector3> poslist1 = new List<Vector3>();
                for (int i = poslist.Count - 1; i >= 0; i--)
                {
                    poslist1.Add(poslist[i]);
                }
                poslist = poslist1;
            }
        }

        return poslist;
    }


    /// <summary>
    /// Spawns a biaoqingGos copy offset from pos with a random sprite. It scales in over 0.5
    /// seconds, scales out over the last 0.5 seconds of time, and is destroyed after time seconds;
    /// with time 3, the scale-out starts at 2.5 seconds.
    /// </summary>
    public void GenerateBiaoqing(Vector3 pos,float time)
    {
        Transform trans = Instantiate(biaoqingGos).transform;
        trans.position = pos + new Vector3(0.5f, 0, -1);
        Sprite sprite =  biaoqings[UnityEngine.Random.Range(0, biaoqings.Length)];
        trans.Find("scale").Find("content").GetComponent<SpriteRenderer>().sprite = sprite;
        trans.Find("scale").DOScale(0, 0.5f).From().SetEase(Ease.OutBack);
        trans.Find("scale").DOScale(0, 0.5f).SetEase(Ease.InBack).SetDelay(time-0.5f);
        Destroy(trans.gameObject,time);
        
    }



}
