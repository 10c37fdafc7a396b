/*
 * While a Creature stays inside, raises its ST_cur by speed per second.
 */
using UnityEngine;

public class ManaRegen : MonoBehaviour
{
    public float speed;

    void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.GetComponent<Creature>())
        {
            coll.GetComponent<Creature>().ST_cur += Time.deltaTime * speed;
        }
    }
}
