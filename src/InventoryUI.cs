/*
 * DisplayInventory draws the inventory slots and the gear images, then refreshes the details
 * panel. Clicks reach ShowDetails, which stores selectedIndex, and the buttons act on that index
 * and redraw. The gear slots are numbered k = -selectedIndex - 2, so -2 gives k 0 (Head) and -9
 * gives k 7 (Art3). EquipToSlot and UnequipSlot keep the Character slot field, the equiped list,
 * the inventory and Character's equip calls in step.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The inventory screen over the local player's Character.inventory. selectedIndex 0 and up picks
// an inventory slot, -1 is no selection, and -2 down to -9 pick the worn gear: Head, Body, Shield,
// ShieldWeapon, Weapon, Art1, Art2, Art3. Opened over the chest, picking an item stores it there.
public class InventoryUI : MonoBehaviour
{
    public Image[] slots;
    public Image[] equipSlots;
    public Image detImage;
    public Text detTitle;
    public Button butDrop;
    public Button butDestroy;
    public int selectedIndex = -1;

    public Color colorArtifacts = new Color(1f, 0.55f, 0.1f);
    public Color colorPassives = new Color(0.4f, 0.7f, 1f);
    public Color colorUsables = new Color(0.45f, 1f, 0.45f);

    private void Start()
    {
        // Both buttons remove the selected item; only Drop also throws it on the floor.
        butDrop.onClick.AddListener(() => RemoveSelected(true));
        butDestroy.onClick.AddListener(() => RemoveSelected(false));
    }

    private static Character Player => GameManager.Instance.Player_Mine();

    public void DisplayInventory(List<SO_Item> items)
    {
        // Slots past the item count are hidden, and items past slots.Length are not shown.
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].sprite = i < items.Count ? items[i].Icon : null;
            slots[i].enabled = i < items.Count;
        }
        // equipSlots use the same k numbering as GetSlot, and any index above 7 stays hidden.
        for (int k = 0; k < equipSlots.Length; k++)
        {
            SO_Item worn = GetSlot(Player, k);
            equipSlots[k].sprite = worn != null ? worn.Icon : null;
            equipSlots[k].enabled = worn != null;
        }
        // This redraw also clears selectedIndex when the selected item no longer exists.
        ShowDetails(selectedIndex);
    }

    public void OnSlotDown(int index)
    {
        // The chest asked for an item (its slot was empty): the picked one goes into the chest.
        if (index >= 0 && index < Player.inventory.Count && ChestContainer.Instance && ChestContainer.Instance.UI.activeInHierarchy)
        {
            // The item leaves the inventory and the quick slots before it goes into the chest, and
            // then the screen closes.
            SO_Item item = Player.inventory[index];
            Player.inventory.Remove(item);
            ClearQuickSlots(item);
            ChestContainer.Instance.PutInTheChest_Item(item);
            gameObject.SetActive(false);
            return;
        }
        ShowDetails(index);
    }

    private void ShowDetails(int index)
    {
        // Example: index -4 reads gear slot k = 2, the Shield.
        SO_Item item = index >= 0 ? (index < Player.inventory.Count ? Player.inventory[index] : null) : GetSlot(Player, -index - 2);
        selectedIndex = item != null ? index : -1;
        detImage.gameObject.SetActive(item != null);
        if (item != null)
        {
            detImage.sprite = item.Icon;
            detTitle.text = GameManager.GetItemTitleAndColor(item, out Color color);
            detTitle.color = color;
        }
    }

    // Equips the selected inventory item, or takes off the selected piece of gear.
    public void EquipThisItemButton()
    {
        Character p = Player;
        if (selectedIndex < -1)
            UnequipSlot(p, -selectedIndex - 2);
        else if (selectedIndex >= 0 && selectedIndex < p.inventory.Count)
        {
            SO_Item item = p.inventory[selectedIndex];
            // A weapon of another weaponType, or a shield not listing the character's class,
            // returns here, leaving the selection and the display unchanged.
            if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).weaponType != p.weaponType
                || item is SO_ItemShield && !((SO_ItemShield)item).characterClasses.Contains(p.charClass))
                return;
            if (item is SO_ItemEquip)
                EquipItem((SO_ItemEquip)item);
            else if (item is SO_ItemTrash && ((SO_ItemTrash)item).Artifact)
            {
                // Artifact slots 2 and 3 open with the arts building; with all full, slot 1 is
                // swapped.
                int arts = FileBasedPrefs.GetInt("bld_arts", 0);
                // Example: with Art1 worn, Art2 empty and bld_arts 0, the Art2 and Art3 tests both
                // fail, so slot 5 is swapped; with bld_arts 1 the item goes to slot 6.
                EquipToSlot(p, p.Art1 == null ? 5 : p.Art2 == null && arts >= 1 ? 6 : p.Art3 == null && arts >= 2 ? 7 : 5, item);
            }
        }
        selectedIndex = -1;
        DisplayInventory(p.inventory);
    }

    // Puts the item on (also items that are not in the inventory, as saved gear is), and the
    // piece it replaces goes back to the inventory.
    public void EquipItem(SO_ItemEquip item)
    {
        // Anything that is not a head, body or shield goes to the Weapon slot 4; slot 3 is never
        // chosen here.
        EquipToSlot(Player, item is SO_ItemHead ? 0 : item is SO_ItemBody ? 1 : item is SO_ItemShield ? 2 : 4, item);
    }

    public void UnequipItem(EquipmentSlots slot)
    {
        switch (slot)
        {
            case EquipmentSlots.Head: UnequipSlot(Player, 0); break;
            case EquipmentSlots.Body: UnequipSlot(Player, 1); break;
            // Shields, arrows and books share gear slot 2, and every other slot value falls to the
            // weapon.
            case EquipmentSlots.Shield: case EquipmentSlots.Arrows: case EquipmentSlots.Book: UnequipSlot(Player, 2); break;
            default: UnequipSlot(Player, 4); break;
        }
    }

    public bool IsInventoryFull()
    {
        // Example: middle (16) with inv_mod 2 holds 18 items.
        return Player.inventory.Count >= (int)Player.invSize + Player.inv_mod;
    }

    // Throws the item on the floor next to the player.
    public void Drop(SO_Item item)
    {
        ItemDrop drop = item.CreateDrop(Player.transform.position).GetComponent<ItemDrop>();
        drop.item = item;
        drop.isPlayerDrop = true;
        drop.Init(0.5f);
    }

    private void RemoveSelected(bool drop)
    {
        // Gear selections are negative, so they cannot be dropped or destroyed.
        if (selectedIndex < 0 || selectedIndex >= Player.inventory.Count)
            return;
        SO_Item item = Player.inventory[selectedIndex];
        if (drop)
            Drop(item);
        Player.inventory.Remove(item);
        ClearQuickSlots(item);
        selectedIndex = -1;
        DisplayInventory(Player.inventory);
    }

    private void ClearQuickSlots(SO_Item item)
    {
        // Any quick slot holding this same item reference is emptied, then PIM redraws the slots.
        for (int i = 0; i < Player.usables.Length; i++)
            if (Player.usables[i] == item)
                Player.usables[i] = null;
        GameManager.Instance.PIM.UpdateSlots();
    }

    private void EquipToSlot(Character p, int k, SO_Item item)
    {
        // Taking the old piece off first returns it to the inventory before the new item fills the
        // slot.
        UnequipSlot(p, k);
        p.inventory.Remove(item);
        SetSlot(p, k, item);
        // Equipment enters the equiped list; anything else here is handled as an artifact.
        if (item is SO_ItemEquip)
        {
            p.equiped.Add((SO_ItemEquip)item);
            p.EquipItem((SO_ItemEquip)item);
        }
        else
            p.EquipArtifact((SO_ItemTrash)item);
    }

    private void UnequipSlot(Character p, int k)
    {
        // An empty slot leaves everything unchanged.
        SO_Item item = GetSlot(p, k);
        if (item == null)
            return;
        SetSlot(p, k, null);
        if (item is SO_ItemEquip)
        {
            p.equiped.Remove((SO_ItemEquip)item);
            p.UnequipItem((SO_ItemEquip)item);
            // Gear taken off loses its saved "worn" mark (above 100), see SavePrefs.
            if (FileBasedPrefs.GetInt(item.Name, 0) > 100)
                FileBasedPrefs.SetInt(item.Name, 100);
        }
        else
            p.UnequipArtifact((SO_ItemTrash)item);
        // The removed piece goes back to the inventory, then EquipCheckDefaults runs on the
        // character.
        p.inventory.Add(item);
        p.EquipCheckDefaults();
    }

    private static SO_Item GetSlot(Character p, int k)
    {
        switch (k)
        {
            case 0: return p.Head;
            case 1: return p.Body;
            case 2: return p.Shield;
            case 3: return p.ShieldWeapon;
            case 4: return p.Weapon;
            case 5: return p.Art1;
            case 6: return p.Art2;
            case 7: return p.Art3;
            default: return null;
        }
    }

    private static void SetSlot(Character p, int k, SO_Item item)
    {
        switch (k)
        {
            case 0: p.Head = (SO_ItemHead)item; break;
            case 1: p.Body = (SO_ItemBody)item; break;
            case 2: p.Shield = (SO_ItemShield)item; break;
            case 3: p.ShieldWeapon = (SO_ItemWeapon)item; break;
            case 4: p.Weapon = (SO_ItemWeapon)item; break;
            case 5: p.Art1 = (SO_ItemTrash)item; break;
            case 6: p.Art2 = (SO_ItemTrash)item; break;
            case 7: p.Art3 = (SO_ItemTrash)item; break;
        }
    }
}
