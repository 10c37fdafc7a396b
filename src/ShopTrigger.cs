using UnityEngine;

public class ShopTrigger : MonoBehaviour {

    public GameObject ShopButton;

    private void FixedUpdate()
    {
    }

    /// <summary>
    /// While the player stays inside, the merchant keeps turning toward them and the sell key is
    /// polled every physics step.
    /// </summary>
    public void OnTriggerStay2D(Collider2D coll)
    {
        if (coll.tag == "Player")
        {
            ShopButton.SetActive(true);
            GetComponentInParent<Controller>().Rotate(coll.transform.position-transform.parent.position);
            // GetKeyDown inside a physics callback can miss presses or see them twice, depending
            // on frame timing.
            if(Input.GetKeyDown(KeyCode.JoystickButton3))
            {
                FindObjectOfType<GameManager>().DisplaySell();
            }
        }
    }

    public void OnTriggerExit2D(Collider2D coll)
    {
        if (coll.tag == "Player")
        {
            ShopButton.SetActive(false);
        }
    }
}
