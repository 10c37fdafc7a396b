/*
 * An equipment type that adds nothing to ItemEquip; only its type marks amulets.
 */
using UnityEngine;

public class ItemAmulet : ItemEquip
{
    
}
