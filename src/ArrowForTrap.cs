/*
 * Moves a trap projectile each physics step and settles its trigger hits. With positive damage it
 * hurts creatures, can splash nearby ones, damages containers and passes through other such
 * projectiles. With zero or less damage, only colliders on the obstacles layers stop it. Every
 * stop spawns particles that are removed after 2 seconds, plays a sound and deactivates the object
 * rather than destroying it.
 */
using UnityEngine;

public class ArrowForTrap : MonoBehaviour{

    public int damage = 1;
    public float speed = 1.0f;

    public bool exploration = false;

    [Space]
    public bool rotate = true;

    public GameObject DestroyParticles;

    public AudioClip initSound;
    public AudioClip destroySound;

    Vector3 direction;
    Rigidbody2D rigid;

    public LayerMask obstacles;

    private void Awake() {
        rigid = GetComponent<Rigidbody2D>();
    }
    private void OnEnable() {
        // Skipped during the first second after a scene load.
        if(initSound && SFXController.Instance != null && Time.timeSinceLevelLoad > 1)
            SFXController.Instance.PlaySFX(initSound, transform.position);
    }

    private void FixedUpdate() {
        // Speed is multiplied by the step length, so speed 50 with a 0.02 s step gives 1 unit per
        // second; with rotate false and no InitDontRotate call, direction is zero and the
        // projectile stays still.
        rigid.velocity = (rotate ? transform.right : direction) * speed * Time.fixedDeltaTime;
    }

    public void InitDontRotate(Vector2 dir) {
        rotate = false;
        direction = dir;

    }
    private void OnTriggerEnter2D(Collider2D coll) {
        if (coll.isTrigger)
            return;
        if (damage > 0) {
            if (coll.GetComponent<Creature>()) {
                // Immortal targets neither take damage nor stop the projectile.
                if (coll.GetComponent<Creature>().Immortal)
                    return;
                coll.GetComponent<Creature>().SetDamage(damage);
                if (exploration)
                    foreach (Collider2D coll2 in Physics2D.OverlapCircleAll(transform.position, 1)) {
                        if (coll2.GetComponent<Creature>() && coll2 != coll)
                            coll2.GetComponent<Creature>().SetDamage(damage / 2);
                    }
            } else if (coll.GetComponent<Container>()) {
                coll.GetComponent<Container>().SetDamage();
            } else if(coll.GetComponent<ArrowForTrap>()) {
                return;
            }

            if (DestroyParticles)
                Destroy(Instantiate(DestroyParticles, transform.position, Quaternion.identity), 2);

            if(destroySound != null && SFXController.Instance != null)
                SFXController.Instance.PlaySFX(destroySound, transform.position);

            gameObject.SetActive(false);
        } else if((1 << coll.gameObject.layer & obstacles) != 0) {
            if (DestroyParticles)
                Destroy(Instantiate(DestroyParticles, transform.position, Quaternion.identity), 2);

            if (destroySound != null && SFXController.Instance != null)
                SFXController.Instance.PlaySFX(destroySound, transform.position);

            gameObject.SetActive(false);
        }
    }
}
