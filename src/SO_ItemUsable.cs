/*
 * Usable item asset that adds an effect, passive flags, a use count and a use sound to the base
 * item; two Copy overloads fill a target from another asset or an ItemUsable, creating it when
 * null.
 */
using UnityEngine;
public class SO_ItemUsable : SO_Item
{
    public Buff effect;
    public bool passive;
    public bool destroyOnUsePassive;
    public int count = 1;
    public AudioClip useSound;

    public static SO_ItemUsable Copy(SO_ItemUsable item, SO_ItemUsable itemOut)
    {
        if (itemOut == null)
        {
            itemOut = ScriptableObject.CreateInstance<SO_ItemUsable>();
        }
        // Inherited fields are copied first, and the result is cast back, so the base Copy must
        // return an SO_ItemUsable or the cast throws.
        itemOut = (SO_ItemUsable)SO_Item.Copy(item as SO_Item, itemOut);
        itemOut.effect = item.effect;
        itemOut.passive = item.passive;
        itemOut.destroyOnUsePassive = item.destroyOnUsePassive;
        itemOut.count = item.count;
        itemOut.useSound = item.useSound;

        return itemOut;
    }

    public static SO_ItemUsable Copy(ItemUsable item, SO_ItemUsable itemOut)
    {
        if (itemOut == null)
        {
            itemOut = ScriptableObject.CreateInstance<SO_ItemUsable>();
        }
        // This overload mirrors the one above with an ItemUsable source, so new fields need adding
        // to both.
        itemOut = (SO_ItemUsable)SO_Item.Copy(item as Item, itemOut);
        itemOut.effect = item.effect;
        itemOut.passive = item.passive;
        itemOut.destroyOnUsePassive = item.destroyOnUsePassive;
        itemOut.count = item.count;
        itemOut.useSound = item.useSound;

        return itemOut;
    }
}
