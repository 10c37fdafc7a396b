/*
 * Links every object tagged "Portals" that has the same portalIndex into one group, and on use
 * moves the target to a random other member, offset along that portal's right axis. Both ends of
 * the jump then run a cooldown coroutine that blocks use and can fade the sprite in from dim. Each
 * portal also adds itself to the lists of the partners it finds, so links are mutual whichever
 * portal initializes first. A portal with no partners is destroyed when DestroyIfAlone is set, and
 * fast arrows hitting a portal head-on can be teleported as well.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UO_RandomTeleport : IUO
{
    public enum portalIndexes
    {
        Misc, Tube, TeleportRune, Portal_Blue, Portal_Red, Portal_Green
    }
    public portalIndexes portalIndex;

    public GameObject particles;
    public bool DestroyIfAlone = true;
    public float forwardOffset;

    [SerializeField]
    private bool useAlpha;
    private SpriteRenderer SR;

    private bool canUse;
    private List<UO_RandomTeleport> teleports;
    public bool teleportArrows;

    public override void Initialize()
    {
        SR = GetComponentInChildren<SpriteRenderer>();
        canUse = true;

        teleports = new();

        // find
        List<GameObject> portals = new List<GameObject>(GameObject.FindGameObjectsWithTag("Portals"));
        // The loop runs backward so that RemoveAt does not shift entries still to be visited; with
        // one or no tagged object it is skipped and teleports stays empty.
        if (portals.Count > 1) { for (int i = portals.Count - 1; i >= 0; i--)
        {
            var other = portals[i].GetComponent<UO_RandomTeleport>();
            if (portals[i] == gameObject || other == null || other.portalIndex != portalIndex)
            {
                portals.RemoveAt(i);
            }
            else
            {
                // Portals initialized earlier built their lists before this one existed, so it is
                // added to them here, and Contains prevents a duplicate entry.
                if (other.teleports != null && !other.teleports.Contains(this))
                    other.teleports.Add(this);
                teleports.Add(other);
            }
        } }

        if (useAlpha)
            SR.color = Condition(null) ? Color.white : new Color(0.5f, 0.5f, 0.5f, 0.2f);

        if (teleports.Count == 0 && DestroyIfAlone)
            Destroy(gameObject);
    }

    public override bool Condition(Creature t)
    {
        return canUse  && teleports != null && teleports.Count > 0;
    }

    public override void OnUse()
    {
        int i = teleports.Count == 1 ? 0 : UnityEngine.Random.Range(0, teleports.Count);
        target.transform.position = teleports[i].transform.position 
            + teleports[i].transform.right * forwardOffset;
        teleports[i].ResetTeleport();

        if (particles)
            Destroy(Instantiate(particles, target.transform.position, Quaternion.identity), 3);

        ResetTeleport();
    }

    public void ResetTeleport()
    {
        StopAllCoroutines();
        StartCoroutine(Activation());
    }
    IEnumerator Activation()
    {
        canUse = false;

        if (useAlpha)
        {
            SR.color = new Color(0.5f, 0.5f, 0.5f, 0.2f);
            // Lerp with factor 0.0015 per frame moves alpha from 0.2 toward 1, so reaching 0.7
            // takes about 650 frames and the cooldown length depends on frame rate.
            while (SR.color.a < 0.7f)
            {
                SR.color = Color.Lerp(SR.color, Color.white, 0.0015f);
                yield return null;
            }
        }
        canUse = true;
    }

    public override void OnEnter(GameObject obj)
    {
        if (teleportArrows && teleports.Count > 0 && obj.GetComponent<ArrowController>() && obj.GetComponent<Rigidbody2D>() && obj.GetComponent<Rigidbody2D>().velocity != Vector2.zero)
        {
            float angle = Vector2.Angle(obj.transform.right, transform.right);
            Debug.Log("ANGLE: " + angle);
            // An angle above 140 degrees means the arrow travels nearly opposite to the portal's
            // right axis. The arrow comes out along the exit portal's right axis at 12 times its
            // speed modifier, with half its damage and no faction.
            if (angle > 140)
            {
                int i = teleports.Count == 1 ? 0 : UnityEngine.Random.Range(0, teleports.Count);
                obj.transform.position = teleports[i].transform.position;
                obj.GetComponent<ArrowController>().dmg /= 2;
                obj.GetComponent<ArrowController>().parent = c.Factions._NoFaction;

                Vector2 velocity = teleports[i].transform.right;

                obj.GetComponent<Rigidbody2D>().velocity = velocity * 12 * obj.GetComponent<ArrowController>().speedMod;
                obj.transform.rotation = teleports[i].transform.rotation;

            }
        }
    }
}
