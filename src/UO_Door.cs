/*
 * Flips a door between its Opened and Closed child objects on each use unless a key is required.
 * Condition allows use only when no key is needed and a Closed object is set, and OnStay asks the
 * GameManager to recheck this usable object once that stops holding.
 */
using UnityEngine;

public class UO_Door : IUO
{
    bool opened;
    public bool needKey;
    public bool changeLayerAfterUse;

    public GameObject Opened, Closed;
    GameManager GM;

    public override void Initialize()
    {
        GM = GameManager.Instance 
            ?? GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
    }

    public override bool Condition(Creature t)
    {
        return !needKey && Closed != null;
    }

    public override void OnStay()
    {
        if (!Condition(null))
            GM.CheckIUO(UO);
    }

    public override void OnUse()
    {
        OnUseRPC();
    }
    public void OnUseRPC()
    {
        if (!needKey)
        {
            opened = !opened;
            UpdateDoor();
        }
    }
    public void UpdateDoor()
    {
        Opened.SetActive(opened);
        Closed.SetActive(!opened);

        // The layer change happens only once, because the flag is cleared right after it.
        if (changeLayerAfterUse)
        {
            Closed.layer = 10;
            changeLayerAfterUse = false;
        }
    }
}
