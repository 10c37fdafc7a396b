/*
 * While a Creature stays inside, raises its HP_cur by speed per second.
 */
using UnityEngine;

public class HealthRegen : MonoBehaviour
{
    public float speed;

    void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.GetComponent<Creature>())
        {
            coll.GetComponent<Creature>().HP_cur += Time.deltaTime * speed;
        }
    }
}
