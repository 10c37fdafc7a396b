/*
 * Periodically spawns random mobs from one prefab array around its position while the player is
 * closer than 20 units. Each FixedUpdate checks the total and concurrent caps, the timer, a chance
 * roll and the global mob count, then searches for a free spot. The new mob gets 70% of its max
 * HP. Non-peaceful mobs are registered with GameManager, while peaceful ones are kept and ticked
 * by this spawner. OnDestroy can kill every still-active mob it spawned.
 */
using System.Collections.Generic;
using UnityEngine;

public class Spawner : MonoBehaviour
{
    public GameObject[] mobs;
    
    public float timer;

    public float range;

    [Range(0f,1f)]
    public float spawnChance;

    public int maxCreatures_OneTime;
    
    public int maxCreatures_All;
    
    public bool killAllOnDestroy;
    
    public LayerMask obstacles;

    private List<GameObject> mobsList;
    List<AIController> mobsFriendly;
    
    /// <summary>
    /// Earliest time of the next spawn. OnEnable replaces the initial 10 with Time.time + timer.
    /// </summary>
    public float next = 10;

    int spawnedCount;

    Transform player;

    private void OnEnable()
    {
        mobsList = new List<GameObject>();
        mobsFriendly = new List<AIController>();
        next = Time.time+timer;
    }

    private void Update()
    {
        for (int i = 0; i < mobsFriendly.Count; i++)
            if (mobsFriendly[i])
                mobsFriendly[i]._creature.UpdateTick();
    }

    private void FixedUpdate()
    {
        if (!player)
            player = GameObject.FindGameObjectWithTag("Player").transform;

        for (int j = 0; j < mobsFriendly.Count; j++)
            if (mobsFriendly[j])
                mobsFriendly[j].FixedUpdateTick();

        if(maxCreatures_All > 0 && spawnedCount >= maxCreatures_All)
            return;
        
        // The concurrent cap applies only once something has spawned, and 0 disables it. ClearList
        // first drops destroyed or inactive mobs.
        if (maxCreatures_OneTime != 0 && mobsList.Count > 0)
        {
            ClearList();
            
            if (mobsList.Count >= maxCreatures_OneTime)
                return;
        }
        
        // Once the timer has run out, spawnChance is rolled every physics step, so a failed roll
        // retries on the next step instead of waiting another full period.
        if (Time.time <= next || Random.value >= spawnChance || Vector2.Distance(transform.position, player.position) >= 20 || GameManager.Instance.mobsGo.Count >= 35)
            return;
        
        int i = 0; //защита от бесконечного цикла на случай, если окажется, что тут нет пространства для размещения мобов
        Vector3 rnd;
        // Up to five random offsets inside a square of side 2*range are tried. A candidate is
        // rejected if a 0.5 circle there, or a ray from the spawner to it, hits an obstacle. After
        // that the spawner's own point is used; if that point is blocked, nothing spawns and the
        // timer is not reset.
        do
        {
            rnd = Vector2.zero + new Vector2(Random.Range(-range, range), Random.Range(-range, range));
            i++;
            if (i > 5)
            {
                if (Physics2D.OverlapCircle(transform.position, 0.15f, obstacles))
                    return;

                rnd = Vector2.zero;//нашли место для моба, но маловероятно, что нашли
                break;
            }
        } while (Physics2D.OverlapCircle(transform.position + rnd, .5f, obstacles) || Physics2D.Raycast(transform.position, rnd, rnd.magnitude, obstacles));

        var mobGo = Instantiate(mobs[Random.Range(0, mobs.Length)], transform.position + rnd, Quaternion.identity);
        mobGo.GetComponent<Mob>().HP_max *= 0.7f;

        mobsList.Add(mobGo);
        if(mobGo.GetComponent<Mob>().bloodParticle || mobGo.GetComponent<Mob>().bloodSlimeParticle)
            Destroy(Instantiate(mobGo.GetComponent<Mob>().bloodParticle?mobGo.GetComponent<Mob>().bloodParticle : mobGo.GetComponent<Mob>().bloodSlimeParticle, transform.position, transform.rotation), 1);
        if (mobGo.GetComponent<Mob>().faction != c.Factions.Peaceful)
        {
            GameManager.Instance.AddMob(mobGo.GetComponent<AIController>(), true);
        }
        else
        {
            mobsFriendly.Add(mobGo.GetComponent<AIController>());
        }

        spawnedCount++;
        next = Time.time + timer;
    }

    private void ClearList()
    {
        for (int i = mobsList.Count - 1; i >= 0; i--)
            if (mobsList[i] == null || !mobsList[i].activeInHierarchy)
            {
                mobsList.RemoveAt(i);
                // Each freed slot restarts the timer, so a replacement waits a full period.
                next = Time.time + timer;
            }
    }

    private void OnDestroy()
    {
        if (killAllOnDestroy && mobsList.Count > 0)
            foreach (var o in mobsList)
                if (o && o.activeInHierarchy && o.GetComponent<Creature>())
                    o.GetComponent<Creature>().SetDamage(o.GetComponent<Creature>().HP_cur, 1f, true, null, false);
    }
}
