/*
 * Holds item asset lists, each starting empty and filled on the component, one list per kind: all
 * items, usables, passives, artifacts (kept as SO_ItemTrash), head and body gear, and a weapon
 * list and an off-hand list per class.
 */
using System.Collections.Generic;
using UnityEngine;

public class ItemsDataBase : MonoBehaviour
{
    public List<SO_Item> items = new List<SO_Item>();
    public List<SO_ItemUsable> usableItems = new List<SO_ItemUsable>();
    public List<SO_ItemUsable> passiveItems = new List<SO_ItemUsable>();
    /// <summary>
    /// Artifacts are SO_ItemTrash assets, whose Artifact flag and ArtEffects list hold their
    /// artifact data.
    /// </summary>
    public List<SO_ItemTrash> artifactItems = new List<SO_ItemTrash>();
    public List<SO_ItemHead> equipmentHead = new List<SO_ItemHead>();
    public List<SO_ItemBody> equipmentBody = new List<SO_ItemBody>();
    /// <summary>
    /// The weapon lists are split by class, and SO_Item.CanGenerateItem also checks the player's
    /// weapon type.
    /// </summary>
    public List<SO_ItemWeapon> equipmentWeapon_WARRIOR = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> equipmentWeapon_ARCHER = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> equipmentWeapon_WIZARD = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> equipmentWeapon_HUNTER = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> equipmentWeapon_BERSERKER = new List<SO_ItemWeapon>();
    public List<SO_ItemWeapon> equipmentWeapon_NECROMANCER = new List<SO_ItemWeapon>();
    /// <summary>
    /// Off-hand items are SO_ItemShield assets, a type that also covers crossbows through
    /// SO_ItemShield.Types.CrossBow.
    /// </summary>
    public List<SO_ItemShield> equipmentSecondWeapon_WARRIOR = new List<SO_ItemShield>();
    public List<SO_ItemShield> equipmentSecondWeapon_ARCHER = new List<SO_ItemShield>();
    public List<SO_ItemShield> equipmentSecondWeapon_WIZARD = new List<SO_ItemShield>();
    public List<SO_ItemShield> equipmentSecondWeapon_HUNTER = new List<SO_ItemShield>();
    public List<SO_ItemShield> equipmentSecondWeapon_NECROMANCER = new List<SO_ItemShield>();
}
