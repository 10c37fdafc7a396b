using UnityEngine;

public class ShopTrigger : MonoBehaviour {

    public GameObject ShopButton;
    bool playerInside;

    private void FixedUpdate()
    {
    }

    /// <summary>
    /// The sell key is polled each frame while the player is inside, as a key press lasts one frame.
    /// </summary>
    private void Update()
    {
        if (playerInside && Input.GetKeyDown(KeyCode.JoystickButton3))
        {
            FindObjectOfType<GameManager>().DisplaySell();
        }
    }

    /// <summary>
    /// While the player stays inside, the merchant keeps turning toward them.
    /// </summary>
    public void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.tag == "Player")
        {
            ShopButton.SetActive(true);
            GetComponentInParent<Controller>().Rotate(coll.transform.position-transform.parent.position);
            playerInside = true;
        }
    }

    public void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.tag == "Player")
        {
            ShopButton.SetActive(false);
            playerInside = false;
        }
    }
}
