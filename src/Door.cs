/*
 * Shows one of two objects for an open or closed door and flips between them on use, playing a
 * sound when an SFXController exists; trigger callbacks tell the GameManager which keyless door
 * the player is touching.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    bool opened;
    public bool needKey;
    public GameObject Opened, Closed;
    public AudioClip UseDoorSound;

    void Awake()
    {
        // opened starts false, so Closed is shown first.
        UpdateDoor();
    }

    public void UseDoor()
    {
        if (!needKey)
        {
            opened = !opened;
            UpdateDoor();
            if (UseDoorSound != null && FindObjectOfType<SFXController>()) {
                FindObjectOfType<SFXController>().PlaySFX(UseDoorSound, FindObjectOfType<SFXController>().transform.position);
            }
        }
    }

    public void UpdateDoor()
    {
        Opened.SetActive(opened);
        Closed.SetActive(!opened);
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player" && !needKey)
        {
            FindObjectOfType<GameManager>().doorObj = this;
        }
        // Runs for every collider, player or not.
        FindObjectOfType<GameManager>().CheckDoors();
    }

    void OnTriggerExit2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            // Clears the slot even on doors needing keys.
            FindObjectOfType<GameManager>().doorObj = null;
        }
        FindObjectOfType<GameManager>().CheckDoors();
    }
}
