/*
 * A networked projectile that moves, hits and then pierces, chains, returns, sticks or is removed.
 * Init sets direction, faction, damage and hit limits. Through InitRPC, which the owner sends to
 * all clients online and which is called directly offline, it sets velocity, rotation and faction
 * on each copy. OnTriggerEnter2D sorts each contact into wall, creature, container or
 * attack-activated object; online only the owner broadcasts the matching RPC, using the other
 * object's view ID. The hit handlers lower maxTargets and maxNeighbours, deal damage, and then
 * re-call Init to chain toward the nearest enemy within explRadius, send the projectile home,
 * leave it stuck in place, or destroy it. FixedUpdate steers toward a target found by
 * findTargetTrigger and drives the return flight.
 */
using System.Collections; 
using System.Collections.Generic; 
using UnityEngine; 
using Photon.Pun;
using System;

public class ArrowController : MonoBehaviourPun
{
	/// <summary>
	/// Faction of the shooter, overwritten by InitRPC; creatures of this faction are skipped by the
	/// direct-hit handler and by every splash search.
	/// </summary>
	[HeaderAttribute("For manual input")]
	public c.Factions parent;

    /// <summary>
    /// Layers counted as walls; a contact on any of them goes to EnterWallRPC.
    /// </summary>
    public LayerMask obstacles;
	/// <summary>
	/// When set, a finished projectile re-inits with maxNeighbours 0 and flies back to the thrower
	/// taken from source instead of being destroyed.
	/// </summary>
	public bool returnToFather;
	/// <summary>
	/// Splash mode: a hit also damages enemies within explRadius that have no obstacle between them
	/// and the impact point.
	/// </summary>
	public bool explOnDestr;
	/// <summary>
	/// Damage per hit; lowered to 80 percent on each chain hop or pierce.
	/// </summary>
	[SerializeField]
	public float dmg;

    /// <summary>
    /// Optional homing sensor; its first listed target pulls the projectile in FixedUpdate.
    /// </summary>
    public RangeTrigger findTargetTrigger; 
    public GameObject explParticles; 
    public GameObject wallParticles; 
    /// <summary>
    /// Chain mode: after a hit the projectile re-inits toward the nearest enemy within explRadius
    /// until maxNeighbours runs out.
    /// </summary>
    public bool findNeighbours;
	public Debuff debuff;
	public Debuff[] randomDebuffArray;
	/// <summary>
	/// Percent; compared with Random.value after dividing by 100, so 25 gives a 0.25 chance, rolled
	/// separately for debuff and for randomDebuffArray.
	/// </summary>
	[Range(0,100)]public float debuffChance;
	public float speedMod = 1f;
	private float explRadius;
	/// <summary>
	/// Hits left before the projectile stops; each handler subtracts one before deciding, so the
	/// default 1 ends a plain projectile on its first hit.
	/// </summary>
	private int maxTargets = 1;
	private int maxNeighbours = 1;
	public bool useDoubleDamage;
	/// <summary>
	/// Mob class that takes 1.5 times dmg from a direct hit, and 0.75 instead of 0.5 of dmg from
	/// creature-hit splash, when useDoubleDamage is set.
	/// </summary>
	public Mob.MobClassess doubleDamage;
	private float stunMod = 1;
	private float criticalChance = 1;
	/// <summary>
	/// Multiplied with criticalChance and passed to Creature.SetDamage as one value.
	/// </summary>
	private float criticalMod = 1;
	/// <summary>
	/// Weapon effects passed with direct creature hits and checked for destroyContainers on
	/// container hits; Init only appends to this list.
	/// </summary>
	private List<ItemEffectWeapon> effects = new List<ItemEffectWeapon>();
	public Vector2 dir;
	private bool strAttack;

    [HeaderAttribute("AUDIO")]
    public AudioClip StartSound;
    public AudioClip[] StartSoundAlt;
    public AudioClip HitSound; 
    public AudioClip[] HitSoundAlt;
    public AudioClip HitWallSound;
    public AudioClip[] HitWallSoundAlt;
    public AudioClip HitContainterSound;
    public AudioClip[] HitContainterSoundAlt;

    /// <summary>
    /// The shooter, either a Transform or a MonoBehaviour. It is the damage source and the return
    /// target, and it lets container and ActivateOnAttack hits count only when it is a Controller.
    /// </summary>
    private UnityEngine.Object source;

    /// <summary>
    /// Transform the returning projectile homes on; set only in Init's finishing branch.
    /// </summary>
    private Transform par;
	/// <summary>
	/// Contacts are ignored until Init has run, so nothing is hit before damage and faction are
	/// set.
	/// </summary>
	public bool inited;


	private bool once;

	/// <summary>
	/// Arms or re-arms the projectile. Hit handlers call it again to chain, with a new direction
	/// and lower dmg, or to finish, with maxNeighbours 0. Only a non-null source replaces the
	/// stored one, so re-inits keep the original thrower.
	/// </summary>
	public void Init(Vector2 direction, c.Factions parent, float dmg, float stunMod = 1, int maxTargets = 1, float criticalChance = 1, float criticalMod = 1, float explRadius = 0, int maxNeighbours = 1, SFXController sfx = null, bool strAttack = false, UnityEngine.Object source = null, List<ItemEffectWeapon> effects = null)
	{
		if(source != null)
		{
			this.source = source;
		}
		// maxNeighbours is 0 when a hit handler re-inits after its chain ran out or its last target
		// was hit, so this is the "finished" case. A copy on another client, which has no source,
		// leaves the way back to the owner's.
		if ((findNeighbours || returnToFather) && maxNeighbours == 0)
		{
			if (returnToFather && this.source != null)
			{
				// source is either the thrower's Transform itself or a component on the thrower.
				if(source is Transform) {
					par = (Transform)source;
				}
				else {
					par = ((MonoBehaviour)source).transform;
				}
				// Aims back at the thrower at 1.5 times unit length: with the thrower 4 units to
				// the left this gives (-1.5, 0), which InitRPC turns into 18 times speedMod.
				// FixedUpdate then replaces it with a fixed 12.
				direction = (par.position - transform.position).normalized * 1.5f;
			}
			else if (photonView && photonView.IsMine || !GameManager.Instance.isConnected)
			{
				PhotonNetwork.Destroy(gameObject);
			}
		}
		// Online only the owning client broadcasts InitRPC, so every copy gets the same velocity
		// and rotation; on other clients the call only sets the local fields below.
		if(GameManager.Instance.isConnected) {
			if(photonView && photonView.IsMine)
				photonView.RPC("InitRPC", RpcTarget.All, direction, parent);

		}
		else {
			InitRPC(direction, parent);
		}
		// These values stay local to the client that called Init and are not sent with the RPC.
		this.dmg = dmg;
		this.dir = direction;
		this.stunMod = stunMod;
		this.maxTargets = maxTargets;
		this.maxNeighbours = maxNeighbours;
		this.criticalChance = criticalChance;
		this.criticalMod = criticalMod;
		this.explRadius = explRadius;
		this.strAttack = strAttack;

		if(effects != null && effects.Count > 0)
		{
			this.effects.AddRange(effects.ToArray());
		}

		// The child trigger, if there is one, gets the same faction as the projectile.
		if(GetComponentInChildren<RangeTrigger>())
			GetComponentInChildren<RangeTrigger>().faction = parent;
        inited = true;
	}

    /// <summary>
    /// Runs on every client: plays the start sound and sets velocity, rotation and faction.
    /// </summary>
    [PunRPC]
    public void InitRPC(Vector2 direction, c.Factions parent)
	{
		if (SFXController.Instance)
		{
			// When alternative clips exist, each play has a 50 percent chance of using one of
			// them, picked uniformly, instead of the single clip; the other sound blocks follow
			// the same pattern.
			if (StartSoundAlt.Length > 0 && UnityEngine.Random.value < 0.5f)
			{
				SFXController.Instance.PlaySFX(StartSoundAlt[UnityEngine.Random.Range(0, StartSoundAlt.Length)], transform.position);
			}
			else
			{
				SFXController.Instance.PlaySFX(StartSound, transform.position);
			}
		}
		// Speed is 12 times the direction's length times speedMod, so a unit direction at speedMod
		// 1 gives 12 and a zero direction stops the projectile.
		GetComponent<Rigidbody2D>().velocity = direction * 12 * speedMod;
		// Turns the local x axis along the flight; a straight-up direction gives Atan2(1, 0),
		// which is 90 degrees.
		float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		this.parent = parent;
	}

	void FixedUpdate()
	{
		
	
		// While the sensor holds a live first target, speedMod grows by 30 percent each physics
		// step and the velocity is reset toward that target.
		if (findTargetTrigger != null && findTargetTrigger.targetsList.Count > 0 && findTargetTrigger.targetsList[0] != null && !once)
		{
			once = false;
			speedMod *= 1.3f;
			// dir is not normalized, so speed also grows with distance: a target 2 units away at
			// speedMod 1.3 gives 31.2.
			dir = findTargetTrigger.targetsList[0].position - transform.position;


			try
			{
				// Keeps the repeated 1.3 factor bounded; 1.3 to the 18th power is about 112, so
				// from step 18 on the value stays at 100.
				speedMod = Mathf.Clamp(speedMod, -100, 100);
				GetComponent<Rigidbody2D>().velocity = dir * 12 * speedMod;
			}
			catch(Exception e)
			{
				Debug.LogError(e);
				if (photonView && photonView.IsMine || !GameManager.Instance.isConnected)
				{
					PhotonNetwork.Destroy(gameObject);
				}
			}

			float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
			transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
		}
		// Returning projectile: within 0.45 squared units (about 0.67 units) of the thrower it
		// hands itself back, hides, and is destroyed 30 seconds later (online at once over the
		// network, as a hidden object runs no coroutine). Otherwise it flies toward the thrower at
		// a fixed 12 units per second.
		if(returnToFather && par) {
			if((par.transform.position - transform.position).sqrMagnitude < 0.45f) {
				par.GetComponent<Controller>().ShieldThrowGet();
				if(gameObject) {
					if (!GameManager.Instance.isConnected)
					{
						Destroy(gameObject, 30);
					}
					else
					{
						PhotonNetwork.Destroy(gameObject);
					}
					
					gameObject.SetActive(false);
				}
			}
			else {
				GetComponent<Rigidbody2D>().velocity = (par.transform.position - transform.position).normalized * 12;
			}
		}
	}

	/// <summary>
	/// Wall hit, run on every client. Splash and chain projectiles burst, hit enemies in view, and
	/// may chain to the nearest one or return home; plain projectiles stick in the wall.
	/// </summary>
	[PunRPC]
	public void EnterWallRPC()
	{
		if (SFXController.Instance)
		{
			if (HitWallSoundAlt.Length > 0 && UnityEngine.Random.value < 0.5f)
			{
				SFXController.Instance.PlaySFX(HitWallSoundAlt[UnityEngine.Random.Range(0, HitWallSoundAlt.Length)], transform.position);
			}
			else
			{
				SFXController.Instance.PlaySFX(HitWallSound);
			}
		}

		if (explOnDestr || findNeighbours)
		{
			Destroy(Instantiate(explParticles, transform.position, transform.rotation), 1);
			Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, explRadius);

			// d starts at 99 squared units, so only enemies closer than about 9.95 units can
			// become the chain target.
			float d = 99;
			Transform target = null;

			// A wall uses up one target and one neighbour, like a creature.
			maxTargets--;
			maxNeighbours--;
			foreach (Collider2D col in colls)
			{
				if (col.GetComponent<Creature>() && col.GetComponent<Creature>().faction != parent)
				{
					// Enemies whose Controller reports an obstacle toward the impact point get
					// neither damage nor a chance to be the next target.
					if (col.GetComponent<Controller>().ObstacleToTarget(transform.position))
					{
						continue;
					}

					if (explOnDestr)
					{
						// Splash from a wall is applied only by the owner, or locally offline, so
						// it is dealt once and not once per client.
						if (photonView && photonView.IsMine || !GameManager.Instance.isConnected)
						{
							col.GetComponent<Creature>().SetDamage(dmg);
						}
					}
					else if (findNeighbours)
					{
						if(((col.transform.position - transform.position).sqrMagnitude < d)) {
							target = col.transform;
							d = (col.transform.position - transform.position).sqrMagnitude;
						}
					}
				}
			}
			// && binds tighter than ||, so this reads as (target found and targets left) or
			// returnToFather. A chain hop aims at 3 times unit length, which is 36 at speedMod 1,
			// with dmg cut to 80 percent. With no target, the projectile re-inits with a zero
			// direction and maxNeighbours 0, which sends it home.
			if (target != null && maxTargets > 0 || returnToFather)
			{
				Init((target != null && maxTargets > 0 ) ? (target.position - transform.position).normalized * 3 : Vector3.zero, parent, dmg * 0.8f, stunMod, target ? maxTargets : 0, criticalChance, criticalMod, explRadius, target ? maxNeighbours : 0, null, strAttack, source);
			}
			else if (photonView && photonView.IsMine || !GameManager.Instance.isConnected)
			{
				PhotonNetwork.Destroy(gameObject);
			}
		}
		else
		{
			// Sticking in a wall: network sync, physics and collider are stripped so the arrow
			// stays put as decoration until the delayed destroy. Online the view stays for the
			// owner's network destroy.
			if (GetComponent<PhotonRigidbody2DView>())
			{
				Destroy(GetComponent<PhotonRigidbody2DView>());
			}
			if (GetComponent<PhotonView>() && !GameManager.Instance.isConnected)
			{
				Destroy(GetComponent<PhotonView>());
			}
			Destroy(GetComponent<Rigidbody2D>());
			Destroy(GetComponent<Collider2D>());

			

			// Wall particles appear only when the other-effects video setting is on.
			if (wallParticles && SettingsManager.Instance.vid_otherEffects.isOn)
			{
				Destroy(Instantiate(wallParticles, transform.position, transform.rotation), 1);
			}
			if (!GameManager.Instance.isConnected)
			{
				Destroy(gameObject, 6);
			}
			else
			{
				StartCoroutine(DestroyDelay(6));
			}
		}
	}

	/// <summary>
	/// Waits and then destroys the projectile over the network, only on the owner or offline. On
	/// other clients the coroutine ends at once, and their copy goes when the owner's network
	/// destroy arrives.
	/// </summary>
	IEnumerator DestroyDelay(float time)
	{
		if (photonView && photonView.IsMine || !GameManager.Instance.isConnected)
		{
			yield return new WaitForSeconds(time);
			PhotonNetwork.Destroy(gameObject);
		}
		
		
	}

	/// <summary>
	/// Direct creature hit, run on every client online. Same-faction and Immortal creatures are
	/// ignored and use up no target. After damage and debuffs, the counters drop and the projectile
	/// splashes, chains, pierces, returns, sticks in the creature, or is destroyed.
	/// </summary>
	public void EnterCreatureRPC(GameObject coll)
	{
		Creature creature = coll.GetComponent<Creature>();
		if (creature.faction == parent || creature.Immortal)
			return;
		if (explParticles)
		{
			Destroy(Instantiate(explParticles, transform.position, transform.rotation), 1);
		}

		if(SFXController.Instance) {
			if(HitSoundAlt.Length > 0 && UnityEngine.Random.value < 0.5f) {
				SFXController.Instance.PlaySFX(HitSoundAlt[UnityEngine.Random.Range(0, HitSoundAlt.Length)], transform.position);
			}
			else {
				SFXController.Instance.PlaySFX(HitSound);
			}
		}

		// The creature's stun modifier is set before SetDamage runs.
		creature.stunningMod = stunMod;

		// For the matching mob class, dmg 10 becomes 15, and true is passed in the slot that
		// strAttack fills otherwise.
		if (useDoubleDamage && creature is Mob && doubleDamage == ((Mob)creature).mobClass)
			creature.SetDamage(dmg * 1.5f, criticalChance * criticalMod, false, source, true, false, this, effects);
		else
			creature.SetDamage(dmg, criticalChance * criticalMod, false, source, strAttack, false, this, effects);

		// The fixed debuff and one random entry from randomDebuffArray are rolled independently
		// with the same chance, so a creature can get both.
		if (debuff && UnityEngine.Random.value < debuffChance/100)
		{
			creature.AddEffect(debuff, true);
		}

		if (randomDebuffArray != null && randomDebuffArray.Length > 0 && UnityEngine.Random.value < debuffChance/100)
		{
			creature.AddEffect(randomDebuffArray.Length == 1 ? randomDebuffArray[0] : randomDebuffArray[UnityEngine.Random.Range(0, randomDebuffArray.Length)], true);
		}
		

		maxTargets--;
		maxNeighbours--;
		if (explOnDestr || findNeighbours)
		{
			Destroy(Instantiate(explParticles, transform.position, transform.rotation), 1);

			if(findNeighbours && maxNeighbours <= 0) {
				if (returnToFather)
				{
					Init(Vector3.zero, parent, dmg * 0.8f, stunMod, 0, criticalChance, criticalMod, explRadius, 0, null, strAttack, source);
				}
				else if (photonView && photonView.IsMine || !GameManager.Instance.isConnected)
				{
					PhotonNetwork.Destroy(gameObject);
				}
			}



			Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, explRadius);

			float d = 99;
			Transform target = null;

			foreach (Collider2D col in colls)
			{
				if (col.GetComponent<Creature>() && col.GetComponent<Creature>().faction != parent)
				{
					// The creature just hit is left out of splash and cannot be picked as the next
					// target.
					if(col == coll.GetComponent<Collider2D>())
						continue;
					if (col.GetComponent<Controller>().ObstacleToTarget(transform.position))
					{
						continue;
					}

					if (explOnDestr)
					{
						// Splash deals half of dmg, or 0.75 for the doubled mob class, so dmg 10
						// gives 5 or 7.5. It passes 1 where a direct hit passes criticalChance
						// times criticalMod, and it passes no effects.
						if (useDoubleDamage && col.GetComponent<Mob>() && doubleDamage == ((Mob)col.GetComponent<Creature>()).mobClass)
							col.GetComponent<Creature>().SetDamage(dmg * 0.75f, 1f, false, source, false, false, this);
						else
							col.GetComponent<Creature>().SetDamage(dmg * 0.5f, 1f, false, source, false, false, this);
					}
					else if (findNeighbours)
					{
						if(((col.transform.position - transform.position).sqrMagnitude < d)) {
							target = col.transform;
							d = (col.transform.position - transform.position).sqrMagnitude;
						}
					}
				}
			}
			
				
			// A creature-hit hop uses a unit direction, 12 at speedMod 1, and carries the counters
			// already lowered above.
			if (findNeighbours && target != null && maxNeighbours > 0)
			{
				Init((target.position - transform.position).normalized, parent, dmg * 0.8f, stunMod, maxTargets, criticalChance, criticalMod, explRadius, maxNeighbours, null, strAttack, source);
			}
			else if (maxTargets <= 0 || (findNeighbours && maxNeighbours <= 0)  || (findNeighbours && target == null) )
			{
				if (returnToFather)
				{
					Init(Vector3.zero, parent, dmg * 0.8f, stunMod, 0, criticalChance, criticalMod, explRadius, 0, null, strAttack, source);
				}
				else if (photonView && photonView.IsMine || !GameManager.Instance.isConnected)
				{
					PhotonNetwork.Destroy(gameObject);
				}
			}
			

		}
		else if(maxTargets <= 0) {
			if (returnToFather)
			{
				Init(Vector3.zero, parent, dmg * 0.8f, stunMod, 0, criticalChance, criticalMod, explRadius, 0, null, strAttack, source);
			}
			else
			{
				if (!coll.GetComponent<BossAI>() || !coll.GetComponent<BossAI>().NotGetArrows)
				{
					Destroy(GetComponent<PhotonRigidbody2DView>());
					if (!GameManager.Instance.isConnected)
						Destroy(GetComponent<PhotonView>());
					Destroy(GetComponent<Rigidbody2D>(), 0.003f);
					Destroy(GetComponent<Collider2D>(), 0.003f);

					// Parented to the creature's first child, so the stuck arrow moves with the
					// creature until it is removed 10 seconds later.
					transform.SetParent(coll.transform.GetChild(0));

					if (!GameManager.Instance.isConnected)
					{
						Destroy(gameObject, 10f);
					}
					else
					{
						StartCoroutine(DestroyDelay(10));
					}
				}
				else
				{
					Destroy(gameObject);
				}
			}
		}
		
		// Every hit that leaves targets remaining reduces later damage by 20 percent, e.g. 10,
		// then 8, then 6.4; a chaining projectile's hop already did so in Init.
		if(maxTargets > 0 && !findNeighbours) {
			dmg *= 0.8f;
		}
	}

	/// <summary>
	/// Container hit. The owner or the offline game deals one point of damage, passing whether
	/// effects contain destroyContainers. Splash, chaining and return then work as for a creature
	/// hit, but a plain projectile sticks into the container after any container hit, whatever
	/// targets are left.
	/// </summary>
	public void EnterContainerRPC(GameObject coll)
	{
		if (SFXController.Instance)
		{
			if (HitContainterSoundAlt.Length > 0 && UnityEngine.Random.value < 0.5f)
			{
				SFXController.Instance.PlaySFX(HitContainterSoundAlt[UnityEngine.Random.Range(0, HitContainterSoundAlt.Length)], transform.position);
			}
			else
			{
				SFXController.Instance.PlaySFX(HitContainterSound);
			}
		}
		if (coll.GetComponent<Container>().DamageParticles)
		{
			Destroy(Instantiate(coll.GetComponent<Container>().DamageParticles, transform.position, Quaternion.identity), 1);
		}

		if (photonView && photonView.IsMine || !GameManager.Instance.isConnected)
		{
			coll.GetComponent<Container>().SetDamage(1, false, Creature.WeaponEffects_Contains(effects, WeaponEffects.destroyContainers));
		}

		maxTargets--;
		maxNeighbours--;
		if (explOnDestr || findNeighbours)
		{
			Destroy(Instantiate(explParticles, transform.position, transform.rotation), 1);
			Collider2D[] colls = Physics2D.OverlapCircleAll(transform.position, explRadius);

			float d = 99;
			Transform target = null;

			foreach (Collider2D col in colls)
			{
				if(col != coll && col.GetComponent<Creature>() && col.GetComponent<Creature>().faction != parent)
				{
					if (col.GetComponent<Controller>().ObstacleToTarget(transform.position))
					{
						continue;
					}

					if (explOnDestr)
					{
						if (photonView && photonView.IsMine || !GameManager.Instance.isConnected)
						{
							col.GetComponent<Creature>().SetDamage(dmg);
						}
					}
					else if (findNeighbours)
					{
						if ((col.transform.position - transform.position).sqrMagnitude < d)
						{
							target = col.transform;
							d = (col.transform.position - transform.position).sqrMagnitude;
						}
					}
				}
			}
			if(target != null && maxNeighbours > 0)
			{
				// A container-hit hop aims at 1.5 times unit length, 18 at speedMod 1.
				Init((target.position - transform.position).normalized * 1.5f, parent, dmg * 0.8f, stunMod, maxTargets, criticalChance, criticalMod, explRadius, maxNeighbours, null, strAttack, source);
			}
			else {
				if (returnToFather)
				{
					Init(Vector3.zero, parent, dmg * 0.8f, stunMod, target ? maxTargets : 0, criticalChance, criticalMod, explRadius, target ? maxNeighbours : 0, null, strAttack, source);
				}
				else if (photonView && photonView.IsMine || !GameManager.Instance.isConnected)
				{
					PhotonNetwork.Destroy(gameObject);
				}
			}
		}
		else
		{
			if (coll.transform != null)
			{
				Destroy(GetComponent<PhotonRigidbody2DView>());
				if (!GameManager.Instance.isConnected)
					Destroy(GetComponent<PhotonView>());
				Destroy(GetComponent<Rigidbody2D>());
				Destroy(GetComponent<Collider2D>());

				// Sticks to the container itself and is removed after 10 seconds.
				transform.SetParent(coll.transform);
				if (!GameManager.Instance.isConnected)
				{
					Destroy(gameObject, 10);
				}
				else
				{
					StartCoroutine(DestroyDelay(10));
				}
			}
			else
			{
				if (photonView.IsMine || !GameManager.Instance.isConnected)
				{
					PhotonNetwork.Destroy(gameObject);
				}
			}
		}
		
		
	}

	/// <summary>
	/// Network entry point: it resolves the view ID sent by the owner to the local object. An ID
	/// with no view on this client passes null.
	/// </summary>
	[PunRPC]
	public void EnterContainerRPC(int viewID)
	{
		EnterContainerRPC(PhotonNetwork.GetPhotonView(viewID)?.gameObject);
	}

	[PunRPC]
	public void EnterCreatureRPC(int viewID)
	{
		EnterCreatureRPC(PhotonNetwork.GetPhotonView(viewID)?.gameObject);
	}

	/// <summary>
	/// Routes one contact. The checks run in the order wall layer, creature, container,
	/// ActivateOnAttack, so a creature on an obstacle layer is treated as a wall. Online only the
	/// owner sends the RPC, while a creature or container without a PhotonView is handled locally
	/// by each client that sees the contact.
	/// </summary>
	protected void OnTriggerEnter2D(Collider2D coll)
    {
		if (!inited)
			return;
        // Shift binds tighter than &, so layer 8 tests mask bit 256.
        if ((1 << coll.gameObject.layer & obstacles) != 0)
        {
			if (GameManager.Instance.isConnected)
			{
				if(photonView && photonView.IsMine) {
					photonView.RPC("EnterWallRPC", RpcTarget.All);
				}
			}
			else
			{
				EnterWallRPC();
			}
		}
		else if (coll.GetComponent<Creature>())
		{
			if (GameManager.Instance.isConnected && coll.GetComponent<PhotonView>())
			{
				if (photonView && photonView.IsMine)
				{
					photonView.RPC("EnterCreatureRPC", RpcTarget.All, coll.GetComponent<PhotonView>().ViewID);
				}
			}
			else
			{
				EnterCreatureRPC(coll.gameObject);
			}

            
		}
		else if (coll.GetComponent<Container>() && source is Controller && !(coll.GetComponent<Container>().canBarricadeArch && (coll.transform.position - ((Controller)source).transform.position).sqrMagnitude <= 1f))
		{
			if (GameManager.Instance.isConnected && coll.GetComponent<PhotonView>())
			{
				if (photonView && photonView.IsMine)
				{
					photonView.RPC("EnterContainerRPC", RpcTarget.All, coll.GetComponent<PhotonView>().ViewID);
				}
			}
			else
			{
				EnterContainerRPC(coll.gameObject);
			}
		}
		else if(coll.GetComponent<ActivateOnAttack>() && source && source is Controller)
		{
			// The attack-activated object receives the shooter's creature, on the owner or
			// offline, and the projectile keeps flying.
			if (photonView && photonView.IsMine || !GameManager.Instance.isConnected)
			{
				coll.GetComponent<ActivateOnAttack>().SetDamage(((Controller)source)._creature);
			}
		}
    }
}
