/*
 * Moves each car in cars along a looping waypoint path with DOTween. Init builds carPaths from the
 * child positions under each pathParent child and starts one MoveIe coroutine per car; car i uses
 * pathParent child i, so the two must line up by index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CarManager : MonoBehaviour
{
    private static CarManager instance;

    public Transform[] cars;
    public Transform pathParent;

    private List<List<Vector3>> carPaths;


    public static CarManager Instance { get => instance;}

    private void Awake()
    {
        instance = this;       
    }

    public void Init()
    {
        // Start delay in seconds per car index: the car at index 1 waits 5 seconds and the others
        // start at once.
        float[] delayTime = new float[] { 0, 5, 0,0,0 };
        carPaths = new List<List<Vector3>>();
        for (int i = 0; i < cars.Length; i++)
        {
            List<Vector3> posList =new List<Vector3>();
            Transform path = pathParent.GetChild(i);
            for (int j = 0; j < path.childCount; j++)
            {
                posList.Add(path.GetChild(j).position);
            }
            carPaths.Add(posList);
            StartCoroutine(MoveIe(delayTime[i],i));
        }
        
    }

    private IEnumerator MoveIe(float delay,int carIndex)
    {
        float speed = 20f;
        List<Vector3> allPos = carPaths[carIndex];
        Transform car = cars[carIndex];
        car.position = allPos[0];
        yield return new WaitForSeconds(delay);
        while (true)
        {          
            car.position = allPos[0];           
            for (int i = 1; i < allPos.Count; i++)
            {
                Vector3 dir = (allPos[i] - allPos[i - 1]);
                // Leg duration at a fixed 20 units per second, e.g. a 40-unit leg takes 2 seconds;
                // the wait below equals it, so the next leg starts as this one ends.
                float time = Vector3.Distance(allPos[i], allPos[i - 1]) / speed;
                Vector3 tarAngleEuler = car.eulerAngles;
                // The car faces the leg at once, then rotation tweens From the old angles so the
                // turn plays over half a second.
                car.forward = dir;
                car.DORotate(tarAngleEuler, 0.5f).From();
                car.DOMove(allPos[i], time).SetEase(Ease.Linear);
                yield return new WaitForSeconds(time);
            }

        }
    }
}
