/*
 * Walks one customer through the gallery areas and back out. OutInit or InInit fills path and
 * painting with parallel per-area lists from CustomerManager.GetAreaPath, and StartMove runs
 * MoveIe, which walks them and stops at painting points. Once the inbound route ends, LeaveInit
 * builds the reverse route, MoveIe runs again, and after that the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CustomerAi : MonoBehaviour
{

    private List<List<Vector3>> path;
    private List<List<Transform>> painting;
    private float lookTime;
    public float moveSpeed = 1;
    private bool inLeave;
    private Animator animator;
    private int leaveAreaIndex;
    /// <summary>
    /// Route for a customer arriving from outside: one outside leg (area -1), then every unlocked
    /// area from 0 to maxAreaIndex in order. Each area is watched with a 49 in 100 chance, since
    /// Range(1,101) gives 1..100 and only 1..49 is below 50.
    /// </summary>
    public void OutInit()
    {
        inLeave = false;
        path = new List<List<Vector3>>();
        painting = new List<List<Transform>>();
        List<Transform> paintingList = new List<Transform>();
        List<Vector3> firstPath = CustomerManager.Instance.GetAreaPath(-1, false, false, out paintingList);
        this.path.Add(firstPath);
        this.painting.Add(paintingList);
        
        int index = PlayerPrefs.GetInt("maxAreaIndex",0);
        leaveAreaIndex = index;
        for (int i = 0; i <= index; i++)
        {
            bool watch = Random.Range(1, 101) < 50;
            List<Transform> paintingList1 = new List<Transform>();
            List<Vector3> path = CustomerManager.Instance.GetAreaPath(i, watch, false, out paintingList1);
            this.path.Add(path);
            this.painting.Add(paintingList1);
        }
    }

    /// <summary>
    /// Route for a customer that starts inside: it begins in a random unlocked area and walks only
    /// that area and later ones. For example, maxAreaIndex 2 and enterIndex 1 give areas 1 and 2.
    /// The first area is never watched.
    /// </summary>
    public void InInit()
    {
        inLeave = false;
        int index = PlayerPrefs.GetInt("maxAreaIndex", 0);
        leaveAreaIndex = index;
        int enterIndex = Random.Range(0, index+1);
        path = new List<List<Vector3>>();
        painting = new List<List<Transform>>();
        List<Transform> firstListTrans = new List<Transform>();
        List<Vector3> firstPath = CustomerManager.Instance.GetAreaPath(enterIndex, false, false, out firstListTrans);
        this.path.Add(firstPath);
        this.painting.Add(firstListTrans);
        for (int i = enterIndex+ 1; i <= index; i++)
        {
            bool watch = Random.Range(1, 101) < 50;
            List<Transform> paintingList1 = new List<Transform>();
            List<Vector3> path = CustomerManager.Instance.GetAreaPath(i, watch, false, out paintingList1);
            this.path.Add(path);
            this.painting.Add(paintingList1);
        }


    }

    /// <summary>
    /// Must run after a route has been walked, because it reads the last point of the last area.
    /// The leave route covers areas leaveAreaIndex down to 0 and then the outside leg, each
    /// reversed by GetAreaPath.
    /// </summary>
    public void LeaveInit()
    {
        inLeave = true;

        List<Vector3> firstPath = this.path[this.path.Count - 1];
        Vector3 endPos = firstPath[firstPath.Count - 1];
        path = new List<List<Vector3>>();
        painting = new List<List<Transform>>();
        for (int i = leaveAreaIndex; i >= 0; i--)
        {
            List<Transform> paintingList1 = new List<Transform>();
            List<Vector3> path = CustomerManager.Instance.GetAreaPath(i, false, true, out paintingList1);
            this.path.Add(path);
            this.painting.Add(paintingList1);
        }

        List<Transform> paintingList11 = new List<Transform>();
        List<Vector3> path1 = CustomerManager.Instance.GetAreaPath(-1, false, true, out paintingList11);
        this.path.Add(path1);
        this.painting.Add(paintingList11);

        // MoveIe places the customer on the first point when it starts, so setting that point to
        // where the customer stopped keeps it from jumping.
        this.path[0][0] = endPos;
    }

    public void StartMove()
    {
        StartCoroutine("MoveIe");
    }

    private IEnumerator MoveIe()
    {
         lookTime = 3;
        // The speed is scaled again on every MoveIe run, so the leave walk uses the arrival speed
        // times a second factor between 0.9 and 1.1.
        moveSpeed *= Random.Range(0.9f, 1.1f);
        animator = GetComponent<Animator>();
        List<Vector3> allPos = new List<Vector3>();
        List<Transform> allPainting = new List<Transform>();
        // Flattens the per-area lists into one sequence. Each painting list is indexed alongside
        // its position list, so it must be at least as long.
        for (int i = 0; i < path.Count; i++)
        {
            List<Vector3> myPos = path[i];
            List<Transform> myPainting = painting[i];
            for (int j = 0; j < myPos.Count; j++)
            {
               
                
                allPos.Add(myPos[j]);
                allPainting.Add(myPainting[j]);
            }
        }
        // The start point and each target are flattened to y = 0, so the walk stays on the floor.
        transform.position = new Vector3(allPos[0].x, 0, allPos[0].z);
        for (int i = 1; i < allPos.Count; i++)
        {
            Vector3 a = transform.position;
            Vector3 b = allPos[i];
            a = new Vector3(a.x, 0, a.z);
            b = new Vector3(b.x, 0, b.z);
            Vector3 dir = (b - a).normalized;
            float time = Vector3.Distance(a, b) / moveSpeed;
            Vector3 tarAngleEuler = transform.eulerAngles;
            transform.forward = dir;
            transform.DORotate(tarAngleEuler, 0.5f).From();
            transform.DOMove(b, time).SetEase(Ease.Linear);
            animator.SetTrigger("Walk");
            yield return new WaitForSeconds(time);

            // A non-null painting entry marks a viewing spot. The customer turns toward the
            // painting, plays Relax, and shows an icon with a 44 in 100 chance (0..99, above 55).
            // It then waits lookTime seconds before that PaintingCell generates gold at its
            // position.
            if (allPainting[i] != null)
            {
                Vector3 dir1 = (allPainting[i].position - transform.position);
                dir1 = new Vector3(dir1.x, 0, dir1.z);
                Vector3 tarAngleEuler1 = transform.eulerAngles;
                transform.forward = dir1;
                transform.DORotate(tarAngleEuler1, 0.3f).From();
                animator.SetTrigger("Relax");
                if (Random.Range(0, 100) > 55)
                {
                    CustomerManager.Instance.GenerateBiaoqing(transform.position, lookTime);
                }
               
                yield return new WaitForSeconds(lookTime);
                allPainting[i].GetComponent<PaintingCell>().GenerateGold(transform.position);
            }
        }

        if (inLeave == false)
        {
            LeaveInit();
            StartCoroutine("MoveIe");
        }
        else
        {
            Object.Destroy(this.gameObject);
        }

    }
}
