/*
 * Caches the slot's Image in Awake so DisplaySlot can show the assigned item's icon sprite in it.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvSlot : MonoBehaviour
{

    private Image icon;
    public ItemEquip item;

    void Awake () {
        icon = GetComponent <Image>();
    }

    private void DisplaySlot () {
        icon.sprite = item.Icon;
    }
}
