/*
 * Spawns mobs periodically in the same way as Spawner, but picks the prefab array from
 * GameManager's current location. With probability chanceToGenerateFromOtherLocation it picks one
 * of six locations at random instead. It spawns only while the player is within about 17.9 units,
 * places mobs outside its own CircleCollider2D, and applies MobUpper. Non-peaceful mobs are forced
 * into the Monster faction before they are registered with GameManager.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnerByLocation : MonoBehaviour {
    public GameObject[] mobsCatacombs;
    public GameObject[] mobsCrypt;
    public GameObject[] mobsPrison;
    public GameObject[] mobsGarden;
    public GameObject[] mobsHill;
    public GameObject[] mobsBorderlands;

    public Mob.MobUppers MobUpper;

    /// <summary>
    /// Probability, per spawn, of ignoring the current location.
    /// </summary>
    public float chanceToGenerateFromOtherLocation = 0.2f;
    public float timer;

    public float range;

    [Range(0f, 1f)]
    public float spawnChance;

    public int maxCreatures_OneTime;

    public int maxCreatures_All;

    public bool killAllOnDestroy;

    public LayerMask obstacles;
    
    private List<GameObject> mobsList;
    List<AIController> mobsFriendly;

    public float next = 10;

    int spawnedCount;

    Transform player;
    
    
    private void OnEnable()
    {
        mobsList = new List<GameObject>();
        mobsFriendly = new List<AIController>();
        next = Time.time + timer;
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

        if (maxCreatures_All > 0 && spawnedCount >= maxCreatures_All)
            return;

        // A value of 0 disables the concurrent cap. ClearList first removes dead or inactive mobs.
        if (maxCreatures_OneTime != 0 && mobsList.Count > 0)
        {
            ClearList();

            if (mobsList.Count >= maxCreatures_OneTime)
                return;
        }



        if (Time.time <= next || Random.value >= spawnChance)
            return;

        // The squared distance is compared, so 320 means about 17.9 units. The global limit of 35
        // counts GameManager.Instance.mobsGo.
        if ((transform.position - player.position).sqrMagnitude >= 320 || GameManager.Instance.mobsGo.Count >= 35)
            return;

        int i = 0; //защита от бесконечного цикла на случай, если окажется, что тут нет пространства для размещения мобов
        Vector3 rnd;

        // r moves candidates from the centre to just outside the spawner's own circle collider
        // (radius + 0.15). Without the collider, r stays 0.
        var r = 0f;
        if (GetComponent<CircleCollider2D>())
            r = GetComponent<CircleCollider2D>().radius+.15f;
        // Each candidate is pos + dir*r + rnd, checked with a 0.3 circle and a ray cast from the
        // collider edge along rnd. For example, r = 0.65 and rnd = (1,0) give pos + (1.65,0). The
        // fallback zero offset normalizes to zero, so it spawns at the centre.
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
        } while (Physics2D.OverlapCircle(transform.position + rnd.normalized * r + rnd, .3f, obstacles) || Physics2D.Raycast(transform.position + rnd.normalized*r, rnd, rnd.magnitude, obstacles));
        GameObject[] g;
        Locations location = GameManager.Instance.location;
        if(Random.value < chanceToGenerateFromOtherLocation)
        {
            //выбираем рандомную локу
            switch (Random.Range(0, 6))
            {
                case 0:
                    location = Locations.catacombs;
                    break;
                case 1:
                    location = Locations.crypt;
                    break;
                case 2:
                    location = Locations.prison;
                    break;
                case 3:
                    location = Locations.waterDung;
                    break;
                case 4:
                    location = Locations.tomb;
                    break;
                case 5:
                    location = Locations.ruins;
                    break;
            }
        }
        // Boss locations share their normal list. tomb uses mobsHill, waterDung uses mobsGarden
        // and ruins uses mobsBorderlands. Any other location falls back to mobsPrison.
        switch (location)
        {
            case Locations.catacombs:
            case Locations.catacombsBoss:
                g = new GameObject[mobsCatacombs.Length];
                mobsCatacombs.CopyTo(g,0);
                break;
            case Locations.crypt:
                g = new GameObject[mobsCrypt.Length];
                mobsCrypt.CopyTo(g, 0);
                break;
            case Locations.prison:
            case Locations.prisonBoss:
                g = new GameObject[mobsPrison.Length];
                mobsPrison.CopyTo(g, 0);
                break;
            case Locations.tomb:
                g = new GameObject[mobsHill.Length];
                mobsHill.CopyTo(g, 0);
                break;
            case Locations.waterDung:
            case Locations.waterDungBoss:
                g = new GameObject[mobsGarden.Length];
                mobsGarden.CopyTo(g, 0);
                break;
            case Locations.ruins:
                g = new GameObject[mobsBorderlands.Length];
                mobsBorderlands.CopyTo(g, 0);
                break;
            default:
                g = new GameObject[mobsPrison.Length];
                mobsPrison.CopyTo(g, 0);
                break;
        }

        // Uses the same point that passed the obstacle checks.
        var mobGo = Instantiate(g[Random.Range(0, g.Length)], transform.position + rnd.normalized * r + rnd, Quaternion.identity);
        mobGo.GetComponent<Mob>().HP_max *= 0.7f;

        mobsList.Add(mobGo);
        if (mobGo.GetComponent<Mob>().bloodParticle || mobGo.GetComponent<Mob>().bloodSlimeParticle)
            Destroy(Instantiate(mobGo.GetComponent<Mob>().bloodParticle ? mobGo.GetComponent<Mob>().bloodParticle : mobGo.GetComponent<Mob>().bloodSlimeParticle, transform.position, transform.rotation), 1);

        // MobUpper only fills in mobs whose own upper is normal; a prefab's own upper is kept.
        if (MobUpper != Mob.MobUppers.normal && mobGo.GetComponent<Mob>().upper == Mob.MobUppers.normal)
            mobGo.GetComponent<Mob>().upper = MobUpper;

        if (mobGo.GetComponent<Mob>().faction != c.Factions.Peaceful)
        {
            // Non-peaceful mobs become Monster whatever faction the prefab had. Peaceful ones are
            // ticked by this spawner's Update and FixedUpdate instead.
            mobGo.GetComponent<Mob>().faction = c.Factions.Monster;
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
                next = Time.time + timer;
            }
    }

    /// <summary>
    /// Each still-active spawned creature receives damage equal to its current HP.
    /// </summary>
    private void OnDestroy()
    {
        if (killAllOnDestroy && mobsList.Count > 0)
            foreach (var o in mobsList)
                if (o && o.activeInHierarchy && o.GetComponent<Creature>())
                    o.GetComponent<Creature>().SetDamage(o.GetComponent<Creature>().HP_cur, 1f, true, null, false);
    }
}
