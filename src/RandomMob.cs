/*
 * Turns a placeholder into a mob. Init rolls chance and maps the floor name in next to a location.
 * Replace then instantiates a random prefab from that location's list at the placeholder's
 * position and rotation. The new AIController is levelled, optionally aimed at the player,
 * registered with GameManager, stripped of behaviours and scaled by the modifiers, and then the
 * placeholder destroys itself.
 */
using UnityEngine;

public class RandomMob : MonoBehaviour {
    /// <summary>
    /// Местоположение спавнера
    /// </summary>
	private c.MapTypes location;

    public System.Collections.Generic.List<GameObject> catacombsMobs;
    public System.Collections.Generic.List<GameObject> cryptMobs;
    public System.Collections.Generic.List<GameObject> prisonMobs;
    public System.Collections.Generic.List<GameObject> tombMobs;
    public System.Collections.Generic.List<GameObject> waterDungMobs;
    public System.Collections.Generic.List<GameObject> ruinsMobs;

    [Range(0f,1f)]
    public float chance = 1.0f;

    public float speedMovement_mod = 1.0f;
    public float speedAttack_mod = 1.0f;
    public float range_mod = 1.0f;
    /// <summary>
    /// Запрещает ходить
    /// </summary>
    [Space]
    public bool disableWalking;
    public bool disableMeleeCombat;
    public bool autoFindPlayer;

    public void Init()
    {
        //можно ли заспавниться
        if (Random.value > chance) {
            Destroy(gameObject);
            return;
        }

        // next must be set before Init; an unlisted value leaves location at its default enum
        // value.
        switch (next)
        {
            // Boss floor names fall through to the same location as their normal floor.
            case "floor_catacombs":
            case "floor_catacombsBoss":
                location = c.MapTypes.CATACOMBS;
                break;
            case "floor_crypt":
                location = c.MapTypes.CRYPT;
                break;

            case "floor_prison":
            case "floor_prisonBoss":
                location = c.MapTypes.PRISON;
                break;
            
            case "floor_tomb":
                location = c.MapTypes.TOMB;
                break;
            
            case "floor_waterDung":
            case "floor_waterDungBoss":
                location = c.MapTypes.WATERDUNG;
                break;

            case "floor_ruins":
                location = c.MapTypes.RUINs;
                break;
        }
        Replace();
    }
    [HideInInspector]
    public string next;

    /// <summary>
    /// Each location list must hold at least one prefab, and the prefab must carry AIController, or
    /// ai is null below.
    /// </summary>
    private void Replace()
    {
        AIController ai = null;
        switch (location)
        {
            case c.MapTypes.CATACOMBS:
                // Integer Random.Range excludes the upper bound, so the index runs from 0 to
                // Count-1.
                ai = Instantiate(catacombsMobs[Random.Range(0, catacombsMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.PRISON:
                ai = Instantiate(prisonMobs[Random.Range(0, prisonMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.CRYPT:
                ai = Instantiate(cryptMobs[Random.Range(0, cryptMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.TOMB:
                ai = Instantiate(tombMobs[Random.Range(0, tombMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.WATERDUNG:
                ai = Instantiate(waterDungMobs[Random.Range(0, waterDungMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
            case c.MapTypes.RUINs:
                ai = Instantiate(ruinsMobs[Random.Range(0, ruinsMobs.Count)], transform.position, transform.rotation).GetComponent<AIController>();
                break;
        }

        // The instance takes the placeholder's rotation. Only when that is identity does it get a
        // random facing around z, in whole degrees from 0 to 359.
        if (ai.transform.rotation == Quaternion.identity)
            ai.transform.rotation = Quaternion.Euler(0,0,Random.Range(0,360));

        ai.GetComponent<Creature>().lvl = Generation.GetRandomMobLvl();

        if (autoFindPlayer)
            ai._target = (GameManager.Instance.Player_Mine() ?? GameObject.FindGameObjectWithTag("Player").GetComponent<Character>())
                .transform;

        GameManager.Instance.AddMob(ai, true);
    
        if(disableWalking)
            ai.behaviorsList.Remove(AIController.BEHAVIORS.WALKABLE);

        if (disableMeleeCombat)
            ai.behaviorsList.Remove(AIController.BEHAVIORS.COMBAT_MELEE);

        ai.speed_move *= speedMovement_mod;
        // The cooldown is divided, so a larger mod means faster attacks: a mod of 2 turns a 1 s
        // cooldown into 0.5 s.
        ai._creature.attackCD /= speedAttack_mod;

        // range_mod scales aggro range, pursuit distance and the trigger circle together, so 1.5
        // turns a radius of 4 into 6.
        ai.agrRange *= range_mod;
        ai.pursuitDistance *= range_mod;
        ai.trigger.GetComponent<CircleCollider2D>().radius *= range_mod;

        Destroy(gameObject);
    }
}
