/*
 * Receives 2D trigger entries and does nothing when one happens.
 */
using UnityEngine;

public class DamageToGhost : MonoBehaviour
{
    void OnTriggerEnter2D(Collider2D coll)
    {
    }
}
