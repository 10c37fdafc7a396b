/*
 * Runs a chest storage screen whose slot count is saved under "chestSlots" (default 5) and can be
 * raised by paying gold or gems. Initialize fills the unlocked slots from their saved items and
 * locks the rest. Tapping an empty slot stores its index and opens the chest inventory, and the
 * chosen item comes back through PutInTheChest_Item; tapping a full slot hands its item back to
 * the player. ShowBuySlotWarning prices the next slot and enables each affordable buy button.
 * Buying raises the count and re-runs Initialize with the character kept from the last Initialize
 * call.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ChestContainer : MonoBehaviour
{
	/// <summary>
	/// Reassigned on every enable, so it refers to the chest that was enabled most recently.
	/// </summary>
	public static ChestContainer Instance;

	public GameObject UI;

	public ChestItemSlot[] slots;

	public GameObject warningGO;

	public Button BtnSlot_Gold;

	public Button BtnSlot_Gems;

	public Text PriceSlot_Gold;

	public Text PriceSlot_Gems;

	public GameObject defaultSelected;

	private Character tempCharacter;

	private int selectedIndex;

	private void OnEnable()
	{
		Instance = this;
	}

	public void Update()
	{
		// Input is read only while the chest UI is shown and the player inventory is closed, so B,
		// X and Y go to the inventory while it is open.
		if (UI && GameManager.Instance && UI.activeInHierarchy && !GameManager.Instance.Inventory.gameObject.activeInHierarchy)
		{
			if (KeyBinding.GetButtonDown_B())
			{
				// B closes the purchase warning first if it is up; only otherwise does it close
				// the whole chest screen.
				if (warningGO.activeInHierarchy)
				{
					warningGO.GetComponent<PRUI_Controller>().Hide();
				}
				else
				{
					GetComponent<PRUI_Controller>().Hide();
				}
			}
			else if (warningGO.activeInHierarchy && KeyBinding.GetButtonUp_X() && BtnSlot_Gold.interactable)
			{
				BuySlot_Gold();
			}
			else if (warningGO.activeInHierarchy && KeyBinding.GetButtonUp_Y() && BtnSlot_Gems.interactable)
			{
				BuySlot_Gems();
			}
		}
	}

	public void Initialize(Character character)
	{
		// Slots whose index is below this count are open; with the default of 5, slots 0 to 4 load
		// their saved items.
		int unlockedSlots = FileBasedPrefs.GetInt("chestSlots", 5);
		tempCharacter = character;
		for (int i = 0; i < slots.Length; i++)
		{
			if (i < unlockedSlots)
			{
				slots[i].Initialize(slots[i].LoadItem(i), i);
			}
			else
			{
				// Only the first locked slot gets true, e.g. slot 5 when 5 slots are unlocked;
				// later slots get false.
				slots[i].InitializeLocked(i == unlockedSlots);
			}
		}
		EventSystem.current.SetSelectedGameObject(defaultSelected);
		warningGO.SetActive(false);
	}

	public void BtnSlot_PutItem(int index)
	{
		if (warningGO.activeInHierarchy)
		{
			return;
		}
		// For an empty slot the index is kept so PutInTheChest_Item knows where the picked item
		// goes.
		if (slots[index].GetItem() == null)
		{
			selectedIndex = index;
			GameManager.Instance.DisplayChestInventory();
			return;
		}
		SO_Item item = slots[index].GetItem();
		// A stack is split: count is set to 1 and the same item object is passed on count times,
		// each one dropped if the inventory is full at that moment.
		if (item is SO_ItemUsable && (item as SO_ItemUsable).count > 1)
		{
			int count = (item as SO_ItemUsable).count;
			(item as SO_ItemUsable).count = 1;
			for (int i = 0; i < count; i++)
			{
				if (GameManager.Instance.Inventory.IsInventoryFull())
				{
					GameManager.Instance.Inventory.Drop(item);
				}
				else
				{
					GameManager.Instance.Player_Mine().AddItem(item, null, false);
				}
			}
		}
		else if (GameManager.Instance.Inventory.IsInventoryFull())
		{
			GameManager.Instance.Inventory.Drop(item);
		}
		else
		{
			GameManager.Instance.Player_Mine().AddItem(item, null, false);
		}
		slots[index].Initialize(null, index);
	}

	public void PutInTheChest_Item(SO_Item item)
	{
		// Uses the index BtnSlot_PutItem last stored, which is 0 if no empty slot was tapped yet.
		slots[selectedIndex].SaveItem(item, selectedIndex);
		slots[selectedIndex].Initialize(item, selectedIndex);
	}

	public void ShowBuySlotWarning()
	{
		warningGO.SetActive(true);
		// Each slot past five raises the price: gold is 5000 + (n − 5) × 5000 and gems 75 + (n −
		// 5) × 25, so with n = 7 it is 15,000 gold or 125 gems.
		PriceSlot_Gold.text = $"{5000 + (FileBasedPrefs.GetInt("chestSlots", 5) - 5) * 5000:0,0}";
		PriceSlot_Gems.text = $"{75 + (FileBasedPrefs.GetInt("chestSlots", 5) - 5) * 25:0,0}";
		Debug.Log((object)("money: " + GameManager.Instance.curMoney + ", price: " + (5000 + (FileBasedPrefs.GetInt("chestSlots", 5) - 5) * 5000)));
		// Affordability counts curMoney plus moneyMod against the same gold price.
		BtnSlot_Gold.interactable = GameManager.Instance.curMoney + GameManager.Instance.moneyMod >= 5000 + (FileBasedPrefs.GetInt("chestSlots", 5) - 5) * 5000;
		PriceSlot_Gold.color = (BtnSlot_Gold.interactable ? slots[0].ColorGet : Color.red);
		BtnSlot_Gems.interactable = FileBasedPrefs.GetInt("gems", 0) >= 75 + (FileBasedPrefs.GetInt("chestSlots", 5) - 5) * 25;
		PriceSlot_Gems.color = (BtnSlot_Gems.interactable ? slots[0].ColorGet : Color.red);
	}

	public void BuySlot_Gems()
	{
		GameManager.Instance.AddCrystall(-(75 + (FileBasedPrefs.GetInt("chestSlots", 5) - 5) * 25));
		// The count is read again after paying, so the charge above used the old count.
		FileBasedPrefs.SetInt("chestSlots", FileBasedPrefs.GetInt("chestSlots", 5) + 1);
		if (tempCharacter)
		{
			Initialize(tempCharacter);
		}
		warningGO.GetComponent<PRUI_Controller>().Hide();
	}

	public void BuySlot_Gold()
	{
		GameManager.Instance.AddMoney(-(5000 + (FileBasedPrefs.GetInt("chestSlots", 5) - 5) * 5000), true);
		FileBasedPrefs.SetInt("chestSlots", FileBasedPrefs.GetInt("chestSlots", 5) + 1);
		if (tempCharacter)
		{
			Initialize(tempCharacter);
		}
		warningGO.GetComponent<PRUI_Controller>().Hide();
	}

	private void OnDisable()
	{
		EventSystem.current.SetSelectedGameObject(null);
	}
}
