/*
 * Runs a pumpkin-headed boss that starts in a defensive phase and switches to the phase in
 * BossType once its health falls below 65%. Start scales level, health, spike damage and container
 * prices, then either starts the fight at once when isHero is set, or waits for StartFight after
 * locking the player onto this mob. FixedUpdate picks one action per physics step from the angle
 * and squared distance to _target: melee, spikes, pumpkin spawns, crossbow shots or Hunter kiting.
 * Most actions only set animator triggers; the public methods below create arrows, spikes and
 * pumpkins and toggle the hand colliders. Spawned pumpkins are ticked from both Update and
 * FixedUpdate through the shared pumpkins list.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public class BossAI_M_PumpkinHead : BossAI
{
    [Header("PumpkinHead")]
    public Phases phase;

    public CircleCollider2D rightHandCollider;

    public CircleCollider2D leftHandCollider;

    public BoxCollider2D rightHandCollider_Box;

    public BoxCollider2D leftHandCollider_Box;

    public GameObject leftKillerHand;

    public GameObject leftDefHand;

    /// <summary>
    /// Phase entered on the phase change; only Killer and Hunter get their own creatureID and
    /// attack branches below.
    /// </summary>
    public Phases BossType = Phases.Killer;

    public GameObject pumpkinPrefab;

    public GameObject[] Spikes;

    public GameObject particleLoop;

    public GameObject crossbowOnBack;

    public GameObject crossbowInHand;

    /// <summary>
    /// Time after which the Hunter may switch between backing away and closing in; each switch
    /// pushes it 3 seconds ahead.
    /// </summary>
    private float hunterNextChangeDirection;

    /// <summary>
    /// Earliest time of the next Hunter dash back.
    /// </summary>
    private float dushNext;

    /// <summary>
    /// True while the Hunter is retreating; kept across frames so a retreat runs for a while
    /// instead of flipping every step.
    /// </summary>
    private bool hunterBackMove;

    public enum Phases { _Def, Killer, Hunter, Wizard }

    /// <summary>
    /// Spawn points for SpawnPumpkins; each point gets up to maxPumps tries per call.
    /// </summary>
    public Vector2[] pumpksPositions = new Vector2[4];

    /// <summary>
    /// Pumpkins spawned by this boss that it ticks itself; destroyed or inactive entries are
    /// dropped on the next tick.
    /// </summary>
    private System.Collections.Generic.List<AIController> pumpkins = new List<AIController>();

    /// <summary>
    /// Tries per spawn point, set from current health each time SpawnPumpkins runs.
    /// </summary>
    private int maxPumps = 1;

    private bool showDebug;

    /// <summary>
    /// Clears FightStarted before base.Start so the AI stays idle until the fight begins, unless
    /// the isHero branch below sets it again.
    /// </summary>
    private void Start()
    {
        FightStarted = false;
        base.Start();

        if(isHero)
        {
            // Level grows by one for every 3 dungeon levels past 5.
            _creature.lvl = 1 + (GameManager.Instance.curDungLvl - 5) / 3;
        }
        else
        {
            // GetInt returns an int, so this is integer division: a depth of 7 gives level 2.
            _creature.lvl = PlayerPrefs.GetInt("curDeep", 1) / 3;
            var containers = GameObject.FindObjectsOfType<Container>();
            if (containers.Length > 0)
            {
                foreach (var container in containers)
                {
                    // Each level adds 15% of the price, capped at 10 levels; at level 2 a price of
                    // 100 becomes 130.
                    container.price +=  container.price * 0.15f * Mathf.Clamp(_creature.lvl, 0, 10);
                }
            }
        }
        
        foreach(var spike in GetComponentsInChildren<TrapSpikesTrigger>())
        {
            // At level 2 each spike's damage is multiplied by 2.1.
            spike.damage *= 1 + 0.55f * _creature.lvl;
        }

        // Adds a fifth of base health per level plus twice the saved level of the current
        // character: base 100 at level 2 with saved level 5 gives 100 + 40 + 10 = 150.
        _creature.HP_max += _creature.HP_max * _creature.lvl / 5 + (FileBasedPrefs.GetInt($"realLvl_{FileBasedPrefs.GetInt("curChar", 0)}", 0) * 2);
        // Requires an object tagged Player with a Character component; the boss also gains six
        // times the weapon's max damage plus six times the character's damage.
        if (GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().Weapon)
        {
            _creature.HP_max += GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().Weapon._damageMax * 6f + GameObject.FindGameObjectWithTag("Player").GetComponent<Character>().Damage * 6f;
        }
        // Health is filled only after all scaling so the boss starts at full health, and Init runs
        // on the final values.
        _creature.HP_cur = _creature.HP_max;
        _creature.Init();

        mob = this.GetComponent<Mob>();

        // First spawn or spike attack can happen no sooner than 15 seconds after start.
        nextSpawn = Time.time + 15f;

        anim.SetFloat("animSpeed", animSpeed);

        // Hand colliders and the killer hand start off; the Enable and Disable methods below
        // switch them on only for the length of an attack.
        DisableRightHand();
        DisableRightHand_Box();
        DisableLeftKillerHand_Go();

        if (isHero)
        {
            anim.SetTrigger("changePhase_Killer");
            phase = BossType;
            FightStarted = true;
        }
        else
        {
            // Outside the isHero case the player is pointed at this mob and the boss music starts;
            // the fight itself begins only through StartFight.
            targetPC = GameObject.FindObjectOfType<PlayerController>();
            targetPC.playerTarget = mob;
            MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);
        }
    }

    private void FixedUpdate()
    {
        // Does nothing until the fight starts or while movement is blocked.
        if (!FightStarted || !canMove)
        {
            return;
        }

        if (!isHero && pumpkins.Count > 0)
        {
            // Walks backwards so RemoveAt does not shift entries that have not been visited yet.
            for (int i = pumpkins.Count - 1; i >= 0; i-- )
            {
                if (null != pumpkins[i] && pumpkins[i].gameObject.activeInHierarchy)
                {
                    pumpkins[i].FixedUpdateTick();
                }
                else
                {
                    pumpkins.RemoveAt(i);
                }
            }
        }

        // A boss targeting itself counts as having no target, so CheckOtherTargets can pick a new
        // one.
        if (_target == myTransform)
        {
            _target = null;
        }
        CheckOtherTargets();

        anim.SetBool("Move", false);

        if (!_target)
        {
            anim.SetBool("rotate", false);
            if (showDebug)
                Debug.Log("stop because Target is null");
            return;
        }

        float sqrDistanceToTarget = (_target.position - transform.position).sqrMagnitude;
        // The boss faces along -up, so 0 means the target is straight ahead; RotateToTarget uses
        // the same convention through Atan2(x, -y).
        float angleToTarget = Vector2.SignedAngle(_target.position - transform.position, -transform.up);
        bool obstAtTarget = ObstacleToTarget(_target.position);

        // A target more than 35 degrees off with a clear line stops the body; the code below still
        // runs, so the boss can turn or attack in the same step.
        if (Mathf.Abs(angleToTarget) > 35 && !obstAtTarget)
        {
            if (showDebug)
                Debug.Log("stop because Angle");
            if (_ai)
                _ai.enableRotation = false;
            rigid.velocity = Vector2.zero;
        }

        // A staing value of zero holds the boss in place; the attack branches below set it through
        // Staing(0f).
        if (staing == 0)
        {
            if (showDebug)
                Debug.Log("stop because Staing");
            rigid.velocity = Vector2.zero;
            return;
        }

        if (!obstAtTarget)
            RotateToTarget();

        anim.SetBool("rotate", Mathf.Abs(angleToTarget) > 35);
        anim.SetFloat("angle", angleToTarget);

        // change phase
        if (!isHero && phase == Phases._Def && _creature.HP_cur < _creature.HP_max * 0.65f)
        {
            anim.SetTrigger("changePhase_Killer");
            phase = BossType;
            speed_mod = 1.2f;
            nextAttack = Time.time + 5;
            nextSpawn = Time.time + 12f;
            _creature.attackCD *= 0.8f;
            switch(phase)
            {
                case Phases.Killer:
                    _creature.creatureID = "pumpkin_head_killer";
                    break;
                case Phases.Hunter:
                    _creature.creatureID = "pumpkin_head_hunter";
                    break;
            }
            return;
        }

        // try spawn pumpkins
        if (!isHero &&  pumpkins.Count < 3 && Time.time > nextSpawn && Random.value < 0.3f)
        {
            // Killer prefers spikes 80% of the time; every other phase, and Killer's other 20%,
            // summon pumpkins.
            if (phase == Phases.Killer && Random.value < 0.8f)
            {
                anim.SetTrigger("atckSpikes");
                speed_mod = 1.25f;
            }
            else
            {
                speed_mod = 1f;
                anim.SetTrigger("pumpkins");
            }
            nextSpawn = Time.time + 20f;
        }
        else if (Mathf.Abs(angleToTarget) < 40 && !obstAtTarget)
        {
            // A squared distance of 2.6 is about 1.6 units, the melee range when facing the
            // target.
            if (sqrDistanceToTarget < 2.6f)
            {
                if (Time.time > nextAttack)
                {
                    Staing(0f);
                    
                    // Killer odds: 30% Str2, 28% Str, 21% Kick, 21% Shake. Other phases: 40% Str,
                    // 30% Kick, 30% Shake.
                    if (phase == Phases.Killer && Random.value < 0.3f)
                    {
                        anim.SetTrigger("atckStr2");    
                    }
                    else
                    if (Random.value < 0.4f)
                    {
                        anim.SetTrigger("atckStr");
                    }
                    else
                    if (Random.value < 0.5f)
                    {
                        anim.SetTrigger("atckKick");
                    }
                    else
                    {
                        anim.SetTrigger("atckShake");
                    }
                    nextAttack = Time.time + 1.5f * _creature.attackCD;
                }
                else
                if (angleToTarget < 90 && phase == Phases.Hunter && Time.time > dushNext &&
                    !ObstacleToTarget(myTransform.position + myTransform.up * 3) && 
                    !Physics2D.OverlapCircle(myTransform.position, 1.3f, obstaclesLayer))
                {
                    Staing(0f);
                    dushNext = Time.time + 3f;
                    if (Random.value < 0.3f)
                        anim.SetTrigger("dushBackArch");
                    else
                        anim.SetTrigger("dushBack");
                }
                else
                if (phase == Phases.Hunter)
                {
                    speed_mod = 0.7f;
                    MoveTo(myTransform.position + myTransform.up);
                    anim.SetBool("Move", true);
                }
            }
            else
            if (phase == Phases.Hunter && sqrDistanceToTarget < 5f && Time.time > nextAttack && 
                !ObstacleToTarget(myTransform.position - myTransform.up * 2) && Random.value < 0.1f)
            {
                Staing(0f);
                // The rigidbody type is switched to 2 before the attack animation plays.
                ChangeRigidType(2);
                anim.SetTrigger("atckKus");
                nextAttack = Time.time + 3 * _creature.attackCD;
            }
            else
            if (phase == Phases.Hunter && sqrDistanceToTarget < 10f && Time.time > nextAttack && 
                !ObstacleToTarget(myTransform.position - myTransform.up * 2) && Random.value < 0.1f)
            {
                Staing(0f);
                ChangeRigidType(2);
                anim.SetTrigger("atckFire");
                nextAttack = Time.time + 4 * _creature.attackCD;
            }
            else if (phase == Phases.Hunter && sqrDistanceToTarget > 5f &&
                Time.time > nextAttack && !ObstacleToTarget(myTransform.position + myTransform.up))
            {
                // This branch only runs under 40 degrees, so the second window is in practice 35
                // to 40 degrees.
                if(Random.value < 0.1f && ((Mathf.Abs(angleToTarget) < 20) || (Mathf.Abs(angleToTarget) > 35 && Mathf.Abs(angleToTarget) < 45)))
                {
                    Staing(0f);
                    anim.SetTrigger("atckArchMulti");
                    nextAttack = Time.time + 2 * _creature.attackCD;
                }
                else
                if (Mathf.Abs(angleToTarget) < 15)
                {
                    // A tight angle under 15 degrees fires a single bolt; 30% of these throw the
                    // knife from ArchEvent_Pumpkin instead.
                    Staing(0f);
                    if (Random.value < 0.3f)
                        anim.SetTrigger("atckArchPumpk");
                    else
                        anim.SetTrigger("atckArch");
                    nextAttack = Time.time + _creature.attackCD;
                }
                else
                {
                    RotateToTarget();
                }
                
            }
            else
            if (_creature.HP_cur < (_creature.HP_max * 0.75f) && Mathf.Abs(angleToTarget) < 10 &&
                Time.time > nextAttack && sqrDistanceToTarget > 3 && (!isHero || !obstAtTarget))
            {
                // The else binds to this if, not to the switch: a Killer gets atckDist2 on a 40%
                // roll; Hunter or Wizard winning that roll play nothing; otherwise every phase but
                // Hunter plays atckDist. nextAttack is set in every case.
                if (phase != Phases._Def && Random.value < 0.4f)
                    switch (phase)
                    {
                        case Phases.Killer:
                            anim.SetTrigger("atckDist2");
                            speed_mod = 1.25f;
                            break;
                    }
                else
                if (phase != Phases.Hunter)
                {
                    anim.SetTrigger("atckDist");
                    speed_mod = 1f;
                }
                nextAttack = Time.time + 2 * _creature.attackCD;
            }
            else
            if (phase == Phases.Hunter)
            {
                if (sqrDistanceToTarget < 15 && !ObstacleToTarget(myTransform.position + myTransform.up * 2) &&
                    (hunterBackMove || Time.time > hunterNextChangeDirection))
                {
                    // The 3-second timer starts only when the retreat begins, so the retreat runs
                    // at least that long before closing in is allowed again.
                    if (!hunterBackMove)
                    {
                        hunterBackMove = true;
                        hunterNextChangeDirection = Time.time + 3;
                    }
                    speed_mod = 0.7f;
                    MoveTo(myTransform.position + myTransform.up);
                    anim.SetBool("Move", true);
                    if (showDebug) Debug.DrawLine(myTransform.position, myTransform.position + myTransform.up * 2, Color.yellow);
                }
                else if (sqrDistanceToTarget > 35 || 
                    (sqrDistanceToTarget > 9 && (!hunterBackMove || Time.time > hunterNextChangeDirection)))
                {
                    if (hunterBackMove)
                    {
                        hunterBackMove = false;
                        hunterNextChangeDirection = Time.time + 3;
                    }
                    speed_mod = 1;
                    MoveMain(_target.position, sqrDistanceToTarget);
                    anim.SetBool("Move", true);
                    if (showDebug) Debug.DrawLine(myTransform.position, _target.position, Color.green);
                }
                else if (!ObstacleToTarget(myTransform.position + myTransform.right * 2))
                {
                    speed_mod = 0.6f;
                    MoveTo(myTransform.position + myTransform.right);
                    anim.SetBool("Move", true);
                    if (showDebug) Debug.DrawLine(myTransform.position, myTransform.position + myTransform.right * 2, Color.red);
                }
                else if (!ObstacleToTarget(myTransform.position - myTransform.right * 2))
                {
                    speed_mod = 0.6f;
                    MoveTo(myTransform.position - myTransform.right);
                    anim.SetBool("Move", true);
                    if (showDebug) Debug.DrawLine(myTransform.position, myTransform.position - myTransform.right * 2, Color.red);
                }
                else
                if (isHero)
                {
                    anim.SetBool("Move", true);
                    MoveMain(_target.position, sqrDistanceToTarget, true);
                }
                else
                {
                    rigid.velocity = Vector2.zero;
                    anim.SetBool("Move", false);
                    if (showDebug) Debug.DrawLine(myTransform.position - myTransform.right, myTransform.position + myTransform.right, Color.red);
                    if (showDebug) Debug.DrawLine(myTransform.position - myTransform.up, myTransform.position + myTransform.up, Color.red);
                }
            }
            else
            {
                anim.SetBool("Move", true);
                MoveMain(_target.position, sqrDistanceToTarget, isHero && obstAtTarget);
            }
        } 
        else
        if (!obstAtTarget)
        {
            if (sqrDistanceToTarget < 2 && Time.time > nextAttack)
            {
                // As above, the else belongs to the if: Killer spins on a 30% roll, Hunter or
                // Wizard do nothing on that roll, and every other case kicks.
                if (phase != Phases._Def && Random.value < 0.3f)
                    switch (phase)
                    {
                        case Phases.Killer:
                            speed_mod = 1.25f;
                            anim.SetTrigger("atck360");
                            break;
                    }
                else
                {
                    speed_mod = 1f;
                    anim.SetTrigger("atckKick");
                }
                nextAttack = Time.time + _creature.attackCD;
            }
        }
        else
        {
            if (showDebug) Debug.Log("try MoveMain to Target");
            anim.SetBool("Move", true);
            MoveMain(_target.position, sqrDistanceToTarget, obstAtTarget && isHero);
        }

        UpdateAnimator();
    }

    private void Update()
    {
        // Pumpkins get their per-frame tick here and their physics tick in FixedUpdate; both loops
        // drop dead entries.
        UpdateStatsUI();

        if (pumpkins.Count > 0)
        {
            for (int i = pumpkins.Count - 1; i >= 0; i--)
            {
                if (null != pumpkins[i] && pumpkins[i].gameObject.activeInHierarchy)
                {
                    pumpkins[i].UpdateTick();
                }
                else
                {
                    pumpkins.RemoveAt(i);
                }
            }
        }

        base.Update();
    }
    public void StartFight()
    {
        FightStarted = true;
    }
    public void SFX_Scream()
    {
        SFXController.Instance.PlaySFX(_creature.ExplosionSound, transform.position);
    }
    public void SFX_Store()
    {
        SFXController.Instance.PlaySFX(_creature.ShieldHit, transform.position);
    }

    /// <summary>
    /// Fires a crossbow bolt along the hand's right axis. Damage grows 10% of base per level from
    /// half: at level 3 it is 0.8 × Damage before attackDamageMod.
    /// </summary>
    public void ArchEvent()
    {
        Vector2 pos;
        float damage = (_creature.Damage * (0.5f + 0.1f * _creature.lvl));

        pos = crossbowInHand.transform.position;

        (Controller.photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGo.name, pos, Quaternion.identity) :
            GameObject.Instantiate(arrowGo, pos, Quaternion.identity)).
            GetComponent<ArrowController>().Init(crossbowInHand.transform.right, _creature.faction, damage * attackDamageMod,
            attackStunningMod, 1, 1f, 1f, 0f, 1, SFXController.Instance, true, this, null);
    }

    /// <summary>
    /// Throws a knife from one unit in front of the boss, straight ahead along -up, for twice the
    /// bolt damage.
    /// </summary>
    public void ArchEvent_Pumpkin()
    {
        Vector2 pos;
        float damage = (_creature.Damage * (0.5f + 0.1f * _creature.lvl));

        pos = myTransform.position - myTransform.up;

        (Controller.photonArrowSpawn ? PhotonNetwork.Instantiate(arrowGoKnive.name, pos, Quaternion.identity) :
            GameObject.Instantiate(arrowGoKnive, pos, Quaternion.identity)).
            GetComponent<ArrowController>().Init(-myTransform.up, _creature.faction, damage * attackDamageMod * 2,
            attackStunningMod, 1, 1f, 1f, 0f, 1, SFXController.Instance, true, this, null);
    }

    protected void RotateToTarget()
    {
        // Never rotates while the game is paused or the boss is held by staing; negative staing is
        // also skipped below.
        if (Time.timeScale == 0 || staing == 0) return;

        if (_target && staing > 0)
        {
            Vector2 direction = (_target.position - myTransform.position).normalized;
            float rotateAngle = Mathf.Atan2(direction.x, -direction.y) * Mathf.Rad2Deg;

            // The turn is a partial Slerp each call, so a higher staing or speed_rotate closes the
            // angle faster.
            myTransform.rotation = Quaternion.Slerp(myTransform.rotation,
                Quaternion.AngleAxis(rotateAngle, Vector3.forward) ,
                staing * speed_rotate * 0.015f);
        }
    }

    public void SpawnPumpkins()
    {
        // Tries per point: 1 above 75% health, 2 above 40%, 3 below that.
        maxPumps = _creature.HP_cur > (0.75f * _creature.HP_max) ? 1 :
            _creature.HP_cur > (0.4f * _creature.HP_max) ? 2 : 3;

        foreach (var item in pumpksPositions)
        {
            // Each try succeeds 30% of the time, so at low health 4 points × 3 tries average about
            // 3.6 pumpkins; this loop does not check the cap of 3 used in FixedUpdate.
            for (int i = 0; i < maxPumps; i++)
            {
                if (Random.value < 0.3f)
                {
                    Vector2 randVect = new Vector2(Random.Range(-0.6f, 0.6f), Random.Range(-0.6f, 0.6f));
                    pumpkins.Add(GameObject.Instantiate(pumpkinPrefab, item + randVect, Quaternion.identity).GetComponent<AIController>());
                    GameObject.Destroy(GameObject.Instantiate(_creature.bloodParticle, item + randVect, Quaternion.identity), 2f);
                    // The new pumpkin takes over the boss's current target right away.
                    pumpkins[pumpkins.Count - 1]._target = _target;
                }
            }
        }

        SFXController.Instance.PlaySFX(_creature.ExplosionSound, transform.position);
    }

    public void GenerateSpikes()
    {
        StartCoroutine(GenerateSpikesCoroutine());
    }

    /// <summary>
    /// Five rounds 0.4 seconds apart; each round places a spike within 1 unit of the target 60% of
    /// the time and skips it if no target is set.
    /// </summary>
    IEnumerator GenerateSpikesCoroutine()
    {
        Vector2 pointVect;
        for (int i = 0; i < 5; i++)
        {
            if (Random.value < 0.6f && _target)
            {
                pointVect = _target.position;
                pointVect.x += Random.Range(-1f, 1f);
                pointVect.y += Random.Range(-1f, 1f);
                InstantiateSpike(pointVect);
            }
            yield return new WaitForSeconds(0.4f);
        }
    }

    void InstantiateSpike(Vector2 position)
    {
        StartCoroutine(InstantiateSpikeCoroutine(position));
    }
    IEnumerator InstantiateSpikeCoroutine(Vector2 position)
    {
        // Spikes close to the boss (within about 1.7 units) come after a 0.5-second warning,
        // others after 1 second; the warning effect lasts exactly that long.
        float delay = (position - (Vector2)transform.position).sqrMagnitude < 3f ? 0.5f : 1f;
        GameObject.Destroy(GameObject.Instantiate(particleLoop, position, Quaternion.identity), delay);
        yield return new WaitForSeconds(delay);
        ShakeScene(0.45f);
        GameObject.Destroy(GameObject.Instantiate(_creature.bloodParticle, position, Quaternion.identity), 1f);
        // A random spike prefab with a random whole-degree rotation, removed after 1 second.
        GameObject.Destroy(
            GameObject.Instantiate(Spikes[Random.Range(0, Spikes.Length)],
            position, Quaternion.Euler(0, 0, Random.Range(0, 360)))
            , 1f);
        yield return new WaitForSeconds(1f);
        // A second burst of particles marks the spike leaving.
        GameObject.Destroy(GameObject.Instantiate(_creature.bloodParticle, position, Quaternion.identity), 1f);
    }

    /// <summary>
    /// Swaps the defensive left hand for the killer hand; DisableLeftKillerHand_Go swaps them back.
    /// </summary>
    public void EnableLeftKillerHand_Go()
    {
        leftKillerHand.SetActive(true);
        leftDefHand.SetActive(false);
        SFXController.Instance.PlaySFX(_creature.ExplosionSound, transform.position);
    }

    /// <summary>
    /// Removes the crossbow model from the back; safe to call twice because a destroyed object
    /// tests false.
    /// </summary>
    public void DisableBackCrossbowHunter_Go()
    {
        if(crossbowOnBack)
        {
            Destroy(crossbowOnBack);
        }
    }
    
    public void DisableLeftKillerHand_Go()
    {
        leftKillerHand.SetActive(false);
        leftDefHand.SetActive(true);
    }

    /// <summary>
    /// The right-hand circle collider must be assigned; the left one is optional.
    /// </summary>
    public void EnableRightHand()
    {
        rightHandCollider.enabled = true;

        if (leftHandCollider)
        {
            leftHandCollider.enabled = true;
        }
    }

    public void DisableRightHand()
    {
        rightHandCollider.enabled = false;

        if (leftHandCollider)
        {
            leftHandCollider.enabled = false;
        }
    }

    /// <summary>
    /// Box colliders are switched per side and are optional, so a missing one is skipped.
    /// </summary>
    public void EnableRightHand_Box_L()
    {
        if (leftHandCollider_Box)
        {
            leftHandCollider_Box.enabled = true;
        }
    }

    public void EnableRightHand_Box()
    {
        if (rightHandCollider_Box)
        {
            rightHandCollider_Box.enabled = true;
        }
    }

    public void DisableRightHand_Box_L()
    {
        if (leftHandCollider_Box)
        {
            leftHandCollider_Box.enabled = false;
        }
    }

    public void DisableRightHand_Box()
    {
        if (rightHandCollider_Box)
        {
            rightHandCollider_Box.enabled = false;
        }
    }
}
