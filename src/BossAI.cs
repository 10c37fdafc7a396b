using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

// Base of the bosses. A boss sits in a boss arena, or walks a normal floor as a "hero" (mob
// priority hero), where it has no boss panel and hunts only players within pursuitDistance.
public class BossAI : AIController
{
    [Header("Boss")]
    public bool FightStarted;
    public bool isHero;
    public bool NotGetArrows;
    public Mob mob;
    public PlayerController targetPC;
    public float nextSpawn;
    public float archNext;

    public GameObject statsPanel;
    public Image hpBar;
    public Text titleText;
    // Enabled when the boss dies (the arena's way out).
    public GameObject[] enableOnDeath = new GameObject[0];
    // Prefs counter raised by each kill in an arena; empty: the location's own key
    // (catacombsBoss...), which the world map shows through LvlStr.
    public string counterKey;

    // Hits fill the damage limit (see Creature.DamageReaction); when it is full the boss throws
    // off everything around it. It drains by a tenth of the limit per second.
    public float damageLimit = 30f;
    private float damageLimitValue;
    private bool dead;

    private static readonly int[] romanValues = { 1000, 900, 500, 400, 100, 90, 50, 40, 10, 9, 5, 4, 1 };
    private static readonly string[] romanDigits = { "M", "CM", "D", "CD", "C", "XC", "L", "XL", "X", "IX", "V", "IV", "I" };

    public static string LvlStr(int lvl)
    {
        if (lvl <= 0)
            return "";

        string roman = "";
        for (int i = 0; i < romanValues.Length; i++)
        {
            while (lvl >= romanValues[i])
            {
                roman += romanDigits[i];
                lvl -= romanValues[i];
            }
        }

        return " " + roman;
    }

    protected void Start()
    {
        _creature = GetComponent<Creature>();
        mob = GetComponent<Mob>();

        if (mob && mob.mobPriority == Mob.MobPriority.hero)
            isHero = true;
    }

    protected void Update()
    {
        damageLimitValue = Mathf.Clamp(damageLimitValue - damageLimit * 0.1f * Time.deltaTime, 0f, damageLimit);

        // A boss the GameManager does not tick runs its own creature tick (regeneration, effects).
        if (FightStarted && !GameManager.Instance.mobsAI.Contains(this))
        {
            _creature.UpdateTick();
            UpdateTick();
        }
    }

    public void Attack()
    {
        Attack(0);
    }

    public void ActivateSpawners(bool active)
    {
        foreach (Spawner spawner in FindObjectsOfType<Spawner>())
            spawner.enabled = active;

        foreach (SpawnerByLocation spawner in FindObjectsOfType<SpawnerByLocation>())
            spawner.enabled = active;
    }

    public void AddDamageLimitValue(float damage)
    {
        damageLimitValue += damage;
        if (damageLimitValue < damageLimit)
            return;

        damageLimitValue = 0f;

        foreach (Collider2D col in Physics2D.OverlapCircleAll(transform.position, 2f))
        {
            if (col.GetComponent<Creature>() && col.GetComponent<Creature>().faction != _creature.faction && col.GetComponent<Controller>())
                col.GetComponent<Controller>().PushMeFromPoint(transform.position, 1.5f);
        }

        ShakeScene(0.3f);
    }

    // 0: dynamic; any other value holds the boss in place (kinematic) for an attack animation.
    public void ChangeRigidType(int type)
    {
        rigid.bodyType = type == 0 ? RigidbodyType2D.Dynamic : RigidbodyType2D.Kinematic;
        if (type != 0)
            rigid.velocity = Vector2.zero;
    }

    // Keeps the nearest living target: the current one or a player, whichever is closer.
    public void CheckOtherTargets()
    {
        Transform best = null;
        float bestDistance = isHero ? pursuitDistance * pursuitDistance : float.MaxValue;

        if (HasTarget() && _target.GetComponent<Creature>() && _target.GetComponent<Creature>().alive
            && (_target.position - transform.position).sqrMagnitude < bestDistance)
        {
            best = _target;
            bestDistance = (_target.position - transform.position).sqrMagnitude;
        }

        foreach (Character player in GameManager.Instance.playerList)
        {
            if (player == null || !player.alive || !player.lockAsTarget || !player.gameObject.activeInHierarchy)
                continue;

            float distance = (player.transform.position - transform.position).sqrMagnitude;
            if (distance < bestDistance)
            {
                bestDistance = distance;
                best = player.transform;
                targetPC = (PlayerController)player.ctrl;
            }
        }

        _target = best;
        if (_target == null)
            OverlapTargets();
    }

    protected void RotateToTarget(GlobalDirection direction)
    {
        if (Time.timeScale == 0f || staing == 0f || !_target)
            return;

        Vector2 toTarget = _target.position - myTransform.position;
        // The named side of the body is turned toward the target: right, -right or -up.
        float angle = Mathf.Atan2(toTarget.y, toTarget.x) * Mathf.Rad2Deg
            + (direction == GlobalDirection.Left ? 180f : direction == GlobalDirection.Down ? 90f : 0f);

        myTransform.rotation = Quaternion.Slerp(myTransform.rotation, Quaternion.AngleAxis(angle, Vector3.forward), staing * speed_rotate * 0.015f);
    }

    public void ShakeScene(float power)
    {
        if (CameraController.Instance)
            CameraController.Instance.Shake(power, power * 0.25f);
    }

    public void UpdateStatsUI()
    {
        bool show = !isHero && !dead && _creature && _creature.HP_cur > 0f;

        if (statsPanel)
            statsPanel.SetActive(show);

        if (!show)
            return;

        if (hpBar)
            hpBar.fillAmount = _creature.HP_cur / _creature.HP_max;

        if (titleText)
            titleText.text = LanguageManager.Instance.GetTextValue("mobName_" + _creature.creatureID) + LvlStr(_creature.lvl);
    }

    // Mob.Death hands a boss's death here; the ghost also calls it when its HP runs out.
    public new void OnDeath()
    {
        if (dead)
            return;

        dead = true;
        FightStarted = false;
        UpdateStatsUI();
        ActivateSpawners(false);

        if (targetPC && targetPC.playerTarget == _creature)
            targetPC.playerTarget = null;

        if (!isHero && GameManager.Instance.BossArena)
        {
            string key = string.IsNullOrEmpty(counterKey) ? GameManager.Instance.location.ToString() : counterKey;
            FileBasedPrefs.SetInt(key, FileBasedPrefs.GetInt(key, 0) + 1);
        }

        foreach (GameObject go in enableOnDeath)
            go.SetActive(true);
    }
}
