/*
 * Multiplies the velocity of any object carrying an ArrowController by changeSpeed on entry, so
 * 0.5 halves it.
 */
using UnityEngine;

public class ArrowChangeZone : MonoBehaviour{
    public float changeSpeed = 1;
    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.gameObject.GetComponent<ArrowController>()) {
            collision.gameObject.GetComponent<Rigidbody2D>().velocity *= changeSpeed;
        }
    }
}
