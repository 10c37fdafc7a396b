/*
 * Runs a ghost boss fight. Start scales the boss's level, health and chest prices from saved prefs
 * and the player's gear, clears old orbs, plays a short camera intro, and then sets FightStarted.
 * Update and FixedUpdate do nothing until that flag is set. FixedUpdate either chases and attacks
 * the target or, once the shared timer circleOrbsTime has passed, fires one of three animation
 * triggers at random. The public methods UseSkill, InstanceExpl and ExplEffect push that timer
 * back or apply an effect, but this class never calls them itself.
 */
using System.Collections;
using UnityEngine;

public class BossAI_Ghost : BossAI {
    public enum skills { createCircleOrbs }

    [Header("Custom")]
    public Transform circleParent;
    public GameObject circleOrb;
    public float circleOrbsTimeActive = 8;
    public float circleOrbsTimeNext = 15;
    /// <summary>
    /// Game time after which FixedUpdate may roll for a skill. Start sets it 10 seconds after the
    /// intro ends.
    /// </summary>
    private float circleOrbsTime;
    private skills currentSkill;

    private IEnumerator Start()
    {
        _creature = GetComponent<Creature>();
        Debug.Log("21: creature is " + _creature.name);
        mob = (Mob)_creature;

        // The boss level is read from a saved counter and defaults to 0.
        _creature.lvl = FileBasedPrefs.GetInt("GhostBoss", 0);
        Debug.Log("24: creature is " + _creature.name);

        // Example: HP_max 100, lvl 2, saved real level 5 for the current character gives 100 +
        // 100*2/2 + 5*3 = 215.
        _creature.HP_max += _creature.HP_max * _creature.lvl/2 + FileBasedPrefs.GetInt("realLvl_" + FileBasedPrefs.GetInt("curChar", 0), 0) * 3;
        Debug.Log("27: gameManagerInstance is " + GameManager.Instance);
        Debug.Log("28: playerChar is " + GameManager.Instance.Player_Mine());

        // The weapon bonus is read after a short wait, so it uses whatever weapon the player holds
        // by then.
        yield return new WaitForSeconds(0.05f);

        if (GameManager.Instance.Player_Mine().Weapon)
        {
            _creature.HP_max += GameManager.Instance.Player_Mine().Weapon._damageMax * 6 + GameManager.Instance.Player_Mine().Damage * 6;
        }
        // Health is filled only after every bonus has been added, so the boss starts at full
        // health.
        _creature.HP_cur = _creature.HP_max;

        Container[] containers = FindObjectsOfType<Container>();
        if (containers.Length > 0)
        {
            foreach (Container c in containers)
            {
                // Each container's price rises 15% per boss level, with the level capped at 10. At
                // lvl 3 a price of 100 becomes 145; at lvl 12 it becomes 250.
                c.price += c.price * 0.15f * Mathf.Clamp(_creature.lvl, 0, 10);
            }
        }

        if (circleParent.childCount > 0)
        {
            // Children are destroyed from the last index down, removing orbs left over from an
            // earlier fight.
            for (int i = circleParent.childCount - 1; i >= 0; i--)
            {
                Destroy(circleParent.GetChild(i).gameObject);
            }
        }

        _creature.Init();
        targetPC = (PlayerController)GameManager.Instance.Player_Mine().ctrl;
        mob = this.GetComponent<Mob>();
        targetPC.playerTarget = mob;

        ActivateSpawners(false);
        // The camera is released from its controller and held 2 units below the boss for 1.6
        // seconds before control returns.
        CameraController.Instance.controled = false;
        CameraController.Instance.transform.position = transform.position - Vector3.up * 2;
        targetPC.Staing(0);
        UpdateStatsUI();

        yield return new WaitForSeconds(1.6f);
        CameraController.Instance.controled = true;

        yield return new WaitForSeconds(0.2f);
        targetPC.Staing(1);
        FightStarted = true;
        _target = targetPC.transform;
        archNext = Time.time + 1;

        circleOrbsTime = Time.time + 10;
    }

    private void Update()
    {
        if (!FightStarted) return;

        UpdateStatsUI();
        circleParent.position = this.transform.position;

        if (_creature.HP_cur <= 0)
        {
            OnDeath();
        }

        if (_target)
        {
            Rotate(_target.position - this.transform.position);
        }

        base.Update();
    }

    private void FixedUpdate()
    {
        if (!FightStarted) return;

        // These flags are re-armed on every physics step.
        oncePerUpdateMove = true;
        oncePerUpdateAI = true;

        CheckOtherTargets();

        // The boss skills or chases when the target is beyond attackDistance plus half of
        // attackRange (1 + 1/2 = 1.5 for both set to 1), or while the attack is on cooldown.
        // Otherwise it attacks.
        if (Vector2.Distance(transform.position, _target.position) > _creature.attackDistance + _creature.attackRange / 2f || Time.time < nextAttack)
        {
            if (Time.time > circleOrbsTime)
            {
                // Roughly 20% of rolls give Skill, 60% give Arch and 20% give Expl.
                float newRandom = Random.value;
                if (newRandom > 0.8f)
                {
                    anim.SetTrigger("Skill");
                }
                else if (newRandom > 0.2f)
                {
                    // Sets the arch count: below level 4 it is 3 above 60% health and 5 otherwise;
                    // from level 4 up it is 5 above 50% health and 7 otherwise.
                    if (_creature.lvl < 4)
                    {
                        if (_creature.HP_cur > 0.6f * _creature.HP_max)
                        {
                            multiArch = 3;
                        }
                        else
                        {
                            multiArch = 5;
                        }
                    }
                    else
                    {
                        if (_creature.HP_cur > 0.5f * _creature.HP_max)
                        {
                            multiArch = 5;
                        }
                        else
                        {
                            multiArch = 7;
                        }
                    }

                    anim.SetTrigger("Arch");
                }
                else
                {
                    anim.SetTrigger("Expl");
                }

                // A short retry window of 15 * 0.2 = 3 seconds. UseSkill and InstanceExpl replace
                // it with a longer one; the Arch branch does not.
                circleOrbsTime = Time.time + circleOrbsTimeNext * 0.2f;
            }

            // The boss stops closing in once it is within 2 units of the target.
            if (Vector2.Distance(transform.position, _target.position) > 2)
            {
                Move((_target.position - transform.position).normalized);
                return;
            }
        }
        else
        {
            Attack();
            nextAttack = Time.time + _creature.attackCD;
        }
    }

    public void InstanceExpl()
    {
        // With circleOrbsTimeNext at 15, the next skill comes 9 to 21 seconds later.
        circleOrbsTime = Time.time + circleOrbsTimeNext * Random.Range(0.6f, 1.4f);

        // The explosion is parented to the boss so it follows it, and it is removed after 2
        // seconds.
        GameObject newExpl = Instantiate(fireExpl, this.transform.position, Quaternion.identity);
        newExpl.transform.SetParent(this.transform);
        Destroy(newExpl, 2);
    }

    public void ExplEffect()
    {
        // Creatures of another faction within 4 units take attackDamage and are pushed 2 units
        // away. Containers in range are damaged whatever their faction.
        Collider2D[] entities = Physics2D.OverlapCircleAll(transform.position, 4);
        foreach (Collider2D e in entities)
        {
            if (e.GetComponent<Creature>() && e.GetComponent<Creature>().faction != _creature.faction)
            {
                e.GetComponent<Creature>().SetDamage(_creature.attackDamage);
                e.GetComponent<Controller>().PushMeFromPoint(myTransform.position, 2f);
            }
            else if (e.GetComponent<Container>())
            {
                e.GetComponent<Container>().SetDamage();
            }
        }

        Camera.main.GetComponent<CameraController>().Shake(0.8f, 0.12f);
    }

    public void UseSkill()
    {
        circleOrbsTime = Time.time + circleOrbsTimeNext * Random.Range(0.6f, 1.4f);

        SkillCircleOrbs();
    }

    private void SkillCircleOrbs()
    {
        if (circleParent.childCount > 0)
        {
            for (int i = circleParent.childCount - 1; i >= 0; i--)
            {
                Destroy(circleParent.GetChild(i).gameObject);
                // Destroy is deferred, so the old orb leaves the ring now.
                circleParent.GetChild(i).SetParent(null);
            }
        }

        // Four orbs sit 3 units from the boss at the four cardinal points, shifted +1 on z, each
        // with its own rotation.
        Instantiate(circleOrb, transform.position - new Vector3(0, 3, -1), Quaternion.Euler(0, -270, 0), circleParent);
        Instantiate(circleOrb, transform.position - new Vector3(3, 0, -1), Quaternion.Euler(0, -180, 0), circleParent);
        Instantiate(circleOrb, transform.position - new Vector3(0, -3, -1), Quaternion.Euler(0, -90, 0), circleParent);
        Instantiate(circleOrb, transform.position - new Vector3(-3, 0, -1), Quaternion.Euler(0, 0, 0), circleParent);

        // Below 40% health, four more orbs are added along the diagonals, each 2 units from the
        // boss.
        if (_creature.HP_cur < _creature.HP_max*0.4f)
        {
            Instantiate(circleOrb, transform.position - new Vector3(3, 3, -1).normalized * 2, Quaternion.Euler(45, -270, 0), circleParent);
            Instantiate(circleOrb, transform.position - new Vector3(3, -3, -1).normalized * 2, Quaternion.Euler(135, -180, 0), circleParent);
            Instantiate(circleOrb, transform.position - new Vector3(-3, -3, -1).normalized * 2, Quaternion.Euler(225, -90, 0), circleParent);
            Instantiate(circleOrb, transform.position - new Vector3(-3, 3, -1).normalized * 2, Quaternion.Euler(315, 0, 0), circleParent);
        }

        if (circleParent.childCount > 0)
        {
            // The old orbs were unparented above, so this loop touches only the new ones. Each
            // gets a blood effect, is marked inited and is destroyed after circleOrbsTimeActive
            // seconds.
            for (int i = circleParent.childCount - 1; i >= 0; i--)
            {
                Instantiate(_creature.bloodParticle, circleParent.GetChild(i).position, Quaternion.identity);
                circleParent.GetChild(i).GetComponent<ArrowController>().inited = true;
                Destroy(circleParent.GetChild(i).gameObject, circleOrbsTimeActive);
            }
        }
    }
}
