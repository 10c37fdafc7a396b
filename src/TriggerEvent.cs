/*
 * When a collider tagged Player enters the trigger, calls the method named Event on ScriptObj,
 * optionally passing the player's GameObject. With once set, it then deactivates itself.
 */
using UnityEngine;

public class TriggerEvent : MonoBehaviour
{
    public MonoBehaviour ScriptObj;
    public string Event;
	public bool once = true;
    public bool SendGameObject;

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.tag == "Player")
        {
            if (SendGameObject == true)
            {
                ScriptObj.SendMessage(Event, collision.gameObject);
            }
            else
            {
                ScriptObj.SendMessage(Event);
            }

			// Deactivating stops further trigger callbacks until the object is re-enabled.
			if (once) {
				gameObject.SetActive (false);
			}
        }
    }
}
