/*
 * Prepares hidden objects around itself at start and reveals them when it is destroyed. Start
 * picks a count and finds a free offset for each object. It then instantiates a random prefab
 * there, inactive, and keeps it in a list. OnDestroy later registers the mobs in that list with
 * GameManager and activates every object that still exists. The offsets tried for the last object
 * are kept so the editor gizmo can show which ones the circle and ray checks rejected.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class SpawnOnDestroy : MonoBehaviour
{
    public GameObject[] obj;
    public int minMobsCount;
    public int maxMobsCount;
    public float range;
    public LayerMask obstacles;
    private List<GameObject> objects;

    private void Start()
    {
        objects = new List<GameObject>();
        // Random.Range with two ints excludes the maximum, so min 2 and max 5 gives 2, 3 or 4
        // mobs, and equal bounds give that bound.
        int mobsCount = Mathf.RoundToInt(Random.Range(minMobsCount, maxMobsCount));
        while (mobsCount > 0 && obj.Length > 0)
        {
            int index = 0;
            Vector3 randomOffset = Vector3.zero;
            poss = new List<Vector2>();
            // Tries offsets in a square of half-width range until the 0.3 circle at the point is
            // clear and a ray of full range length in that direction hits nothing. After 31 tries
            // the object falls back to the spawner's own position.
            do
            {
                randomOffset = (Vector2.zero + new Vector2(Random.Range(-range, range), Random.Range(-range, range)));
                index++;
                poss.Add(randomOffset);
                if (index > 30)
                {
                    randomOffset = Vector2.zero;
                    break;
                }
            } while (Physics2D.OverlapCircle(transform.position + randomOffset,0.3f, obstacles) || Physics2D.Raycast(transform.position,randomOffset,range, obstacles));

            GameObject go = Instantiate(obj[obj.Length > 0 ? Random.Range(0, obj.Length) : 0], transform.position + randomOffset, Quaternion.identity);
            // Objects without a Mob component are still spawned but do not use up the count.
            if (go.GetComponent<Mob>())
            {
                mobsCount--;
            }

            go.SetActive(false);
            objects.Add(go);
        }
    }

    private List<Vector2> poss;

    void OnDrawGizmosSelected()
    {
        if (poss != null && poss.Count > 0)
        {
            foreach (Vector2 pos in poss)
            {
                Vector3 offset = pos;
                Gizmos.color = Physics2D.OverlapCircle(transform.position + offset, 0.3f, obstacles) ? Color.red : Color.white;
                Gizmos.DrawWireSphere(transform.position + offset, 0.3f);

                Gizmos.color = Physics2D.Raycast(transform.position, offset, range, obstacles) ? Color.red : Color.white;
                Gizmos.DrawLine(transform.position, transform.position + offset);
            }
        }   
    }

    private void OnDestroy()
    {
        // Nothing is revealed while the game is paused, when GameManager is gone or when its mob
        // list is empty.
        if (minMobsCount <= maxMobsCount && maxMobsCount > 0 && obj.Length > 0 && Time.timeScale > 0 && GameManager.Instance &&
            GameManager.Instance.mobsGo.Count > 0)
        {
            foreach (GameObject go in objects)
            {
                if (go)
                {
                    if (go.GetComponent<Mob>())
                    {
                        if (go.GetComponent<Mob>().bloodParticle || go.GetComponent<Mob>().bloodSlimeParticle)
                        {
                            Destroy(Instantiate(go.GetComponent<Mob>().bloodParticle ? go.GetComponent<Mob>().bloodParticle : go.GetComponent<Mob>().bloodSlimeParticle, transform.position, transform.rotation), 1f);
                        }
                        GameManager.Instance.AddMob(go.GetComponent<AIController>(), true);
                    }
                    go.SetActive(true);
                }
            }
        }
    }
}
