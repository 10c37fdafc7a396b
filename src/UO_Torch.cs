/*
 * Torch sconce that starts lit with probability activateChance. Using a lit one hides the flame
 * and drops the pre-made torch item at the sconce, and using an unlit one takes a torch from the
 * Character's inventory to relight it. active flips only when one of these two branches ran.
 */
using UnityEngine;

public class UO_Torch : IUO
{
    public GameObject activeTorch;
    GameObject torchDrop;
    public SO_Item torchItem;
    [Range(0, 1)] public float activateChance = 0.5f;

    bool active;


    public override void Initialize()
    {
        if (Random.value < activateChance)
            active = true;

        activeTorch.SetActive(active);
        // The drop is created once in Initialize and kept hidden, then moved to the sconce and
        // shown when the lit torch is taken.
        torchDrop = torchItem.CreateDrop();
        torchDrop.SetActive(false);
    }

    public override bool Condition(Creature t)
    {
        return active || (t is Character && (t as Character).InventoryContainsItem(torchItem));
    }

    public override void OnUse()
    {
        if (active)
        {
            activeTorch.SetActive(false);
            torchDrop.transform.position = transform.position;
            torchDrop.SetActive(true);
            torchDrop.GetComponent<ItemDrop>().Init(0.1f);
        }
        else if (target is Character && (target as Character).InventoryContainsItem(torchItem))
        {
            (target as Character).RemoveItem(torchItem);

            activeTorch.SetActive(true);
            // Marks the drop as a player drop before the "uo_torchOn" popup is shown above the
            // sconce.
            torchDrop.GetComponentInChildren<ItemDrop>().isPlayerDrop = true;
            GameManager.Instance.GetComponentInChildren<PopupTextManager>()
                .CreatePopupText(Camera.main.WorldToScreenPoint(transform.position),
                SmartLocalization.LanguageManager.Instance.GetTextValue("uo_torchOn"), Color.magenta, 1.3f);
        }
        else return;

        active = !active;
    }

    public override void DisableIUO()
    {
        activeTorch.SetActive(false);
    }
}
