/*
 * Drives a mob or pet each physics tick. FixedUpdateTick chooses one path: escaping to the stairs,
 * idling or following through Walk, or chasing a target through MoveMain. It then calls AI, which
 * picks attacks and skills from the BEHAVIORS in behaviorsList. All movement ends in MoveTo, which
 * feeds the AIPath agent when there is one and otherwise calls Move. Targets come from the child
 * RangeTrigger's list, filtered in UpdateTarget. Shared timers such as curUseSkillTime, spawnNext
 * and nextAttack throttle the skills against one another, and Control, ControllOff and OnDeath
 * handle temporary pets, explosions and spawns.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using Pathfinding;
using Photon;
using Photon.Pun;
using MoreMountains.NiceVibrations;

/// <summary>
/// The ticks are driven from outside. UpdateTick and FixedUpdateTick do nothing unless controlled
/// is set. Each of them also ticks the AIControllers of the active minions held in spawnList.
/// </summary>
public class AIController : Controller {

	[Header("AIController")]
	public AIPath _ai;
	/// <summary>
	/// When this and controlled are both set, OnEnable registers the controller once in
	/// GameManager.Instance.mobsAI. It also adds the object to either the counted mob list or the
	/// alternate list.
	/// </summary>
	public bool autoAddToGM = false;
	private int targetIndex;
	public bool defaultAttackAnimation = false;
	/// <summary>
	/// Only GOLD_COLLECT and POIS_RESIST are read in this class. GOLD_COLLECT retags the object and
	/// makes Walk fetch coins; POIS_RESIST raises the poison and petrification caps in OnEnable.
	/// </summary>
	public enum ADDITIONAL_BEHAVIORS
	{
		IMMORTAL,
		GOLD_COLLECT,  //Collect gold on the floor
		POIS_RESIST,  //Created for multiplayer saving, Mythic Spider can imune to poison
		STUN_CHANCE,  //Created for multiplayer saving, Eternal Orc has stun chance (check mob.xml)
	}
	/// <summary>
	/// Flags are tested with behaviorsList.Contains, so several can combine, and the order or
	/// duplicates in the list change nothing here.
	/// </summary>
	public enum BEHAVIORS
	{
		COMBAT_MELEE,	                      //Simple melee combat
		COMBAT_DISTANCE,		              //Simple range combat
		WALKABLE,		                      //Not AGRO creature (walking) | Example: Rabbits
		ESCAPE_APPROACHING,                   //On low HP with some probability begins to run away       
		ESCAPE_HEALTH,			              //Non friendly creature, which runs from danger, if health is low
		ESCAPE_STAMINA,			              //Non friendly creature, which runs from danger, if stamina falls | U can add to chests (Mimic)

		CALLS_PACK,			                  //Example: Rats
		SPAWN_SELF_ON_DIE,		              //Example: Slimes | In original XP: he probabilistically divided
		POISON_ATTACK,			              //Example: Spiders | Works with buffIndex=18 durwInSec=5 dmgPerSec=10 ...just auto add buff :)
		STRENGTH_ATTACK,					  //Mob can use attack for 0.5 more dmg
		STRENGTH_DISTANCE,					  //Create for Bandit Archer, mob works with 19 animaion like COMBAT_DISTANCE but have chance to use attackType 9 for 0.5 * damage
		NO_BODY,							  //Only ghost move, but can attack
		VAMPIRE,							  //Use HP_Steal, chance = 0.05 Mob+Player=0.5
		SPAWN_AT_FIGHT,						  //Mob can call other mob in fight
		USE_SHIELD,							  //Mob can block, chance 10%, works with anim "Block",  on blocking =  mob has armor +100%, but but movement is stopped
		MULTIARCH,							  //Mob shot 3 arrows (Bandit Hunter Boss)
		VAMPIRE_MP,							  //Use MP_Steal, chance = 0.05 Mob+Player=0.5
		MULTIARCH_HUNTER,					  //Mob shot 3 arrows (Bandit Hunter Boss)
		FIRE_ON_DISTANCE,					  //Fire coroutine on mob on distance < 3 AND chance 3%. Works with animation "spawnInMidPos" -> started in middle pos and end in middle pos. also in animation can be used id1 "Particle" to do something (add child/...)
		EXPLORATION_ON_DIE,					  //Add explosion to mob on die
		MELEE_ATTACK_DEBUFF,				  //With melee attack (weapon and unarmed) poison 
		USE_MAGIC_BUFF,						  //Mob can apply buff to surround friends / themselves if they are on range 6
		USE_MAGIC_DEBUFF,				      //Mob can apply debuff to surrond players if they are on range 6
		CONTINUS_FIRE_COROUTINE,		      //Use area attack damage, inspired by wizard boss
		COMBAT_PIKEMAN,                       //Pikeman combat. 50% chance to use type 27 attack (thrust, increased attack range)
		RUN_ATTACK,							  //Adding for use with Spider Mythic | use this include next options: USE_MAGIC_BUFF, WALKABLE, (Chasm Spiders "Mythic/Epic Spider" in original game does`t attack player, they are only walking until will be collision with wall| stun from wall impact)
		NOT_PLAYER_KILLER,					  //Forget about all characters after some deal damage. Requared to add "buff in buff list" must have id="notPlayerFaction" | Change Creature.faction over record time
		RETURN_HOME,						  //Return redactor-defined position as home
		TELEPORTER,							  //Mob will teleport to any target on long in random near position
		EXPLOSION_ON_HALF_HP,				  //Create for boss of darkness "Yisrael". For his anim will be used custom bool tryExpl. If it was activated -> play idle anim, slow mob speed to 0.1 and after 1 second in this place appears explosion
		EXPLORATION_ON_DIE_DAMAGE_FRIENDS,	  //Add explosion to mob on die, but it damages all in area
		SPAWN_ON_DIE,						  //Mob spawn other mob on die
		ATTACK_ANY_DIRECTION,				  //Stop see rotate anim when he attack
		COMBAT_DISTANCE_LIMIT,				  //Like COMBAT_DISTANCE, but can use only, for example 1 arrow (mob goes to the player, in a straight line trying to get rid of obstacles, but as soon as the player enters the field of view, the arrow comes out of the "holster", the mob "tries to attack" and "puts away the arrow(s)).
		COMBAT_4LEG_JUMP,				      //Like COMBAT_PIKEMAN but parabolic attack - mob jump, after it create a very small particle (dust?)
	}
	public enum STATE_MACHINE
	{
		IDLE,
		MOVETO,
		MOVE_ATTACK,
		DISTANCE_ATTACK,
		ESCAPES,
	}
	private STATE_MACHINE CurrentState;
	public List<BEHAVIORS> behaviorsList;
	public List<ADDITIONAL_BEHAVIORS> additional_behaviorsList;

	public List<Buff> MagicBuffsList;
	public List<Debuff> MagicDebuffsList;
	/// <summary>
	/// Goes down by one per plain shot only when COMBAT_DISTANCE_LIMIT is set. At zero,
	/// COMBAT_DISTANCE alone no longer enters the ranged branch of AI.
	/// </summary>
	public int arrowsLimit = 1;
	/// <summary>
	/// Base skill cooldown in seconds; each skill scales it differently. Strength attacks use it as
	/// is, the fire ring uses three times it, and the beam's closing cooldown is 1.5 to 3 times it.
	/// It is also the length of the fire ring.
	/// </summary>
	public float useSkillCD = 1.5f;
	/// <summary>
	/// Seconds added to spawnNext after a minion spawn or a magic cast, so these share one timer;
	/// the jump sets the same timer too.
	/// </summary>
	public float spawnTimeOffset = 10f;
	/// <summary>
	/// A random walk point that overlaps these layers is rejected.
	/// </summary>
	public LayerMask NotMovementZone;
	public GameObject spawnedGo;
	public GameObject childParticleFire;
	public GameObject explorationGo;
	/// <summary>
	/// UpdateTarget squares this before comparing, so 5 means a squared distance of 25.
	/// </summary>
	public float agrRange = 5f;
	/// <summary>
	/// Compared squared. A target farther away is dropped, in AI for moving creatures and in
	/// FixedUpdateTick for stationary ones.
	/// </summary>
	public float pursuitDistance = 10f;
	public bool limitedPathLenght = true;
	/// <summary>
	/// Random walk destination. Vector2.zero means none, so a point exactly at the world origin
	/// also reads as no destination.
	/// </summary>
	private Vector2 targetPos = Vector2.zero;
	/// <summary>
	/// Minions made by SPAWN_AT_FIGHT. At most three are alive at once, they are ticked by this
	/// controller, and OnDeath kills them.
	/// </summary>
	public List<GameObject> spawnList = new List<GameObject> ();
	[Header ("Not player killer")]
	[Range (0, 100)]
	public float notPlayerKiller_HP = 15f;
	/// <summary>
	/// Squared distance from startPosition below which RETURN_HOME counts as being at home.
	/// </summary>
	public float startPosDistance = 1f;


	/// <summary>
	/// Set the first time UpdateTarget keeps a target. It ends the slow 0.65 idle speed and, with
	/// ESCAPE_APPROACHING, starts the escape.
	/// </summary>
	public bool firstTarget;
	public Transform _target;
	private float curUseSkillTime = 0;
	private float spawnNext=0;
	/// <summary>
	/// Leader to follow while controlled. controlTime sets it and ControllOff clears it.
	/// </summary>
	public Transform followTarget = null;
	/// <summary>
	/// True between Control and ControllOff. It guards ControllOff so the old faction is restored
	/// only once.
	/// </summary>
	bool friendly = false;
	/// <summary>
	/// Child trigger whose targetsList feeds UpdateTarget. FixedUpdateTick does nothing without it
	/// and toggles it while nobody is near.
	/// </summary>
	public RangeTrigger trigger = null;
	public bool explorateAll = true;
	/// <summary>
	/// Radius of the fire ring in AreaFireCoroutine.
	/// </summary>
	public float explorateRange = 3f;
	IEnumerator control_IE;

	protected WorldGrid WG;
	private List<Vector2> Path;
	private int pathIndex;
	private Vector2 oldTargetPos;
	private LineRenderer LR;
	[Header ("Return home (Guardian)")]
	private Vector2 startPosition;
	private Quaternion startRotation;
	public bool isSummoned;
	private float nextTargetOverlap;
	public bool escapeFromFloor;
	private float nextObstacleCheck;
	/// <summary>
	/// Limits switching the trigger on or off to once every 0.25 s.
	/// </summary>
	private float triggerSwitchTimer;
	/// <summary>
	/// Lets Walk run while far from every player until RA_timer expires.
	/// </summary>
	private bool walkAnyway;
	/// <summary>
	/// Coin picked by the GOLD_COLLECT search in Walk. It takes priority over following the leader
	/// while it stays active and within reach.
	/// </summary>
	private Transform secondTarget;
	private float checkNext;
	/// <summary>
	/// The coin search scans GameManager.Instance.dropCoins ten entries per call. This is the batch
	/// number; tempCheckIndex holds the best index so far and minCheckDistance its squared
	/// distance.
	/// </summary>
	private int multiplyCheckIndex;
	private int tempCheckIndex;
	private float minCheckDistance;
	[Header ("Debug")]
	public bool petsDebug;
	private float debugOldTime;
	private float moveNext;
	private Vector2 startPath;
	private Vector2 endPath;
	private float teleportCooldown;
	private Transform particle;
	/// <summary>
	/// Faction held before Control. ControllOff restores it, and slime splits of a controlled
	/// creature receive it.
	/// </summary>
	private Factions oldFaction;

	/// <summary>
	/// Runs its own setup before base.OnEnable, then registers with GameManager and applies
	/// class-based and additional-behaviour tweaks.
	/// </summary>
	void OnEnable ()
	{
			trigger = GetComponentInChildren<RangeTrigger> ();
		_ai = GetComponent<AIPath> ();
		if (_ai != null) {
			if(GetComponent<CircleCollider2D>())
			{
				// The agent stops within 1.5 body radii plus the attack distance. Example: radius
				// 0.3 and attackDistance 1 give 1.45, and the slowdown distance below becomes 1.45
				// × 1.6 = 2.32.
				_ai.endReachedDistance = GetComponent<CircleCollider2D>().radius*1.5f + GetComponent<Creature>().attackDistance;
				_ai.radius = GetComponent<CircleCollider2D>().radius;
			}
			_ai.slowdownDistance = (_ai.endReachedDistance) * 1.6f;
		}
		if (GameObject.FindGameObjectWithTag ("GameController") != null) {
			WG = GameObject.FindGameObjectWithTag ("GameController").GetComponent<WorldGrid> ();
		}

		defaultAnimSpeed = animSpeed;
		rotateSpeedOld = speed_rotate;
		// Gives CA an enumerator from the start, so StopCoroutine in UseContinusAttack has
		// something to refer to.
		CA=ContinusAttackCoroutine ();
		// RA_timer also times the idle wandering windows in FixedUpdateTick, not just the charge.
		RA_timer = Time.time + RA_maxTime;
		startPosition = transform.position;
		startRotation = transform.rotation;
			// The beam effect is left inactive. Its LineRenderer, if any, is cached in LR so the
			// beam can be drawn each tick.
			if (CA_effectGO) {
			CA_effectGO.SetActive (true);
				if (CA_effectGO.GetComponent<LineRenderer> ()) {
					LR = CA_effectGO.GetComponent<LineRenderer> ();
				}
				CA_effectGO.SetActive (false);
			}
		base.OnEnable ();
		if (autoAddToGM && controlled && GameManager.Instance!=null) {
				if(!GameManager.Instance.mobsAI.Contains(this))
				{
                GameManager.Instance.mobsAI.Add(this);
                // Mobs flagged uncheckInGM go to mobsGoAlt and do not raise mobsCount.
                if (_creature is Mob && !((Mob)_creature).uncheckInGM)
                {
                    GameManager.Instance.mobsGo.Add(gameObject);
                    GameManager.Instance.mobsCount++;
                }
                else
                {
                    GameManager.Instance.mobsGoAlt.Add(gameObject);
                }
            }
		}
		// Normal-priority undead lose battleTactics, so MoveMain never circles or backs away for
		// them.
		if (_creature is Mob && ((Mob)_creature).mobClass == Mob.MobClassess.undead && ((Mob)_creature).mobPriority==Mob.MobPriority.normal) {
            battleTactics = false;
		}
		// A creature with zero move speed turns only through Rotate, never through the agent.
		if (speed_move == 0 && _ai != null) {
			_ai.enableRotation = false;
		}
		if (additional_behaviorsList.Contains(ADDITIONAL_BEHAVIORS.GOLD_COLLECT))
		{
			gameObject.tag = "ItemsColllect";
		}
		if (additional_behaviorsList.Contains(ADDITIONAL_BEHAVIORS.POIS_RESIST))
			{
				_creature.PoisonMax = 250f;
				_creature.PertificationMax = 150f;
			}
	}
	/// <summary>
	/// Rebinds the grid after a load; WG stays unchanged if the manager has none.
	/// </summary>
	public void InitPetAfterLoad ()
	{
		if (GameManager.Instance.WG != null) {
			WG = GameManager.Instance.WG;
		}
	}

	/// <summary>
	/// Only forwards the tick to live minions; all decisions happen in FixedUpdateTick.
	/// </summary>
	public void UpdateTick // Control AI
	() {
		if (!controlled) {
			return;
		}
		if (spawnList.Count > 0) {
			for (int i = 0; i < spawnList.Count; i++) {
				if (spawnList [i] != null && spawnList [i].activeInHierarchy) {
					spawnList [i].GetComponent<AIController> ().UpdateTick ();
				}
			}
		}
	}

	/// <summary>
	/// Order matters. The agent's canMove is synced first, then a charge overrides everything, then
	/// the escape, then distance-based trigger throttling. After that come idle or combat logic,
	/// beam drawing, minion ticks and the Move animator flag.
	/// </summary>
	public void FixedUpdateTick // Control AI
	() {
        base.FixedUpdateTick();
		if (_ai != null) {
			_ai.canMove = (canMove && !runAttack);
			if (!canMove) {
				anim.SetBool ("Move", false);
				// UpdateAnimator reads an infinite destination as "none", so the Move flag stays
				// off while the creature cannot move.
				_ai.destination = new Vector3(Mathf.Infinity, Mathf.Infinity, Mathf.Infinity);
			}
		}
		if (controlled && trigger != null && GameManager.Instance != null)

		{
			if (runAttack) {
				// During a charge the creature pushes straight along its facing;
				// RunAttackCoroutine and OnCollisionEnter2D end it.
				Move (myTransform.right.normalized*speed_mod);
				return;
			}
			// Re-armed every tick. AI checks oncePerUpdateAI on entry and clears it after a full
			// pass.
			oncePerUpdateMove = true;
			oncePerUpdateAI = true;
			if (!escapeFromFloor) {
				// ESCAPE_APPROACHING flees once any target has ever been seen. ESCAPE_HEALTH flees
				// below a quarter of max HP, e.g. under 25 of 100. escapeFromFloor is not cleared
				// in this class.
				if ((firstTarget && behaviorsList.Contains (BEHAVIORS.ESCAPE_APPROACHING)) || (behaviorsList.Contains (BEHAVIORS.ESCAPE_HEALTH) && _creature.HP_cur < _creature.HP_max * 0.25f)) {
					print ("Try to escape...");
					escapeFromFloor = true;
					speed_mod = 2f;
				}
			}
			if (escapeFromFloor) {
				EscapeFromFloor ();
				return;
			}
			// Squared distance to the target, else to the nearest player, else 50. Since 50 is
			// above the 49 cutoff, a creature with no player around counts as far away.
			float sqrDistance = (_target) ? (_target.position - myTransform.position).sqrMagnitude : (GameManager.Instance.Player_Nearest (myTransform.position) != null) ? (GameManager.Instance.Player_Nearest (myTransform.position).transform.position - myTransform.position).sqrMagnitude:50f;
			// 49 is 7 units squared. With no target and everyone far, pets jump to the leader when
			// allowed; other creatures switch the trigger off. A later tick turns it back on after
			// 0.25 s, so distant creatures poll for targets in short bursts.
			if (sqrDistance > 49f && !HasTarget () && trigger.enabled) { //0.25s off trigger if creature is away from target
				if (followTarget) {
					if (GameManager.Instance.petsCanTeleport) {
						transform.position = followTarget.position;
					}
					UpdateTarget ();
				} else {
					if (Time.time - triggerSwitchTimer > 0.25f)
					{
						triggerSwitchTimer = Time.time;
						trigger.enabled = false;
					}
				}
				return;
			} else if (sqrDistance > 225f && followTarget) //check again "too far"
			{
				if (GameManager.Instance.petsCanTeleport) {
					transform.position = followTarget.position;
				}
				UpdateTarget ();
			} else if (!trigger.enabled && Time.time - triggerSwitchTimer > 0.25f) {
				triggerSwitchTimer = Time.time;
				trigger.enabled = true;
			}
			// UpdateTarget above may have picked a new target, so pets measure the distance to it
			// again.
			if (followTarget&&HasTarget ()) {
				sqrDistance = (_target.position - myTransform.position).sqrMagnitude;
			}

			// While the GetDamage state plays, the animator runs at the creature's stunningMod;
			// afterwards it returns to animSpeed.
			if (anim.GetCurrentAnimatorStateInfo (0).IsName ("GetDamage")) {
				anim.speed = _creature.stunningMod;
			} else if (anim.speed != animSpeed) {
				anim.speed = animSpeed;
			}
			if (!HasTarget ()) {
				if (speed_move > 0) {
					// Wandering non-player creatures that have never seen a target slow to 0.65.
					if (!firstTarget && speed_mod > 0.5f && _creature.faction != Factions.Player) {
						speed_mod = 0.65f;
					}
					// 45 is about 6.7 units squared. Walk runs near a player or inside a
					// walkAnyway window. When RA_timer expires, a new 5 to 10 s window opens;
					// otherwise walking pauses.
					if (sqrDistance < 45f || walkAnyway && Time.time < RA_timer) {
						Walk (sqrDistance);
					} else if (Time.time > RA_timer) {
						if (UnityEngine.Random.value < 1f) {
							walkAnyway = true;
							RA_timer = Time.time + UnityEngine.Random.Range (5f, 10f);
						} else {
							RA_timer = Time.time + UnityEngine.Random.Range (1.5f, 3f);
						}
					} else {
						walkAnyway = false;
					}
				} else {
					// Stationary creatures just keep looking for a target.
					UpdateTarget ();
				}
			} else {
				if (speed_move > 0) {

					// Chasing happens for melee-type mobs, for targets beyond about 2.6 units (7
					// squared) and when the line is blocked. A ranged mob with a clear, close
					// target keeps its distance in the branch below instead.
					if (behaviorsList.Contains (BEHAVIORS.COMBAT_MELEE) || behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_PIKEMAN) || behaviorsList.Contains (BEHAVIORS.STRENGTH_ATTACK) || sqrDistance > 7f || ObstacleToTarget (_target.position, true)) {
						// Sprints when far, with stamina above 3, past RA_mainCD and not a
						// RUN_ATTACK mob. Each sprinting tick costs 0.25 stamina.
						if (sqrDistance > 7f && _creature.ST_cur>3 && Time.time>RA_mainCD && !behaviorsList.Contains(BEHAVIORS.RUN_ATTACK)) {
							speed_mod = 1.65f;
							animSpeed = 1.2f;
							_creature.ST_cur-=0.25f;
							run = true;
						} else {
							// A sprint that ends starts the 10 s run cooldown.
							if(run)
							{
								RA_mainCD = Time.time + 10f;
							}
							run = false;
							speed_mod = 1f;
							animSpeed = 1f;
						}
						MoveMain ((Vector2)_target.position, sqrDistance, true);
					} else if (sqrDistance <= 7f && HasTarget () && nextAttack > Time.time) {
						speed_mod = 0.55f;
						if (sqrDistance < 5f) {
							MoveTo (myTransform.position - (myTransform.right * 1.5F));
						} else if (!ObstacleToTarget (myTransform.position + (myTransform.up * 1.5f), true)) {
							MoveMain ((Vector2)(myTransform.position + (myTransform.up * 1.5f)), sqrDistance, false);
						} else if (!ObstacleToTarget (myTransform.position - (myTransform.up * 2f), true)) {
							MoveMain ((Vector2)(myTransform.position - (myTransform.up * 1.5f)), sqrDistance, false);
						}
						if (Vector2.Angle (_target.position - this.transform.position, myTransform.right) > 15f) {
							_ai.enableRotation = false;
							Rotate (_target.position - this.transform.position, false);
						}
					} else if (Vector2.Angle (_target.position - this.transform.position, myTransform.right) > 15f) {
						_ai.enableRotation = false;
						Rotate (_target.position - this.transform.position, false);
					}
				} else if (sqrDistance > pursuitDistance * pursuitDistance) {
					_target = null;
					return;
				}
				if (_target != null) {
					// The attack decision runs only when the line to the target is clear.
					if (!ObstacleToTarget (_target.position, true)) {

						AI (sqrDistance);
					}
				}
			}
			// Draws the beam from the effect's position to CA_distance ahead, cut short where the
			// ray first meets an obstacle.
			if (continusAttack && CA_effectGO.activeInHierarchy && LR != null) {
				LR.SetPosition (0, CA_effectGO.transform.position);
				Vector2 beamEnd = myTransform.position + (myTransform.right * CA_distance);
				if(Physics2D.Raycast (transform.position, myTransform.right, CA_distance, obstaclesLayer))
				{
					beamEnd = Physics2D.Raycast (transform.position, myTransform.right, CA_distance, obstaclesLayer).point;
				}
				LR.SetPosition (1, beamEnd);
			}
			if (spawnList.Count > 0) {
				for (int i = 0; i < spawnList.Count; i++) {
					if (spawnList [i] != null && spawnList [i].activeInHierarchy) {
						spawnList [i].GetComponent<AIController> ().FixedUpdateTick ();
					}
				}
			}
			UpdateAnimator ();
		}
	}

	private Transform stairs;
	/// <summary>
	/// Leads the creature to this floor's stairs, found once from the generator or by the Stairs
	/// tag and then cached. Within about 0.7 units (0.5 squared) it runs OnDeath, tells GameManager
	/// and destroys itself. With no stairs found it does nothing.
	/// </summary>
	void EscapeFromFloor ()
	{
		if (stairs == null)
		{
			if (GenerationManager.Instance.GEN.stairsOnThisFloor) {
				stairs = GenerationManager.Instance.GEN.stairsOnThisFloor.transform;
			} else if (GameObject.FindGameObjectWithTag ("Stairs")) {
				stairs = GameObject.FindGameObjectWithTag ("Stairs").transform;
			}
		}
		if (stairs == null) {
			return;
		}
		float sqrDistance = (stairs.position - myTransform.position).sqrMagnitude;
		if (sqrDistance < 0.5f) {
			OnDeath ();
			GameManager.Instance.CheckMobsOnFloor (gameObject);
			Destroy (gameObject);
		} else {
			MoveMain ((Vector2)stairs.transform.position, sqrDistance);
		}
		UpdateAnimator ();
	}

	/// <summary>
	/// Idle behaviour with no target, in this order: look for a target, fetch a coin for
	/// GOLD_COLLECT pets, follow the leader, return home, wander at random. Each earlier branch
	/// returns, so only one acts per call.
	/// </summary>
	public void Walk (float distance = 10f)
	{
		// The default of 10 is below 45, so a call without a distance always refreshes the target.
		if (distance < 45f) {
			UpdateTarget ();
		}
		if (_target != null) {
			return;
		}
		if (followTarget != null) {
            if (additional_behaviorsList.Contains(ADDITIONAL_BEHAVIORS.GOLD_COLLECT))
            {
                if (secondTarget == null || !secondTarget.gameObject.activeInHierarchy)
                {
                    _ai.whenCloseToDestination = CloseToDestinationMode.Stop;
                    // The scan runs at most every 0.1 s and checks one batch of ten per run. A
                    // list of 35 coins takes four runs; the fifth finds the batch start past the
                    // end and takes the result.
                    if (Time.time > checkNext && GameManager.Instance.dropCoins.Count > 0)
                    {
                        // A scan is finished once the batch start passes the list end. The best
                        // coin, if still valid and active, becomes secondTarget; otherwise the
                        // search state resets for a fresh pass.
                        if (multiplyCheckIndex * 10 > GameManager.Instance.dropCoins.Count)
                        {
                            if (tempCheckIndex != -1 && tempCheckIndex < GameManager.Instance.dropCoins.Count && GameManager.Instance.dropCoins[tempCheckIndex].gameObject.activeInHierarchy)
                            {
                                checkNext = Time.time + 0.25f;
                                secondTarget = GameManager.Instance.dropCoins[tempCheckIndex];
                                tempCheckIndex = -1;
                                return;
                            }
                            secondTarget = null;
                            minCheckDistance = 9999f;
                            multiplyCheckIndex = 0;
                            tempCheckIndex = -1;
                        }
                        for (int i = multiplyCheckIndex * 10; i < (multiplyCheckIndex * 10 + 10); i++)
                        {
                            if (i < GameManager.Instance.dropCoins.Count && GameManager.Instance.dropCoins[i].gameObject.activeInHierarchy)
                            {
                                float newDist = (followTarget.position - GameManager.Instance.dropCoins[i].position).sqrMagnitude;
                                // Candidates must be within 8 units of the leader (64 squared) and
                                // visible from the pet. The distance is measured from the leader,
                                // not from the pet.
                                if (newDist < 64f && newDist < minCheckDistance)
                                {
                                    if (!ObstacleToTarget(GameManager.Instance.dropCoins[i].position, true))
                                    {
                                        minCheckDistance = newDist;
                                        tempCheckIndex = i;
                                    }
                                }
                            }
                        }
                        checkNext = Time.time + 0.1f;
                        multiplyCheckIndex += 1;
                    }
                }
                // Within about 1.4 units of the coin the pet keeps its current speed, and within
                // 10 units it moves at full speed. A coin farther away is given up.
                if (secondTarget != null && secondTarget.gameObject.activeInHierarchy)
                {
                    _ai.whenCloseToDestination = CloseToDestinationMode.ContinueToExactDestination;
                    float newDist = (myTransform.position - secondTarget.position).sqrMagnitude;
                    if (newDist < 2f)
                    {
                        MoveMain((Vector2)secondTarget.position, newDist);
                        return;
                    }
                    if (newDist < 100f)
                    {
                        speed_mod = 1f;
                        MoveMain((Vector2)secondTarget.position, newDist);
                        return;
                    }
                    secondTarget = null;
                    return;
                }
            }
			float followDistance = (transform.position - followTarget.position).sqrMagnitude;
			// Followers stop within about 1.14 units (1.3 squared) and just face the leader.
			// Farther out, runSpeed is 1.35 beyond about 2.24 units and 0.95 nearer.
			if (followDistance > 1.3f) {
                followDistance = (transform.position - followTarget.position).sqrMagnitude;
                if (followDistance > 5f) {
					runSpeed = 1.35f;
				} else {
					runSpeed = 0.95f;
				}

                speed_mod = 1f;
                MoveMain((Vector2)followTarget.position, distance);
                return;
            }
            rigid.velocity = Vector2.zero;
            UpdateAnimator();
            anim.SetBool("Move", false);
            Rotate((Vector2)(followTarget.position - myTransform.position), false);
            return;
        }
        #region Return to start position (if BEHAVIOURS.RETURN_HOME)

        bool atHome = true;
        bool turnedHome = true;
        float distace = 0;
        if (behaviorsList.Contains(BEHAVIORS.RETURN_HOME))
            {
                // Home means a squared distance below startPosDistance. Turned home means within
                // 10 degrees of the start rotation, and always counts as true for an NPC at fight.
                distace = ((Vector2)transform.position - startPosition).sqrMagnitude;
                atHome = distace < startPosDistance;
                turnedHome = !(Quaternion.Angle(transform.rotation, startRotation) > 10 && (!(_creature is NPC) || !((NPC)_creature).atFight));
            }
            if (behaviorsList.Contains (BEHAVIORS.RETURN_HOME) && (!atHome || !turnedHome)) {
			if (!atHome) {
				MoveMain (startPosition, distace);
				return;
			} else {
				// Already home but turned away: speed_rotate serves as the Lerp fraction each
				// call, so 0.2 closes a fifth of the remaining angle.
				transform.rotation = Quaternion.Lerp (transform.rotation, startRotation, speed_rotate);
				return;
			}
		}
		#endregion
		// Rolls 12% per call. Offsets are whole units from -4 to 3 on each axis; a point behind an
		// obstacle or inside NotMovementZone is retried. At most three points are tested, and the
		// fourth pass resets targetPos to zero and skips the walk.
		if (behaviorsList.Contains (BEHAVIORS.WALKABLE) && targetPos == Vector2.zero && UnityEngine.Random.value < 0.12f) { //Random walking
			int ind = 0;
			do {
				targetPos = (Vector2)transform.position + (new Vector2 (UnityEngine.Random.Range (-4, 4), UnityEngine.Random.Range (-4, 4)));
				ind++;
				if (ind > 3) {
					targetPos = Vector2.zero;
					break;
				}
			} while (ObstacleToTarget (targetPos, true) || Physics2D.OverlapPoint (targetPos, this.NotMovementZone));

		}
		if (targetPos != Vector2.zero) {
			MoveTo (targetPos);
			Rotate (targetPos - (Vector2)transform.position);
			// Arrival means within about 0.32 units (0.1 squared).
			if (((Vector2)transform.position - targetPos).sqrMagnitude < 0.1f) {
				targetPos = Vector2.zero;
			}
		}
		UpdateTarget ();
	}

	Vector3 oldPos;
	/// <summary>
	/// Expects distance squared. Handles long moves for ghosts and teleporters, attacks a container
	/// that blocks a stuck melee mob, and decides who rotates the body. It then applies the
	/// battle-tactic stepping and stores oldPos for the next stuck check.
	/// </summary>
	public void MoveMain( Vector2 target, float distance,bool rotateMe=true)
	{
		if (_creature == null) {
			return;
		}
		if (behaviorsList.Contains (BEHAVIORS.NO_BODY) || behaviorsList.Contains (BEHAVIORS.TELEPORTER)) {
			// distance is squared, so its root is compared with the reach in units.
			if (Mathf.Sqrt (distance) > _creature.attackDistance + _creature.attackRange * 0.4f) {
				if (_ai != null) {
					_ai.enableRotation = false;
				}
				MoveTo (target);
				if (rotateMe) {
					Rotate (target - (Vector2)myTransform.position);
				}
				return;
			}
		}
		// If the creature moved under about 0.022 units since the last call while walking at
		// speed, and a visible container lies just ahead, a melee mob uses attack 0 on it.
		if ((oldPos - myTransform.position).sqrMagnitude < 0.0005f && !behaviorsList.Contains (BEHAVIORS.NO_BODY) && speed_modSlowly > 0.5 && staing > 0 && ObstacleDestroyed () && behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE)) {
			Attack (0);
		}
		if (_ai != null) {
			// The agent turns the body only when following, fetching a coin, over 2 units away (4
			// squared) or blocked. Otherwise turning is left to the manual Rotate calls.
			_ai.enableRotation = (rotateMe && !runAttack && staing > 0f && ((followTarget!=null || secondTarget!=null) || (distance > 4f || ObstacleToTarget(target))));
		}
		float angeToRotate = Vector2.Angle (target - (Vector2)myTransform.position, myTransform.right);
		// Applies within about 2.24 units when the agent is not rotating. If the target is over 40
		// degrees off, or during the attack cooldown on a 25% roll, the creature steps to the
		// point mirrored away from the target. Its slow factor grows with the angle: 50 degrees
		// gives 0.6, 70 gives 0.8, 90 gives 1.
		if (battleTactics && _ai != null && !_ai.enableRotation && distance < 5f)
        { //ring moving + aligning to target
				if (angeToRotate > 40 || Time.time < nextAttack && (UnityEngine.Random.value < 0.25f)) {
					if (angeToRotate > 4f && angeToRotate < 65f) {
						speed_modSlowly = 0.6f;
					} else if (angeToRotate > 65f && angeToRotate < 85f) {
						speed_modSlowly = 0.8f;
					} else if (angeToRotate > 85f) {
						speed_modSlowly = 1f;
					}
					MoveTo ((Vector2)myTransform.position - (target - (Vector2)myTransform.position));
				} else {
					speed_modSlowly = 1f;
					MoveTo (target);
				}
			} else {
				speed_modSlowly = 1f;
				MoveTo (target);
			}
			oldPos = myTransform.position;
	}
	/// <summary>
	/// Treats points as equal when both coordinates round to the same integers, e.g. (1.4, 2.6) and
	/// (0.6, 3.2) both give (1, 3).
	/// </summary>
	bool VectorsEquals(Vector2 a, Vector2 b)
	{
		return (Mathf.RoundToInt(a.x)==Mathf.RoundToInt(b.x)&& Mathf.RoundToInt(a.y)==Mathf.RoundToInt(b.y));
	}
	/// <summary>
	/// True when a Container that is not hidden lies within 0.15 units of the point half a unit
	/// ahead, on the targets layers.
	/// </summary>
	bool ObstacleDestroyed()
	{
		foreach (Collider2D hit in Physics2D.OverlapCircleAll((Vector2)(myTransform.position+(myTransform.right/2)), 0.15f, targets)) {
			if (hit.GetComponent<Container> () != null && !hit.GetComponent<Container> ().hide) {
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Attack decision for a creature with a visible target, called from FixedUpdateTick with a
	/// squared distance. It may drop the target, then turns to face it, then tries skills and
	/// attacks in a fixed order. HasTarget and staing are checked again between steps because an
	/// earlier step may clear the target or freeze the creature.
	/// </summary>
	void AI(float distance)
	{
		if (!oncePerUpdateAI) {
			return;
		}

        if (!followTarget)
        {
            // Non-pets measure to the target again; pets keep the value the caller passed in.
            distance = (_target.position - myTransform.position).sqrMagnitude;
        }
		if ((behaviorsList.Contains(BEHAVIORS.NOT_PLAYER_KILLER)) && (_target.GetComponent<Character> () != null) && ((_target.GetComponent<Character> ().HP_cur - 5f) < (_target.GetComponent<Character>().HP_max * (notPlayerKiller_HP * 0.01)))) {
			_creature.faction = Factions.Human;
			if (_creature is NPC) {
				((NPC)_creature).atFight = false;
			}
			_target = null;
			anim.SetBool ("stun", false);
			return;
		}
        if (_target.GetComponent<Creature>().faction == _creature.faction) //When follow faction!=player
        {
            _target = null;
        }
        if (distance > pursuitDistance * pursuitDistance)
        {
            _target = null;
            anim.SetBool("Move", false);
            return;
        }
        // Beyond 3 units the trigger list is searched again, in case a nearer enemy is in
        // agrRange.
        if (distance > 9f) //3 is nearest, rounded 3*3=9
		{
			UpdateTarget ();
		}
		if (!HasTarget () || staing == 0 || escapeFromFloor) {
			return;
		}
		// Mobs of non-normal priority add a random 0 to 3 to the attack type, so shot 9 becomes 9
		// to 12 and plain melee 0 to 3.
		int additionalIndex = 0;
		if(_creature is Mob && ((Mob)_creature).mobPriority!=Mob.MobPriority.normal)
		{
			//normal (bandit) and bosses will do different
			additionalIndex=UnityEngine.Random.Range (0, 4);
		}
		// Within about 3.9 units (15 squared), casters roll 1% per pass to trigger WizHeal once
		// spawnNext has passed.
		if (distance < 15) {
			if (behaviorsList.Contains (BEHAVIORS.USE_MAGIC_BUFF) || behaviorsList.Contains (BEHAVIORS.USE_MAGIC_DEBUFF)) {
				if (Time.time > spawnNext) {
					if (UnityEngine.Random.value < 0.01f) {
						anim.SetTrigger ("WizHeal");
						spawnNext = Time.time + spawnTimeOffset;
					}
				}
			}
		}
		float angeToRotate = Vector2.Angle (_target.position - myTransform.position, myTransform.right);
		// The creature turns toward the target during the attack cooldown, beyond 30 degrees, or
		// beyond 5 degrees for a pure ranged mob. It then ends the pass if still over 20 degrees
		// off or able to move, unless ATTACK_ANY_DIRECTION is set.
		if (Time.time < nextAttack || angeToRotate > 30f || angeToRotate > 5f && behaviorsList.Contains (BEHAVIORS.COMBAT_DISTANCE) && !behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE)) {
			Rotate (_target.position - myTransform.position);
			if ((angeToRotate > 20f || speed_move != 0) && !behaviorsList.Contains(BEHAVIORS.ATTACK_ANY_DIRECTION)) {
				return;
			}
		}
		// RA_distance is compared with the squared distance as it stands, so the default 10 means
		// about 3.2 units. Other conditions: within 10 degrees, skill ready, 5% per pass.
		if (behaviorsList.Contains (BEHAVIORS.RUN_ATTACK) && distance > RA_distance && angeToRotate < 10f && Time.time > curUseSkillTime && UnityEngine.Random.value < 0.05f) { //Chasm spider run attack
			RunAttack ();
			return;
		}
		// Jump needs a squared distance between 2 and 10 (about 1.4 to 3.2 units), facing within
		// 20 degrees, and a clear way to the target and two units ahead. It rolls 10% per pass.
		if (behaviorsList.Contains (BEHAVIORS.COMBAT_4LEG_JUMP) && distance > 2f && distance < 10f && angeToRotate < 20f && Time.time > curUseSkillTime && UnityEngine.Random.value < 0.1f && !ObstacleToTarget(_target.position, true) && !ObstacleToTarget(myTransform.position+(myTransform.right*2f), true)) { //Mythic spider jump
			anim.SetTrigger("4leg_jump");
			spawnNext = Time.time + spawnTimeOffset;
		}

        #region Attacks
        if ((((behaviorsList.Contains(BEHAVIORS.COMBAT_DISTANCE)) && arrowsLimit > 0) || behaviorsList.Contains(BEHAVIORS.MULTIARCH_HUNTER) || behaviorsList.Contains(BEHAVIORS.MULTIARCH) || behaviorsList.Contains(BEHAVIORS.STRENGTH_DISTANCE))) {
			if (!continusAttack) {
				//Pew mode - chance to use different attacks
				if (speed_move == 0) {
					// Halving a squared distance stretches reach by the square root of two, so a
					// stationary shooter hits from farther away; 8 becomes 4.
					distance /= 2;
				}
				// Squared distance is checked against 18 times attackDistance, so attackDistance 1
				// allows about 4.24 units. Out of range or blocked, the walk point is cleared and
				// nothing is shot.
				if (distance > _creature.attackDistance*18f || ObstacleToTarget(_target.position, true))
                {
					targetPos = Vector2.zero;
				}
                else if (distance > 2f * _creature.attackRange || !behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE))
                {
                    if (staing > 0)
                    {
                            // A triple shot at 65% while the skill is ready: it sets multiArch to
                            // 3, plays the bow sound, triggers ArchStr and ends the pass.
                            if (behaviorsList.Contains(BEHAVIORS.MULTIARCH) && UnityEngine.Random.value < 0.65f && Time.time > curUseSkillTime )
                        {
                            multiArch = 3;
                            SFXController.Instance.PlaySFX(_creature.BowSound, myTransform.position);
                            anim.SetTrigger("ArchStr");
                            curUseSkillTime = Time.time + useSkillCD;
                            return;
                        }
                        else
                        {
                            // Single arrow otherwise. While its skill is ready, a MULTIARCH_HUNTER
                            // rolls 35% for attack 31 and takes no plain shot that pass even if
                            // the roll fails. STRENGTH_DISTANCE rolls 20% for attack 12 plus the
                            // index.
                            multiArch = 1;
                            if (behaviorsList.Contains(BEHAVIORS.MULTIARCH_HUNTER) && Time.time > curUseSkillTime)
                            {
                                if (UnityEngine.Random.value < 0.35f)
                                {
                                    Attack(31);
                                    curUseSkillTime = Time.time + useSkillCD;
                                }
                            }
                            else if (behaviorsList.Contains(BEHAVIORS.STRENGTH_DISTANCE) && UnityEngine.Random.value < 0.2f && Time.time > curUseSkillTime)
                            {
                                Attack(12 + additionalIndex);
                                curUseSkillTime = Time.time + useSkillCD;
                            }
                            //Simple shot
                            else if (Time.time > nextAttack)
                            {
                                Attack(9 + additionalIndex);
                                if(behaviorsList.Contains(BEHAVIORS.COMBAT_DISTANCE_LIMIT))
                                {
                                    arrowsLimit--;
                                }
                            }
                        }
                    }
				}
			}
		}
		if (!HasTarget () || staing == 0) {
			return;
		}
		// A running beam is stopped here, and a new one may start once the skill is ready.
		if (behaviorsList.Contains (BEHAVIORS.CONTINUS_FIRE_COROUTINE) && Time.time > curUseSkillTime) { //Wizard continus attack boss
			UseContinusAttack (angeToRotate, distance);
		}
		if (!HasTarget () || staing == 0) {
			return;
		}
		// Fire ring within about 1.64 units (2.7 squared), 3% per pass. It needs at least 5 HP
		// because the ring drains the caster's own health.
		if(behaviorsList.Contains(BEHAVIORS.FIRE_ON_DISTANCE) && !fireEffect && (distance<=2.7f) && UnityEngine.Random.value < 0.03f && Time.time > curUseSkillTime && _creature.HP_cur>=5){ //wizard boss fire on distance
			StartCoroutine (AreaFireCoroutine ());
			curUseSkillTime = Time.time + useSkillCD * 3f;
		}
		if (!HasTarget () || staing == 0) {
			return;
		}
		// Keeps at most three live minions. Each is created over the network up to half a unit
		// away, at half the caster's level rounded up (level 7 gives 4), flagged uncheckInGM and
		// listed in mobsGoAlt.
		if(behaviorsList.Contains(BEHAVIORS.SPAWN_AT_FIGHT))	
		{
			UpdateSpawnedList ();
			if (UnityEngine.Random.value < 0.05f && spawnList.Count < 3 && Time.time > spawnNext) { //Call babys | Bandit chief
				GameObject _minion = PhotonNetwork.Instantiate (spawnedGo.name, myTransform.position + new Vector3 (UnityEngine.Random.Range (-0.5f, 0.5f), UnityEngine.Random.Range (-0.5f, 0.5f)), myTransform.rotation, 0, null);
				_minion.GetComponent<Mob> ().lvl = Mathf.CeilToInt(_creature.lvl / 2f);
				_minion.GetComponent<Mob>().uncheckInGM = true;
				_minion.GetComponent<Mob> ().Init ();

				Destroy (Instantiate (_creature.bloodParticle, _minion.transform.position, Quaternion.identity) as GameObject,1);
				spawnList.Add (_minion);
				spawnNext = Time.time + spawnTimeOffset;
                GameManager.Instance.mobsGoAlt.Add(_minion);
			}
		}
		if (!HasTarget () || staing == 0) {
			return;
		}
          //Melee combat - typical
		if(behaviorsList.Contains(BEHAVIORS.COMBAT_MELEE) || behaviorsList.Contains(BEHAVIORS.STRENGTH_ATTACK) || behaviorsList.Contains(BEHAVIORS.USE_SHIELD) || behaviorsList.Contains(BEHAVIORS.COMBAT_PIKEMAN))
		{
			//shield drop
				if (distance>(_creature.attackDistance*1.8f) && behaviorsList.Contains(BEHAVIORS.USE_SHIELD))
				{
					if(behaviorsList.Contains(BEHAVIORS.USE_SHIELD) && !anim.GetBool("Block") && Time.time > shieldCD && UnityEngine.Random.value < 0.1f)
					{
						Block(true);
						shieldDownNext = Time.time + UnityEngine.Random.Range(2.8f, 4.5f);
					}
					else if (Time.time>shieldDownNext && anim.GetBool("Block"))
					{
						Block(false);
						shieldCD = Time.time + UnityEngine.Random.Range(3f, 6f);
					}
				}
            // Reach is body radius plus attackDistance plus 60% of attackRange, then squared.
            // Example: 0.3 + 1 + 0.6 × 0.5 = 1.6, so squared distances up to 2.56 attack.
            float enemyRadius = (_creature.coll)?_creature.coll.radius:GetComponent<CircleCollider2D>().radius;
            float attackDistance = enemyRadius + _creature.attackDistance + _creature.attackRange * 0.6f;
            if (distance <= attackDistance * attackDistance) {
                // In reach, the shield drops on a 5% roll or when its up-time has run out.
                if (UnityEngine.Random.value < 0.05 || Time.time > shieldDownNext && anim.GetBool("Block"))
                {
                    Block(false);
                    shieldCD = Time.time + UnityEngine.Random.Range(3f, 6f);
                }
                // STRENGTH_ATTACK rolls 20% for attack 3 plus the index while the skill is ready.
                // Pikemen use 27 half the time. Otherwise COMBAT_MELEE uses the index alone.
                if (behaviorsList.Contains (BEHAVIORS.STRENGTH_ATTACK) && UnityEngine.Random.value < 0.2f && Time.time > curUseSkillTime) {
					Attack (3 + additionalIndex);
					curUseSkillTime = Time.time + useSkillCD;
				} else if (behaviorsList.Contains(BEHAVIORS.COMBAT_PIKEMAN) && (!behaviorsList.Contains(BEHAVIORS.COMBAT_PIKEMAN) || UnityEngine.Random.value < 0.5f)) {
						Attack(27);
				}
                else if (behaviorsList.Contains(AIController.BEHAVIORS.COMBAT_MELEE))
                {
                    Attack(additionalIndex);
                }
			}
		}
        #endregion
        //DYNAMIT DUDE EXPLORATION
        if (distance<3f && behaviorsList.Contains(BEHAVIORS.EXPLOSION_ON_HALF_HP) && _creature.HP_cur < _creature.HP_max*0.5f) {
			anim.SetBool ("tryExpl", true);
		}
		oncePerUpdateAI = false;
	}
	/// <summary>
	/// Also clears _target when its object is gone or inactive, so _target is non-null whenever
	/// this returns true.
	/// </summary>
	public bool HasTarget()
	{
		bool hasTarget = _target != null && _target.gameObject.activeInHierarchy;
		if (!hasTarget) {
			_target = null;
		}
		return hasTarget;
	}
	/// <summary>
	/// Applies one random buff to every same-faction creature within 6 units in sight, or one
	/// random debuff to every creature of another faction. Buffing is chosen half the time, or
	/// always when there are no debuffs. The early return means one call never does both.
	/// </summary>
	public void MagicEvent() {
		if (behaviorsList.Contains (BEHAVIORS.USE_MAGIC_BUFF) && MagicBuffsList.Count>0) {
			if (UnityEngine.Random.value < 0.5f || MagicDebuffsList.Count==0) {
				int buffIndex = 0;
				if (MagicBuffsList.Count > 1) {
					buffIndex = UnityEngine.Random.Range (0, MagicBuffsList.Count);
				}
				foreach (Collider2D hit in Physics2D.OverlapCircleAll((Vector2)transform.position, 6f, targets)) {
					if (hit.GetComponent<Creature> () != null && hit.GetComponent<Creature> ().faction == _creature.faction && !ObstacleToTarget(hit.transform.position, true)) {
						hit.GetComponent<Creature> ().AddEffect (MagicBuffsList[buffIndex]);
					}
				}
				return;
			}
		}
		if (behaviorsList.Contains (BEHAVIORS.USE_MAGIC_DEBUFF) && MagicDebuffsList.Count>0) {
			int debuffIndex = 0;
			if (MagicDebuffsList.Count > 1) {
				debuffIndex = UnityEngine.Random.Range (0, MagicDebuffsList.Count);
			}
			foreach (Collider2D hit in Physics2D.OverlapCircleAll((Vector2)transform.position, 6f, targets)) {
				if (hit.GetComponent<Creature> () != null && hit.GetComponent<Creature> ().faction != _creature.faction && !ObstacleToTarget(hit.transform.position, true)) {
					hit.GetComponent<Creature> ().AddEffect (MagicDebuffsList[debuffIndex]);
				}
			}
		}
	}
	/// <summary>
	/// CA_distance is the beam length, CA_range 0 means a ray and otherwise a circle of that radius
	/// at the tip, and CA_timeOffset is the wait between hits.
	/// </summary>
	[Header ("Continus Attack")]
	public float CA_timeOffset = 0.2f;
	public bool CA_setDamage = true;
	public float CA_distance = 1f;
	public float CA_range = 0;
	public List<Debuff> CA_Debuffs;
	public GameObject CA_effectGO;
	public GameObject CA_effectGO_End;
	public bool continusAttack = false;
	float rotateSpeedOld = 0f;
	IEnumerator CA;
	/// <summary>
	/// Toggles the beam. A running beam is stopped; otherwise one starts when facing within 10
	/// degrees with a squared distance under twice CA_distance.
	/// </summary>
	public void UseContinusAttack(float angle, float distance) {
		if (continusAttack) {
			StopCoroutine(CA);
			EndContinusAttack();
		} else if (angle < 10f && distance < 2f*CA_distance) {
			CA =ContinusAttackCoroutine();
			StartCoroutine(CA);
		}
	}
	float defaultAnimSpeed = 0f;

	/// <summary>
	/// Sets staing back to 1, not to its earlier value, restores rotation and speed and hides the
	/// effect. It then sets a cooldown of 1.5 to 3 times useSkillCD.
	/// </summary>
	void EndContinusAttack() {
		staing = 1f;
		speed_rotate = rotateSpeedOld;
		speed_mod = 1f;
		continusAttack = false;
		CA_effectGO.SetActive (false);
		curUseSkillTime = Time.time + useSkillCD * 2.5f * UnityEngine.Random.Range (0.6f, 1.2f);
		print ("Stop use contuinus attack");
	}
	/// <summary>
	/// Lasts useSkillCD times 0.5 to 1.4 seconds, hitting every CA_timeOffset. Each tick it slows
	/// the caster (staing 0.22), turns it to the target and hits colliders on the ray or in the tip
	/// circle. It ends early when the target is gone, and exits without cleanup if continusAttack
	/// was cleared elsewhere.
	/// </summary>
	IEnumerator ContinusAttackCoroutine () {
		print ("Start use contuinus attack");
		continusAttack = true;
		CA_effectGO.SetActive (true);
		curUseSkillTime = Time.time + useSkillCD * UnityEngine.Random.Range (0.5f, 1.4f);
		bool inst = false;
		while(Time.time < curUseSkillTime) {
            if(_target == null)
            {
                break;
            }
            if (!continusAttack) {
				yield break;
			}
			speed_rotate = 0.75f;
			speed_mod = 0.25f;
			staing = 0.22f;
			Rotate (_target.position - myTransform.position);
			List <Collider2D> _hitsList= new List<Collider2D>();
			if (CA_range == 0f) {
				RaycastHit2D[] hits = Physics2D.RaycastAll(transform.position, myTransform.right, CA_distance, targets);
				for (int i = 0; i < hits.Length; i++) {
					_hitsList.Add (hits [i].collider);
				}
			} else {
				_hitsList = new List<Collider2D> (Physics2D.OverlapCircleAll ((Vector2)(transform.position + myTransform.right * CA_distance), CA_range, targets));
			}
			if (_hitsList.Count > 0) {
				// The loop runs backwards so RemoveAt does not shift entries that have not been
				// checked yet.
				for (int i = _hitsList.Count - 1; i >= 0; i--) {
					if (!ObstacleToTarget (_hitsList [i].transform.position, true)) {
						if (CA_setDamage && _hitsList [i].GetComponent<Container> () != null && _hitsList [i].GetComponent<Container> ().canBeDestroyedByTrap) {
							_hitsList [i].GetComponent<Container> ().SetDamage (1f);
						} else if (_hitsList [i].GetComponent<Creature> () != null) {
							if (CA_setDamage)
							{
								// Other factions take a twelfth of Damage per tick; Damage 24
								// gives 2 every 0.2 s, or 10 per second. Same-faction creatures
								// take 0.1.
								_hitsList[i].GetComponent<Creature>().SetDamage(_hitsList[i].GetComponent<Creature>().faction != _creature.faction? _creature.Damage / 12 : 0.1f, 1f, false,this);
							}
							if (CA_Debuffs.Count > 0) {
								// One random debuff is added only if the creature lacks it.
								// Petrification and poison go through their own add methods.
								int debuffIndex = (CA_Debuffs.Count == 1) ? 0 : UnityEngine.Random.Range (0, CA_Debuffs.Count);
								if (!_hitsList [i].GetComponent<Creature> ().BuffsContains(CA_Debuffs[debuffIndex])) {
									if (CA_Debuffs [debuffIndex].debuffType == DebuffTypes.Pertification) {
										_hitsList [i].GetComponent<Creature> ().AddPetrification (CA_Debuffs [debuffIndex]);
									} else if (CA_Debuffs [debuffIndex].debuffType == DebuffTypes.Poison) {
										_hitsList [i].GetComponent<Creature> ().AddPoison (CA_Debuffs [debuffIndex]);
									} else {
										_hitsList [i].GetComponent<Creature> ().AddEffect (CA_Debuffs [debuffIndex]);
									}
								}
							}
						}
					} else if (_hitsList.Count != 1) {
						_hitsList.RemoveAt (i);
					}
				}
			}
			// Less than 0.3 s before the end, the end effect spawns once, one unit ahead of the
			// beam, and is destroyed after 5 s.
			if(!inst && curUseSkillTime-Time.time<0.3f && CA_effectGO_End!=null){
				Destroy (Instantiate (CA_effectGO_End, CA_effectGO.transform.position + CA_effectGO.transform.right, CA_effectGO.transform.rotation), 5f);
				inst = true;
			}
			yield return new WaitForSeconds (CA_timeOffset); // период активации 0,2 сек
		}
		EndContinusAttack ();
	}
	/// <summary>
	/// Enables the circling and backing off in MoveMain; OnEnable clears it for normal-priority
	/// undead.
	/// </summary>
	private bool battleTactics=true;
	protected bool oncePerUpdateMove=true;
	protected bool oncePerUpdateAI = true;
	/// <summary>
	/// Freezes the caster (speed 0.1, animator 0). Every 0.5 s it costs 0.5 HP and damages
	/// everything within explorateRange, for useSkillCD seconds; the default 1.5 gives three
	/// pulses. It stops once HP reaches 4 or less, before damaging that pulse, and spares demons
	/// and the caster.
	/// </summary>
	IEnumerator AreaFireCoroutine() {
		float time = 0;
		childParticleFire.SetActive(true);
		speed_mod = 0.1f;
		animSpeed = 0f;
		fireEffect = true;
		while(time < useSkillCD)
		{
			rigid.velocity = Vector2.zero;
			Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, explorateRange);
			_creature.HP_cur -= 0.5f;
			if (_creature.HP_cur <= 4f) {
				break;
			}
			time += 0.5f;
			foreach (Collider2D hit in hits)
			{
				if (hit.GetComponent<Container> () != null && hit.GetComponent<Container>().canBeDestroyedByTrap )
				{
					hit.GetComponent<Container> ().SetDamage (0.25f);
				}
				else if(hit.GetComponent<Creature>() != null && hit.GetComponent<Creature>() != _creature)
				{
					if (explorateAll || hit.GetComponent<Creature> ().faction != _creature.faction) {
						if (!(hit.GetComponent<Mob>() != null && hit.GetComponent<Mob>().mobClass == Mob.MobClassess.demon)) {
							hit.GetComponent<Creature>().SetDamage(_creature.Damage / 8, 1f, true, this);
						}
					}
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
		StopAreaFireCoroutine ();
	}

	[Header ("Run attack")]
	public float RA_distance = 10f;
	/// <summary>
	/// Also the sprint cooldown read by FixedUpdateTick. Its default of 10 is an absolute time, so
	/// no sprint happens in the first 10 s of play.
	/// </summary>
	public float RA_mainCD = 10f;
	bool runAttack = false;
	IEnumerator RA;
	public float RA_collisionDamage = 5f;
	public float RA_collisionCrit = 10f;
	public Debuff RA_stanOnWallRun;
	public AudioClip RA_OnWallSFX;
	/// <summary>
	/// Longest a charge may last, in seconds.
	/// </summary>
	public float RA_maxTime = 6f;
	float RA_timer = 0f;
	/// <summary>
	/// Only arms the charge: it stops the agent, sets runAttack and plays WizHeal. FixedUpdateTick
	/// already pushes the creature forward, and RunAttackEvent starts the timed coroutine.
	/// </summary>
	void RunAttack() {
		_ai.canMove = false;
		_ai.enableRotation = false;
		runAttack = true;
		anim.SetTrigger ("WizHeal");
		curUseSkillTime = Time.time + useSkillCD * UnityEngine.Random.Range (0.8f, 1.2f);
	}
	public void RunAttackEvent()
	{
		RA = RunAttackCoroutine();
		StartCoroutine(RA);
	}
	/// <summary>
	/// Checked every physics step. The charge ends on a wall within one unit ahead, after
	/// RA_maxTime, or when the creature did not move since the last step. A wall hit plays a sound,
	/// shakes the camera, vibrates and stuns the creature itself with RA_stanOnWallRun.
	/// </summary>
	IEnumerator RunAttackCoroutine()
	{
		_ai.canMove = false;
		_ai.enableRotation = false;
		runAttack = true;
		defaultAnimSpeed = animSpeed;
		animSpeed = 1.3f;
		run = true;
		speed_mod = 7f;
		rotateSpeedOld = speed_rotate;
		speed_rotate = 0f;
		RA_timer = Time.time + RA_maxTime;
		Vector2 oldPosition = Vector2.zero;
		while (runAttack) {
			bool resultRayCast = Physics2D.Raycast (transform.position, myTransform.right, 1,obstaclesLayer);
			if (resultRayCast || Time.time > RA_timer || (Vector2)transform.position==oldPosition) {
				runAttack = false;
				run = false;
				speed_mod =1f;
				animSpeed = defaultAnimSpeed;
				curUseSkillTime = Time.time + useSkillCD * UnityEngine.Random.Range (0.8f, 1.2f);
				speed_rotate = rotateSpeedOld;
				if (resultRayCast) {
					if (RA_OnWallSFX != null) {
						SFXController.Instance.PlaySFX (RA_OnWallSFX, myTransform.position);
					}
					MMVibrationManager.Haptic(HapticTypes.Success);
					CameraController.Instance.Shake (0.25f, 0.4f, false);
					_creature.AddEffect(RA_stanOnWallRun);
				}
				yield break;
			}
            {
				speed_rotate = rotateSpeedOld;
			}
			UpdateAnimator();
			oldPosition = myTransform.position;
			yield return new WaitForFixedUpdate();
		}
	}
	/// <summary>
	/// During a charge, enemies take RA_collisionDamage with RA_collisionCrit plus the stun debuff,
	/// containers take 5, and a static object ends the charge.
	/// </summary>
	void OnCollisionEnter2D(Collision2D collision) {
		if (runAttack) {
			if (collision.gameObject.GetComponent<Creature> () != null && collision.gameObject.GetComponent<Creature> ().faction != _creature.faction) {
				CameraController.Instance.Shake (0.15f, 0.12f, false);
				MMVibrationManager.Haptic (HapticTypes.LightImpact);
				collision.gameObject.GetComponent<Creature> ().SetDamage (RA_collisionDamage, RA_collisionCrit);
				collision.gameObject.GetComponent<Creature> ().AddEffect (RA_stanOnWallRun);
			} else if (collision.gameObject.GetComponent<Container> () != null) {
				CameraController.Instance.Shake (0.15f, 0.12f, false);
				MMVibrationManager.Haptic (HapticTypes.LightImpact);
				collision.gameObject.GetComponent<Container> ().SetDamage (5f);
			} else if (collision.gameObject.isStatic) {
				CameraController.Instance.Shake (0.15f, 0.2f, false);
				MMVibrationManager.Haptic (HapticTypes.MediumImpact);
				runAttack = false;
			}
		}
	}
	public bool fireEffect = false;
	#region coroutines
	/// <summary>
	/// Undoes the fire ring's freeze and hides its particle.
	/// </summary>
	public void StopAreaFireCoroutine () {
		fireEffect= false;
		speed_mod=1f;
		animSpeed = defaultAnimSpeed;
		childParticleFire.SetActive(false);
	}

	#endregion
	private float shieldDownNext = 0;
	public float shieldCD = 0f;


	void OnDrawGizmos()
	{
	}
	/// <summary>
	/// Walks backwards so RemoveAt leaves unchecked entries in place, dropping destroyed or
	/// inactive minions.
	/// </summary>
	void UpdateSpawnedList() {
		if (spawnList.Count > 0) {
			for (int i = spawnList.Count-1; i >= 0; i--) {
				if (spawnList[i]==null || !spawnList[i].activeInHierarchy) {
					spawnList.RemoveAt(i);
				}
			}
		}
	}
	/// <summary>
	/// Teleporters jump to a random point within 1.3 units of the destination when the cooldown is
	/// over or the way is blocked. A jump sets a 3.5 s cooldown; a blocked landing sets 0.5 s and
	/// falls through to walking. The agent's max speed is speed_move × speed_mod × speed_modSlowly
	/// × 0.4 × staing, e.g. 5 × 1 × 1 × 0.4 × 1 = 2.
	/// </summary>
	protected void MoveTo (Vector2 targetPosition)
	{
		if (behaviorsList.Contains (BEHAVIORS.TELEPORTER)) {
			if (Time.time > teleportCooldown || ObstacleToTarget (targetPosition, true)) {
				Vector2 newPos = targetPosition;
				newPos.x += UnityEngine.Random.Range (-1.3f, 1.3f);
				newPos.y += UnityEngine.Random.Range (-1.3f, 1.3f);
				if (ObstacleToTarget (newPos, true)) {
					teleportCooldown = Time.time + 0.5f;
				} else {
					Destroy (Instantiate (rollParticles, myTransform.position, Quaternion.identity) as GameObject, 1f);
					transform.position = newPos;
					Destroy (Instantiate (rollParticles, myTransform.position, Quaternion.identity) as GameObject, 1f);
					teleportCooldown = Time.time + 3.5f;
					return;
				}
			}
		}
		if (_ai != null && _ai.enabled) {
			_ai.rotationSpeed = speed_rotate*95f*staing;
			_ai.maxSpeed = speed_move*speed_mod*speed_modSlowly*0.4f*staing;
			_ai.destination = targetPosition; //Destination must be last
		} else {
			Move ((targetPosition- (Vector2)transform.position).normalized*speed_mod);
		}
	}


	/// <summary>
	/// Picks the nearest trigger target within agrRange that belongs to another faction and has
	/// lockAsTarget set, pruning null or inactive entries. If none is nearer, the current _target
	/// is kept and checked again below.
	/// </summary>
	void UpdateTarget()
	{
		if (trigger == null || trigger.targetsList == null || !trigger.isActiveAndEnabled || trigger.targetsList.Count == 0) {
			return;
		}
		float smallestDist = agrRange * agrRange;
		for (int i = trigger.targetsList.Count - 1; i >= 0; i--) {
            if (trigger.targetsList[i] == null || !trigger.targetsList[i].gameObject.activeInHierarchy)
            {
                trigger.targetsList.RemoveAt(i);
            }
            else
            {
                if (trigger.targetsList.Count == 0)
                {
                    return;
                }
                if (trigger.targetsList[i].GetComponent<Creature>() != null && trigger.targetsList[i].GetComponent<Creature>().faction != _creature.faction)
                {
                    if ((transform.position - trigger.targetsList[i].position).sqrMagnitude < smallestDist && trigger.targetsList[i].GetComponent<Creature>().lockAsTarget)
                    {
                        smallestDist = (transform.position - trigger.targetsList[i].position).sqrMagnitude;
                        _target = trigger.targetsList[i];
                    }
                }
            }
        }

		if (_target!=null) {
			// A stealthy, same-faction or hidden target is dropped. A kept target cancels
			// wandering and marks firstTarget.
			if (_target.GetComponent<Controller>().stealth || _target.GetComponent<Creature>().faction == _creature.faction || ObstacleToTarget (_target.position, true)) { //stealth and other target filter
				_target = null;
				return;
			}
			targetPos = Vector2.zero;
			if (!firstTarget) {
				firstTarget = true;
				speed_mod = 1f;
			}
        }
	}
	/// <summary>
	/// Обновляет переменную состояния анимации Move в соответствии с текущей скоростью
	/// </summary>
	protected void UpdateAnimator()
	{
		// With an agent, Move is on while a real destination is unreached. Without one, it is on
		// when squared velocity is at least 0.001.
		if (_ai != null) {
			anim.SetBool ("Move", (_ai.destination.x != Mathf.Infinity && !_ai.reachedDestination));

		} else {
			anim.SetBool ("Move", ((int)(rigid.velocity.sqrMagnitude * 1000) > 0));
		}
    }
	/// <summary>
	/// Makes this creature a pet for time seconds. It keeps the particle to destroy later, moves to
	/// the Pets layer and starts controlTime, which adopts the wizard's faction.
	/// </summary>
	public void Control(Transform particle, float time = 20f, Transform wizard = null) {
		friendly = true;
		this.particle = particle;
		trigger.targetsList.Clear(); //Looking for targets
		trigger.UpdateList();
		control_IE = controlTime (particle: particle, time: time, wizard: wizard);
		gameObject.layer = LayerMask.NameToLayer ("Pets");
		StartCoroutine (control_IE);
	}
	/// <summary>
	/// Undoes Control once. It destroys the particle, stops following, restores the faction, then
	/// re-scans with callToFind so nearby enemies re-scan too. Finally it tells the pet UI and
	/// returns to the Mobs layer.
	/// </summary>
	public void ControllOff() {
		if (friendly) {
			if (particle != null) {
				Destroy (particle.gameObject);
			}
			particle = null;
			followTarget = null;
			_creature.faction = oldFaction;
			friendly = false;
			OverlapTargets (true);
			GameManager.Instance.PetUI.OnDie(_creature);
			gameObject.layer = LayerMask.NameToLayer("Mobs");
		}
	}
	/// <summary>
	/// Rebuilds the trigger list from an 8 unit circle centred one unit ahead. It keeps alive
	/// creatures of another faction with lockAsTarget set, excluding itself. With callToFind their
	/// AIControllers re-scan one level deep, since those calls pass false.
	/// </summary>
	public void OverlapTargets(bool callToFind = false) {
		if (trigger != null && trigger.isActiveAndEnabled) {
			trigger.targetsList.Clear (); //Looking for targets
			trigger.UpdateList ();
			foreach (var hit in Physics2D.OverlapCircleAll((Vector2)(transform.position + myTransform.right), 8f, targets))
			{
				if (hit.transform != myTransform && hit.GetComponent<Creature>() != null && hit.GetComponent<Creature>().faction != _creature.faction && hit.GetComponent<Creature>().lockAsTarget && hit.GetComponent<Creature>().alive)
				{
					trigger.targetsList.Add (hit.transform);
					if (callToFind && (hit.GetComponent<AIController> () != null)) {
						hit.GetComponent<AIController> ().OverlapTargets ();
					}
				}
			}
			UpdateTarget ();
		}
	}
	/// <summary>
	/// The faction changes before the scan, so the scan sees the pet's former allies as enemies.
	/// ControllOff runs when the time is up.
	/// </summary>
	IEnumerator controlTime(Transform particle, float time, Transform wizard) {
		followTarget = wizard;
		oldFaction = _creature.faction;
		_creature.faction = followTarget.GetComponent<Creature> ().faction;
		_target = null;
		targetPos = Vector2.zero;
		OverlapTargets ();
		yield return new WaitForSeconds(time);
		ControllOff();
	}
	/// <summary>
	/// Forces the death explosion by adding the flag, zeroing HP and calling Death. A duplicate
	/// flag is harmless since only Contains reads the list.
	/// </summary>
	public void AddExplosionOnDie() {
		behaviorsList.Add(BEHAVIORS.EXPLORATION_ON_DIE);
		_creature.HP_cur = 0f;
		_creature.Death();
	}
	/// <summary>
	/// Player-faction pets first notify every player and the pet UI. Then control ends, explosions
	/// hit, minions die and new creatures spawn.
	/// </summary>
	public void OnDeath() {
		#region Summon Analys Scroll
		if (_creature.faction == Factions.Player) {
			foreach (Character player in GameManager.Instance.playerList) {
				player.CheckControlled (this);
			}
			GameManager.Instance.PetUI.OnDie(_creature);
		}
		#endregion
		ControllOff ();
		if (behaviorsList.Contains (BEHAVIORS.EXPLORATION_ON_DIE) || behaviorsList.Contains (BEHAVIORS.EXPLORATION_ON_DIE_DAMAGE_FRIENDS)) {
			bool damageFriends = behaviorsList.Contains (BEHAVIORS.EXPLORATION_ON_DIE_DAMAGE_FRIENDS);
			if (explorationGo != null) {
				Destroy (Instantiate (explorationGo, myTransform.position, myTransform.rotation) as GameObject, 2f);
			}
			// One unit radius. Containers take 1. Creatures take full Damage: everyone with
			// explorateAll, otherwise enemies, or only allies with
			// EXPLORATION_ON_DIE_DAMAGE_FRIENDS.
			foreach (Collider2D hit in Physics2D.OverlapCircleAll((Vector2)transform.position, 1f, targets)) {
				if (hit.GetComponent<Container> () != null) {
					hit.GetComponent<Container> ().SetDamage (1f);
				} else if (hit.GetComponent<Creature> () != null) {
					if (explorateAll || (!damageFriends && hit.GetComponent<Creature> ().faction != _creature.faction) || (damageFriends && hit.GetComponent<Creature> ().faction == _creature.faction)) {
						hit.GetComponent<Creature> ().SetDamage (_creature.Damage, 1f, true, this);
					}
				}
			}
            if(_creature.ExplosionSound!=null)
            {
                SFXController.Instance.PlaySFX(_creature.ExplosionSound, myTransform.position);
            }
		}

		if (behaviorsList.Contains (BEHAVIORS.SPAWN_AT_FIGHT)  && spawnList.Count > 0) {
			foreach(GameObject minion in spawnList)
			{
				if (minion != null) {
					// Damage of current HP plus one is enough to kill each minion.
					minion.GetComponent<Creature> ().SetDamage (minion.GetComponent<Creature> ().HP_cur + 1f, 1f, false);
				}
			}
		}
		if (behaviorsList.Contains (BEHAVIORS.SPAWN_ON_DIE)) { //Add spawn creature on death (Mini Slimes in XP)

			// The integer Random.Range excludes its upper bound, so 1 to 5 creatures spawn.
			for (int i = UnityEngine.Random.Range(1, 6); i > 0; i--) {
				GameObject _new = PhotonNetwork.Instantiate (spawnedGo.name,(Vector2)transform.position + new Vector2 (UnityEngine.Random.Range (-0.5f, 0.5f), UnityEngine.Random.Range (-0.5f, 0.5f)), myTransform.rotation, 0, null);
				_new.SetActive (true);
				_new.GetComponent<Animator> ().SetTrigger ("GetDamage");
				GameManager.Instance.AddMob (_new.GetComponent<AIController>());
			}
		}
		// Only above level 10, making 1 to 3 splits. The divisions apply to the spawned prefab's
		// own stats; e.g. level 12 and XP 50 become level 2 and XP 5. XP is clamped to 1 to 999
		// afterwards.
		if (behaviorsList.Contains (BEHAVIORS.SPAWN_SELF_ON_DIE) && _creature.lvl > 10) { //Add spawn creature on death (Mini Slimes in XP)
			//Slime
			for (int i = UnityEngine.Random.Range(1, 4); i > 0; i--) {
				GameObject _new = PhotonNetwork.Instantiate (spawnedGo.name,(Vector2)transform.position + new Vector2 (UnityEngine.Random.Range (-0.5f, 0.5f), UnityEngine.Random.Range (-0.5f, 0.5f)), myTransform.rotation, 0, null);
				_new.SetActive (true);
				Mob split = _new.GetComponent<Mob>();
				split.HP_cur /= 5f;
				split.HP_max /= 5f;
				split.attackDamage /= 6f;
				split.lvl /= 5;
				split.mobPrice /= 15;
				split.mobPriority = Mob.MobPriority.normal;
				split.upper = Mob.MobUppers.normal;
				split.XP_price /= 10;
				split.XP_price = Mathf.Clamp (split.XP_price, 1, 999);
                split.buffsList.Clear();
				split.dropedGo.Clear ();
				// Splits of a controlled parent get its pre-control faction back.
				if (friendly) {
					split.faction = oldFaction;
				}
				// A third child object, if present, is removed from each split.
				if (split.transform.childCount > 2) {
					Destroy (split.transform.GetChild (2).gameObject);
				}
				_new.GetComponentInChildren<SpriteRenderer> ().color = Color.white;
				AIController splitAI = _new.GetComponent<AIController> ();
				splitAI.friendly = false;
				splitAI.speed_move *= 1.25f;
				// Removing SPAWN_SELF_ON_DIE stops splits from splitting again; they also lose
				// COMBAT_DISTANCE.
				if (splitAI.behaviorsList.Contains (BEHAVIORS.SPAWN_SELF_ON_DIE)) {
					splitAI.behaviorsList.Remove (BEHAVIORS.SPAWN_SELF_ON_DIE);
				}
				if (splitAI.behaviorsList.Contains(BEHAVIORS.COMBAT_DISTANCE)){
					splitAI.behaviorsList.Remove(BEHAVIORS.COMBAT_DISTANCE);
				}
				_new.transform.localScale /= 1.5f;
				_new.GetComponent<Animator>().SetTrigger("GetDamage");
                GameManager.Instance.AddMob(_new.GetComponent<AIController>());
            }
		}
	}
}
