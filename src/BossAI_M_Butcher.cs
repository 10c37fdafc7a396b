/*
 * Drives a melee boss that reads its target's squared distance and facing angle each physics step
 * and then chooses among a ranged attack, approaching, sidestepping, a close attack, backing off
 * or standing still. The choice depends on timers held in fields: nextAttack, nextLongAttack,
 * nextBackMove and nextSideMove. Start leaves staing at 0, which freezes movement until InitFinish
 * sets it to 1. Attack triggers start animations, and ChangeWeaponState and the ChangeState_Coll
 * methods switch the blade and axe hit colliders on and off.
 */
using Pathfinding;
using UnityEngine;

public class BossAI_M_Butcher : BossAI
{
    private bool secondPhase;

    /// <summary>
    /// Compared with Time.time, so no ranged attack starts in the first 10 seconds of play.
    /// </summary>
    private float nextLongAttack=10f;

    private bool backMove;
    private float nextBackMove;
    /// <summary>
    /// Down means no sidestep is chosen and the boss holds still sideways.
    /// </summary>
    private GlobalDirection sideMove=GlobalDirection.Down;

    private float nextSideMove;

    private bool _debug=true;

    // ---------------------- Main Logic -------------------
    #region WeaponCollider
    public Collider2D collShaft_blade,
        collShaft_axe1, 
        collShaft_axe2, 
        collBlade, 
        collAxe1, 
        collAxe2;
    #endregion

    [Header("Butcher")]
    public Transform legsRoot;

    private void Start()
    {
        base.Start();

        // Integer division: a hero at curDungLvl 11 gets 1 + 6/3 = 3, and a curDeep of 7 gives 7/3
        // = 2 (the default of 1 gives 0).
        if (isHero)
        {
            _creature.lvl = 1 + (GameManager.Instance.curDungLvl - 5) / 3;
        }
        else
        {
            _creature.lvl = PlayerPrefs.GetInt("curDeep",1)/3;
            var cons = FindObjectsOfType<Container>();
            if (cons.Length > 0)
            {
                foreach (var con in cons)
                {
                    // Each level adds 15% of the price, capped at level 10: level 4 raises 100 to
                    // 160, and the most it can add is +150%.
                    con.price += con.price * 0.15f * Mathf.Clamp(_creature.lvl, 0, 10);
                }
            }
        }

        _creature.Init();

        mob = GetComponent<Mob>();

        nextSpawn = Time.time + 15f;

        anim.SetFloat("animSpeed", animSpeed);

        // With staing at 0, FixedUpdate zeroes velocity and returns, even for a hero whose fight
        // has started, until InitFinish sets it to 1.
        staing = 0;
        
        ChangeWeaponState(0);

        if (isHero)
        {
            FightStarted = true;
            return;
        }

        targetPC = FindObjectOfType<PlayerController>();
        // Points the player's targeting at this boss's Mob.
        targetPC.playerTarget = mob;
        MusicController.Instance.ChangeState(MusicController.MUSIC_STATE.BOSS);
    }

    void FixedUpdate()
    {
        if (!FightStarted)
            return;

        CheckOtherTargets();

        if (_target == null)
        {
            rigid.velocity = Vector2.zero;
            anim.SetFloat("MoveSpeed", 0f, 0.1f, Time.deltaTime);
            legsRoot.localRotation = Quaternion.identity;
            return;
        }

        // Squared distance, so every threshold below is a squared value: 5 is about 2.24 units, 24
        // about 4.9 and 3 about 1.73.
        var distance = (_target.position - myTransform.position).sqrMagnitude;
        // Absolute angle, from 0 to 180, between the direction to the target and the boss's right
        // axis, which serves as its facing.
        var angle = Mathf.Abs(Vector2.SignedAngle(_target.position-myTransform.position,transform.right));
        
        if (staing == 0)
        {
            rigid.velocity = Vector2.zero;
            anim.SetFloat("MoveSpeed", 0f, 0.1f, Time.deltaTime);
            legsRoot.localRotation = Quaternion.identity;
            return;
        }
        
        var movementDirection = _ai != null ? (Vector2)((IAstarAI) _ai).velocity : Vector2.zero;

        #region Attack
        // A ranged attack is chosen when the target is beyond about 2.24 units, or at any range
        // once HP drops below 35%, provided it is within about 4.9 units and both cooldowns have
        // run out.
        if (distance > 5 || _creature.HP_persent < 35)
        {
            if (distance < 24f && Time.time>nextAttack && Time.time>nextLongAttack)
            {
                AttackFirstPhase_Long(distance, angle);
                return;
            }
        }

        // Beyond about 1.73 units the boss moves instead of attacking, unless the target is within
        // about 2.65 units and the attack cooldown is still running; in that case control falls
        // through to the back-off logic.
        if (distance > 3f)
        {
            if (distance > 7f || Time.time>nextAttack)
            {
                if (angle < 50)
                {
                    // A back-off blocks approaching until its 2-second window ends.
                    if(!backMove || Time.time>nextBackMove)
                    {
                        speed_mod = 1f;
                        anim.SetFloat("animSpeed_move", speed_mod,0.15f,Time.deltaTime);
                        
                        if (backMove)
                        {
                            backMove = false;
                            // Clearing backMove starts a 2-second wait before another back-off can
                            // begin.
                            nextBackMove = Time.time + 2f;
                        }

                        anim.SetFloat("MoveSpeed", 1f, 0.15f, Time.deltaTime);
                        if (_debug)
                            Debug.DrawLine(myTransform.position, myTransform.position + myTransform.right,
                                Color.green);
                    
                        RotateToTarget(GlobalDirection.Right);
                        MoveMain(_target.position,distance);
                        RotateLegs(movementDirection);
                        return;
                    }
                }
                
                if (_debug)
                {
                    Debug.DrawLine(myTransform.position, myTransform.position - myTransform.up,
                        Color.red);
                    Debug.DrawLine(myTransform.position, myTransform.position + myTransform.up,
                        Color.red);
                }

                // When facing more than 50 degrees away, or still backing off, the boss strafes at
                // half speed while turning toward the target.
                speed_mod = 0.5f;
                anim.SetFloat("animSpeed_move", speed_mod,0.15f,Time.deltaTime);
                if (Time.time > nextSideMove)
                {
                    // Up to five random sides are tested by checking for an obstacle 2 units to
                    // that side; on the sixth pass the boss gives up and stays put at full speed.
                    var i = 0;
                    Vector3 p1, p2;
                    do
                    {
                        sideMove = Random.value > 0.5f ? GlobalDirection.Right : GlobalDirection.Left;
                        i++;
                        if (i > 5)
                        {
                            speed_mod = 1f;
                            anim.SetFloat("animSpeed_move", speed_mod,0.15f,Time.deltaTime);
                            sideMove = GlobalDirection.Down;
                            break;
                        }

                        p1 = myTransform.position;
                        p2 = sideMove == GlobalDirection.Right ? myTransform.up : -myTransform.up;
                    }while (ObstacleToTarget(p1 + p2*2f,true));
                    
                    // The chosen side, or Down, is kept for 4 seconds before it is picked again.
                    nextSideMove = Time.time + 4f;
                }

                if (sideMove != GlobalDirection.Down)
                {
                    MoveMain(
                        myTransform.position + (sideMove == GlobalDirection.Right ? myTransform.up : -myTransform.up),
                        distance);
                    RotateLegs(movementDirection);
                }
                
                anim.SetFloat("MoveSpeed", rigid.velocity.magnitude, 0.1f, Time.deltaTime);

                RotateToTarget(GlobalDirection.Right);
                return;
            }
        }

        // Reaching here with the cooldown over means the target is within about 1.73 units.
        if (Time.time > nextAttack)
        {
            anim.SetFloat("MoveSpeed", rigid.velocity.magnitude, 0.1f, Time.deltaTime);
            AttackFirstPhase(distance, angle);
        }
        #endregion
        else if(backMove || Time.time>nextBackMove)
        {
            speed_mod = 0.75f;
            anim.SetFloat("animSpeed_move", speed_mod,0.15f,Time.deltaTime);
            if (!backMove)
            {
                backMove = true;
                // Sets the 2-second window during which the approach branch cannot interrupt.
                nextBackMove = Time.time + 2f;
            }

            anim.SetFloat("MoveSpeed", -1f, 0.15f, Time.deltaTime);
            if (_debug)
                Debug.DrawLine(myTransform.position, myTransform.position - myTransform.right,
                    Color.yellow);
            RotateToTarget(GlobalDirection.Right);
            MoveMain(myTransform.position - myTransform.right, distance);
            legsRoot.localRotation = Quaternion.identity;
        }
        else
        {
            if (_debug)
            {
                Debug.DrawLine(myTransform.position, myTransform.position - myTransform.up / 2f, Color.red);
                Debug.DrawLine(myTransform.position, myTransform.position + myTransform.up / 2f, Color.red);
                Debug.DrawLine(myTransform.position, myTransform.position - myTransform.right / 2f, Color.red);
                Debug.DrawLine(myTransform.position, myTransform.position + myTransform.right / 2f, Color.red);
            }

            anim.SetFloat("MoveSpeed", 0, 0.1f, Time.deltaTime);
        }
    }

    private void Update()
    {
        UpdateStatsUI();
        base.Update();
    }

    public void ArchEvent_3()
    {
        // Sets multiArch from health: 1 at full HP, 3 at 80%, 5 at 50% and 7 at 20%.
        if(_creature.HP_persent == 100)
        {
            multiArch = 1;
        }
        else if (_creature.HP_persent > 72f)
        {
            multiArch = 3;
        }
        else if(_creature.HP_persent > 30)
        {
            multiArch = 5;
        }
        else
        {
            multiArch = 7;
        }
        ArchEvent(1);
    }

    #region Attacks

    private void AttackFirstPhase(float distance, float angle)
    {
        // Turns every weapon collider off; the animations that follow can enable them again.
        ChangeWeaponState(0);
        
        legsRoot.localRotation = Quaternion.identity;
        var random = Random.value;
        
        // Strikes need the target within 35 degrees of facing. Otherwise the boss only turns, and
        // since nextAttack is not set, the attack is retried on the next step.
        if (angle < 35)
        {
            if (random < 0.6)
            {
                // A kick is possible only at close range, within about 1.73 units, with a 35%
                // chance. Of the remaining 60% branch, 30% becomes the full blade swing and the
                // rest the short swing; the other 40% of attacks are axe attacks.
                if (distance < 3 && Random.value<0.35f)
                {
                    anim.SetTrigger("attackKick");
                }else if (Random.value < 0.3)
                {
                    anim.SetTrigger("blade180");
                }
                else
                {
                    anim.SetTrigger("blade180_short");
                }
            }
            else
            {
                anim.SetTrigger("axeAttack");
            }

            nextAttack = Time.time + 2f;
        }
        else
        {
            RotateToTarget(GlobalDirection.Right);
        }
    }
    private void AttackFirstPhase_Long(float distance, float angle)
    {
        ChangeWeaponState(0);
        
        legsRoot.localRotation = Quaternion.identity;
        var random = Random.value;
        
        if (angle < 45)
        {
            // Runs and knife throws need the target beyond about 2.83 units (a squared distance of
            // 8); the lunge and 360 attack serve as fallbacks at any range within the caller's
            // limit.
            if (distance > 8 && angle < 35 && random<0.3)
            {
                anim.SetTrigger("attackRun");
            }
            else if (distance > 8 && Random.value<0.35f)
            {
                anim.SetTrigger("throwKnives");
            }
            else if (Random.value < 0.4)
            {
                anim.SetTrigger("attackLunge");
            }
            else
            {
                anim.SetTrigger("attack360");
            }

            // Both cooldowns are set, so a close attack is blocked for 3.2 seconds and the next
            // ranged attack for 6.
            nextAttack = Time.time + 3.2f;
            nextLongAttack = Time.time + 6f;

        }
        else
        {
            RotateToTarget(GlobalDirection.Right);
        }
    }
    #endregion

    public void ChangeWeaponState(int value)
    {
        // Values from 1 to 3 enable all shaft colliders, and values from -1 to -3 disable them.
        // While secondPhase is true, the axe1 shaft is left unchanged. The switch then acts on the
        // single weapon named by the value.
        if (Mathf.Abs(value) >= 1 && Mathf.Abs(value) <= 3)
        {
            collShaft_blade.enabled = value > 0;
            if (!secondPhase)
                collShaft_axe1.enabled = value > 0;
            collShaft_axe2.enabled = value > 0;
        }
            
        switch (value)
        {
            // For -1, the first block has already disabled all shafts, and this case also turns
            // off the blade.
            case -1:
                collBlade.enabled = false;
                collShaft_blade.enabled = false;
                break;
            case -2:
                collAxe1.enabled = false;
                collShaft_axe1.enabled = false;
                break;
            case -3:
                collAxe2.enabled = false;
                collShaft_axe2.enabled = false;
                break;
            case 1:
                collBlade.enabled = true;
                break;
            case 2:
                collAxe1.enabled = true;
                break;
            case 3:
                collAxe2.enabled = true;
                break;
            // Zero or any value outside ±1 to ±3 disables all six colliders.
            default:
                collBlade.enabled = false;
                collAxe1.enabled = false;
                collAxe2.enabled = false;
                collShaft_blade.enabled = false;
                collShaft_axe1.enabled = false;
                collShaft_axe2.enabled = false;
                break;
        }
    }
    
    public void ChangeState_CollBlade(bool active)
    {
        collBlade.enabled = active;
    }

    public void ChangeState_CollAxe_TwoHanded(bool active)
    {
        collAxe1.enabled = active;
    }

    public void ChangeState_CollAxe(bool active)
    {
        collAxe2.enabled = active;
    }

    /// <summary>
    /// Starts the fight and, by setting staing to 1, lets FixedUpdate move the boss and RotateLegs
    /// turn the legs.
    /// </summary>
    public void InitFinish()
    {
        FightStarted = true;
        staing = 1;

        CheckOtherTargets();
    }

    public void RotateLegs(Vector2 movementDirection)
    {
        Vector2 directionPoint = movementDirection.normalized;

        // Gives 0 degrees for a downward movement and 90 for movement along positive x.
        float angleToTarget = (Mathf.Atan2(directionPoint.x, -directionPoint.y) * Mathf.Rad2Deg);
        // The blend factor scales with staing, so the legs do not turn while staing is 0. The same
        // factor is applied each step, which makes the legs ease toward the movement direction
        // rather than snap to it.
        legsRoot.rotation = Quaternion.Slerp(legsRoot.rotation,Quaternion.AngleAxis(angleToTarget, Vector3.forward),staing * speed_rotate * 0.005f);
    }
}
