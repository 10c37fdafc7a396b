/*
 * Fires the gate Animator's "Switch" trigger whenever a collider tagged Player enters this 2D
 * trigger.
 */
using UnityEngine;

public class CastleRain_OpenGateOnTriggerEnter : MonoBehaviour
{
    [SerializeField]
    private Animator gates_anim;

    public void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            gates_anim.SetTrigger("Switch");
        }
    }
}
