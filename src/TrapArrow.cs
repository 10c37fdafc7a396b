/*
 * Fires a volley from every arrow position at a fixed interval, reusing pooled arrow objects
 * instead of creating new ones.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrapArrow : MonoBehaviour {

    public GameObject Arrow;
    public float timeOffset;
    public Transform[] arrowPositions;
    public float timeNext;
    private int poolIndex = 0;
    private List<GameObject> arrowsPool = new List<GameObject>();

    void Awake()
    {
        // The inspector value of timeNext is read as the delay before the first volley.
        timeNext = Time.time + timeNext;
        // The pool holds six arrows per position. With 2 positions it holds 12, so an arrow is
        // reactivated and moved after six volleys.
        for (int i = 0; i < 6 * arrowPositions.Length; i++)
        {
            arrowsPool.Add(Instantiate(Arrow));
            arrowsPool[i].SetActive(false);
        }

    }

    void FixedUpdate()
    {
        if(timeOffset > 0 && Time.time > timeNext )
        {
            Arch();
            timeNext = Time.time + timeOffset;
        }
    }


    public void Arch()
    {
        foreach(Transform tr in arrowPositions)
        {
            arrowsPool[poolIndex].SetActive(true);
            arrowsPool[poolIndex].transform.position = tr.position;
            arrowsPool[poolIndex].transform.rotation = tr.rotation;
            if(poolIndex < 6 * arrowPositions.Length - 1)
            {
                poolIndex++;
            }
            else
            {
                poolIndex = 0;
            }
        }
    }
}
