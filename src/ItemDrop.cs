/*
 * Handles a loot pickup lying in the world, from spawn to collection. On enable, NotActive blocks
 * pickup for 0.05 s and then destroys the object unless Init has run or wasLoaded is set. DefInit
 * caches the scene's GameManager and popup manager, and copies equipment so its quality outline
 * can be drawn. Init decides whether the drop becomes a recipe, rolls its quality, and scatters or
 * launches it; Stop then freezes it or auto-collects coins. Touching a Player applies the effect,
 * going through Photon RPCs to every client when connected and through direct local calls
 * otherwise.
 */
using System;
using System.Collections;
using Photon.Pun;
using SmartLocalization;
using UnityEngine;

public class ItemDrop : MonoBehaviour
{
	public enum DropEffect
	{
		NONE,
		ADD_HP,
		ADD_ST,
		ADD_GOLD,
		ITEM_EQUIP,
		ITEM_USABLE,
		ITEM_TRASH,
		EXPLOSION,
		EVENT,
		ADD_CRYSTALL
	}

	/// <summary>
	/// Chooses what a pickup does in OnTriggerEnter2D_Function and which branch of Init runs.
	/// </summary>
	public DropEffect effect;

	public bool manualInstance;

	/// <summary>
	/// Gold amount for coins, base amount for HP and ST spheres; sent unchanged by InitRPC.
	/// </summary>
	public int Value;

	public int PricePerUnit = 1;

	public SO_Item item;

	public GameObject RecipeBackground;

	public bool CanBeRecipe = true;

	public SpriteOutline outline;

	/// <summary>
	/// Cleared by NotActive for 0.05 s after each enable so a fresh drop cannot be picked up at
	/// once.
	/// </summary>
	private bool canGet = true;

	/// <summary>
	/// Set by SetAsRecipe; a recipe drop unlocks the item for the store instead of entering the
	/// inventory.
	/// </summary>
	[SerializeField]
	private bool recipe;

	/// <summary>
	/// Player drops skip recipe rolls, quality rolls and quest conditions, and are handled by every
	/// client, not just the owner.
	/// </summary>
	public bool isPlayerDrop;

	/// <summary>
	/// Keeps NotActive from destroying a drop that was never passed through Init.
	/// </summary>
	public bool wasLoaded;

	public AudioClip[] SFX_OnDrop;

	public AudioClip[] SFX_OnGet;

	private Rigidbody2D rigid;

	private GameManager GM;

	private PopupTextManager Popup;

	private Animation anim;

	/// <summary>
	/// True while this drop is counted in GM.activeLoot; each path that removes the drop checks it
	/// to undo that count.
	/// </summary>
	private bool isActiveLoot;

	/// <summary>
	/// Set only at the end of Init; NotActive reads it to tell an initialised drop from a stray
	/// one.
	/// </summary>
	private bool inited;

	/// <summary>
	/// Layers that block the scatter offset in Init and the impulse in RigidUp.
	/// </summary>
	public LayerMask obstacels;

	/// <summary>
	/// When set, coins are never auto-collected in Stop and never added to dropCoins.
	/// </summary>
	public bool CoinsIgnoreDeepStone;

	private void Start()
	{
		DefInit();
	}

	private void OnEnable()
	{
		StartCoroutine(NotActive());
	}

	/// <summary>
	/// Component lookups run only while GM is unset, so calling this again from Init is cheap. The
	/// scene must contain an object tagged GameController that carries a GameManager.
	/// </summary>
	public void DefInit()
	{
		if (!GM)
		{
			rigid = GetComponent<Rigidbody2D>();
			GM = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameManager>();
			Popup = GM.GetComponent<PopupTextManager>();
			anim = GetComponent<Animation>();
		}
		if (outline != null)
		{
			outline.color = Color.clear;
		}
		if (item != null && item is SO_ItemEquip)
		{
			// ItemCopy swaps in the object returned by the subtype's Copy, so later quality rolls
			// and outline colours work on that object rather than on the assigned asset.
			item = ItemCopy(item);
			if (DrawOutline() != null)
			{
				StopCoroutine(DrawOutline());
			}
			StartCoroutine(DrawOutline());
		}
		// Drops placed by hand, rather than spawned, initialise themselves with zero strength,
		// which takes the scatter-offset path in Init.
		if (manualInstance)
		{
			Init(0f);
		}
	}

	/// <summary>
	/// Colours the outline by equipment quality. Quality 0 is skipped, and qualities not listed in
	/// the switch keep the clear colour set in DefInit.
	/// </summary>
	public IEnumerator DrawOutline()
	{
		if (outline != null && ((SO_ItemEquip)item).Quality != 0)
		{
			int fails = 0;
			// Polls every 0.05 s of scaled time until the game is unpaused and the outline has a
			// SpriteRenderer. It gives up once fails passes 60, leaving the outline clear.
			while (Time.timeScale == 0f || !outline.GetComponent<SpriteRenderer>())
			{
				if (fails > 60)
				{
					yield break;
				}
				yield return new WaitForSeconds(0.05f);
				fails++;
			}
			switch (((SO_ItemEquip)item).Quality)
			{
			case Qualities.UNCOMMON2:
				outline.color = new Color(1f, 0.5f, 0f, 0.55f);
				break;
			case Qualities.RARE3:
				outline.color = new Color(0.75f, 0.12f, 0f, 0.55f);
				break;
			case Qualities.EPIC4:
				outline.color = new Color(0.6f, 0f, 0.7f, 0.55f);
				break;
			case Qualities.LEGENDARY5:
				outline.color = new Color(0.6f, 0.75f, 0f, 0.55f);
				break;
			}
			outline.Regenerate();
		}
	}

	/// <summary>
	/// Remote setup: the asset is loaded from Resources by path and its icon is shown. A load or
	/// cast failure is logged, and effect and Value are still applied.
	/// </summary>
	[PunRPC]
	public void InitRPC(string itemPath, int value, DropEffect effect)
	{
		if (!string.IsNullOrEmpty(itemPath))
		{
			try
			{
				item = (SO_Item)Resources.Load(itemPath);
				GetComponentInChildren<SpriteRenderer>().sprite = item.Icon;
			}
			catch (Exception e)
			{
				Debug.LogError(e);
			}
		}
		this.effect = effect;
		Value = value;
	}

	/// <summary>
	/// Must run within 0.05 s of enabling, or NotActive destroys the object. str 0 nudges the drop
	/// by a random offset; any other value throws it with an impulse.
	/// </summary>
	public void Init(float str)
	{
		inited = false;
		if (!GM)
		{
			DefInit();
		}
		if (item)
		{
			// Caps the price of recipes by depth. Example: curDungLvl 4 and PriceNormal 1200 fail
			// the second clause (4 < 5, 1200 > 1000), so the drop can't become a recipe. The 600
			// cap is skipped in boss arenas.
			if ((!GM.BossArena && GM.curDungLvl < 3 && item.PriceNormal > 600) || (GM.curDungLvl < 5 && item.PriceNormal > 1000) || (GM.curDungLvl < 10 && item.PriceNormal > 1400))
			{
				CanBeRecipe = false;
			}
			else if (UnityEngine.Random.value < 0.95f && GM.BossArena && ((GM.curBossLvl < 3 && item.PriceNormal > 1000) || (GM.curBossLvl < 5 && item.PriceNormal > 1400) || (GM.curBossLvl < 10 && item.PriceNormal > 2000)))
			{
				CanBeRecipe = false;
			}
			else
			{
				CanBeRecipe = item.CanBeRecipe;
			}
		}
		if (effect == DropEffect.ITEM_EQUIP || effect == DropEffect.ITEM_TRASH)
		{
			// Cheap items get a better chance. Below price 450 the roll is lowered by 0.025, so
			// the effective chance rises from 8.5% to 11%. Above 800 it is raised, cutting the
			// chance to 6.5%.
			float roll = UnityEngine.Random.value;
			if (item.PriceNormal < 450)
			{
				roll -= 0.025f;
			}
			else if (item.PriceNormal > 800)
			{
				roll += 0.02f;
			}
			// Non-artifact trash never becomes a recipe.
			if (item is SO_ItemTrash && !((SO_ItemTrash)item).Artifact)
			{
				CanBeRecipe = false;
			}
			// A recipe needs all of the following: the item not yet unlocked (GetRecipe sets its
			// key to 1), over 380 s since lastRecipeTime was stored, and the needed building
			// level. Trash needs bld_arts above 2; equipment needs bld_blacksmith above 0.
			if (roll < 0.085f && !isPlayerDrop && CanBeRecipe && item.CanBeRecipe && FileBasedPrefs.GetInt(item.Name, 0) == 0 && Time.time - FileBasedPrefs.GetFloat("lastRecipeTime", 0f) > 380f && ((effect == DropEffect.ITEM_TRASH && FileBasedPrefs.GetInt("bld_arts", 0) > 2) || (effect == DropEffect.ITEM_EQUIP && FileBasedPrefs.GetInt("bld_blacksmith", 0) > 0)))
			{
				// The recipe background prefab is spawned by name over the network and parented
				// under the first child SpriteRenderer found.
				PhotonNetwork.Instantiate(RecipeBackground.name, transform.position, transform.rotation, 0).transform.SetParent(GetComponentInChildren<SpriteRenderer>().transform);
				// Offline, or without a PhotonView, the drop is marked locally. Online, only the
				// owner broadcasts SetAsRecipe; other clients do nothing here and receive the RPC.
				if (!GameManager.Instance.isConnected || !GetComponent<PhotonView>())
				{
					SetAsRecipe();
				}
				else if (GetComponent<PhotonView>().IsMine)
				{
					GetComponent<PhotonView>().RPC("SetAsRecipe", RpcTarget.All);
				}
			}
			else
			{
				// Only non-player drops whose item allows rarity get a quality roll. The cast
				// picks the RandomQuality overload for each equipment subtype.
				if (!isPlayerDrop && item is SO_ItemEquip && ((SO_ItemEquip)item).canBeRare)
				{
					if (item is SO_ItemWeapon)
					{
						SO_ItemEquip.RandomQuality((SO_ItemWeapon)item);
					}
					else if (item is SO_ItemHead)
					{
						SO_ItemEquip.RandomQuality((SO_ItemHead)item);
					}
					else if (item is SO_ItemBody)
					{
						SO_ItemEquip.RandomQuality((SO_ItemBody)item);
					}
					else if (item is SO_ItemShield)
					{
						SO_ItemEquip.RandomQuality((SO_ItemShield)item);
					}
				}
				GetComponentInChildren<SpriteRenderer>().sprite = item.Icon;
			}
		}
		else if (effect == DropEffect.ITEM_USABLE)
		{
			// Usable items get a flat 8% recipe chance, a 330 s cooldown and no building
			// requirement.
			if (UnityEngine.Random.value < 0.08f && !isPlayerDrop && CanBeRecipe && item.CanBeRecipe && FileBasedPrefs.GetInt(item.Name, 0) == 0 && Time.time - FileBasedPrefs.GetFloat("lastRecipeTime", 0f) > 330f)
			{
				PhotonNetwork.Instantiate(RecipeBackground.name, transform.position, transform.rotation, 0).transform.SetParent(GetComponentInChildren<SpriteRenderer>().transform);
				if (!GameManager.Instance.isConnected || !GetComponent<PhotonView>())
				{
					SetAsRecipe();
				}
				else if (GetComponent<PhotonView>().IsMine)
				{
					GetComponent<PhotonView>().RPC("SetAsRecipe", RpcTarget.All);
				}
			}
			else
			{
				GetComponentInChildren<SpriteRenderer>().sprite = item.Icon;
			}
		}
		// Each axis of the offset falls in [-0.5, 0.5]. The offset is used only if str is 0 and a
		// 1-unit ray in that direction hits no obstacle.
		Vector3 offset = new Vector3(UnityEngine.Random.Range(-0.5f, 0.5f), UnityEngine.Random.Range(-0.5f, 0.5f));
		if (str == 0f && !Physics2D.Raycast(transform.position, offset, 1f, obstacels))
		{
			transform.position += offset;
		}
		else
		{
			Vector2 dir = new Vector2(UnityEngine.Random.Range(-0.8f, 0.8f), UnityEngine.Random.Range(-0.8f, 0.8f));
			// Only the owner, or an offline client, applies the impulse. A remote copy switches
			// its body to kinematic and stops simulating it.
			if (!GameManager.Instance.isConnected || !GetComponent<PhotonView>() || GetComponent<PhotonView>().IsMine)
			{
				RigidUp(dir, str);
			}
			else if (GetComponent<PhotonView>() && !GetComponent<PhotonView>().IsMine && rigid)
			{
				rigid.bodyType = RigidbodyType2D.Kinematic;
				rigid.simulated = false;
			}
		}
		anim.clip = anim.GetClip("drop_jump");
		anim.wrapMode = WrapMode.Once;
		anim.Play();
		// Marking inited here, after the jump animation starts, is what stops NotActive from
		// destroying this drop.
		inited = true;
		if (SFXController.Instance)
		{
			SFXController.Instance.PlaySFX(SFX_OnDrop, transform.position, 0.3f, 0.5f);
		}
	}

	/// <summary>
	/// Assumes a fixed hierarchy: the first child holds the normal sprite, which is hidden, and the
	/// item icon goes on a sprite three levels below that child's first child. Storing
	/// lastRecipeTime starts the cooldown that Init checks.
	/// </summary>
	[PunRPC]
	public void SetAsRecipe()
	{
		Transform child = transform.GetChild(0);
		child.localPosition = Vector2.zero;
		child.GetComponent<SpriteRenderer>().sprite = null;
		child.GetComponent<SpriteRenderer>().color = Color.clear;
		child.GetChild(0).localPosition = Vector2.zero;
		child.GetChild(0).GetChild(0).GetChild(0)
			.GetComponent<SpriteRenderer>()
			.sprite = item.Icon;
		recipe = true;
		FileBasedPrefs.SetFloat("lastRecipeTime", Time.time);
	}

	/// <summary>
	/// Pushes only when a 1-unit ray along dir is clear. Example: dir (0.5, -0.3) with str 4 gives
	/// an impulse of (2, -1.2).
	/// </summary>
	public void RigidUp(Vector2 dir, float str)
	{
		if (rigid && !Physics2D.Raycast(transform.position, dir, 1f, obstacels))
		{
			dir *= str;
			rigid.AddForce(dir, ForceMode2D.Impulse);
		}
	}

	[PunRPC]
	public void DisableMe()
	{
		gameObject.SetActive(false);
	}

	[PunRPC]
	public void GetGoldEvent(int value)
	{
		GM.AddMoney(value, notEvent: true);
		if (GameManager.Instance.isConnected)
		{
			Popup.GetComponent<PhotonView>().RPC("CreatePopupRPC", RpcTarget.All, transform.position.x, transform.position.y, "+" + value, 1f, 1f, 1f);
		}
		else
		{
			Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + value, Color.white);
		}
	}

	[PunRPC]
	public void GetGemEvenet()
	{
		GM.AddCrystall(1);
		FileBasedPrefs.SetInt("crystallsCounter", FileBasedPrefs.GetInt("crystallsCounter", 0) + 1);
		if (GameManager.Instance.isConnected)
		{
			Popup.GetComponent<PhotonView>().RPC("CreatePopupRPC", RpcTarget.All, transform.position.x, transform.position.y, LanguageManager.Instance.GetTextValue("crystal"), 0.1f, 1f, 0.2f);
		}
		else
		{
			Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue("crystal"), new Color(0.1f, 1f, 0.2f, 1f), 1.2f);
		}
	}

	/// <summary>
	/// HP and ST texts are shown as given, in green and cyan. Any other effect treats text as a
	/// localization key and shows the result in white.
	/// </summary>
	public void ShowPopup(string text, DropEffect effect)
	{
		Color color = default(Color);
		switch (effect)
		{
		case DropEffect.ADD_HP:
			color = Color.green;
			if (GameManager.Instance.isConnected)
			{
				Popup.GetComponent<PhotonView>().RPC("CreatePopupRPC", RpcTarget.All, transform.position.x, transform.position.y, text, color.r, color.g, color.b);
			}
			else
			{
				Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), text, color);
			}
			break;
		case DropEffect.ADD_ST:
			color = Color.cyan;
			if (GameManager.Instance.isConnected)
			{
				Popup.GetComponent<PhotonView>().RPC("CreatePopupRPC", RpcTarget.All, transform.position.x, transform.position.y, text, color.r, color.g, color.b);
			}
			else
			{
				Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), text, color);
			}
			break;
		default:
			color = Color.white;
			if (GameManager.Instance.isConnected)
			{
				Popup.GetComponent<PhotonView>().RPC("CreatePopupRPC", RpcTarget.All, transform.position.x, transform.position.y, LanguageManager.Instance.GetTextValue(text), 1f, 1f, 1f);
			}
			else
			{
				Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), LanguageManager.Instance.GetTextValue(text), color);
			}
			break;
		}
	}

	[PunRPC]
	public void GetRecipe(string itemName, string titleEn, string titleRu, int characterClass, EquipmentSlots slot, bool she)
	{
		if (FileBasedPrefs.GetInt(itemName, 0) == 0)
		{
			if (!string.IsNullOrEmpty(titleEn))
			{
				GM.ShowMessage(((FileBasedPrefs.GetInt("lang", 0) == 0) ? titleEn : titleRu) + "\n" + ((FileBasedPrefs.GetInt("lang", 0) == 0) ? "is available in store" : (she ? "доступна в магазине" : "доступен в магазине")));
			}
			else
			{
				GM.ShowMessage(LanguageManager.Instance.GetTextValue("item_" + itemName) + "\n" + ((FileBasedPrefs.GetInt("lang", 0) == 0) ? "is available in store" : (she ? "доступна в магазине" : "доступен в магазине")));
			}
			// Raises the store's "new" flag for the slot. Weapon and shield flags are kept per
			// character class; any slot other than Head, Body or Weapon sets the shield flag.
			switch (slot)
			{
			case EquipmentSlots.Head:
				FileBasedPrefs.SetInt("NewHead", 1);
				break;
			case EquipmentSlots.Body:
				FileBasedPrefs.SetInt("NewBody", 1);
				break;
			case EquipmentSlots.Weapon:
				FileBasedPrefs.SetInt("NewWeapon" + characterClass, 1);
				break;
			default:
				FileBasedPrefs.SetInt("NewShield" + characterClass, 1);
				break;
			}
			FileBasedPrefs.SetInt(itemName, 1);
		}
	}

	[PunRPC]
	public void GetRecipe(string itemName, string titleEn, string titleRu)
	{
		if (FileBasedPrefs.GetInt(itemName, 0) == 0)
		{
			if (!string.IsNullOrEmpty(titleEn))
			{
				GM.ShowMessage("\"" + ((FileBasedPrefs.GetInt("lang", 0) == 0) ? titleEn : titleRu) + "\"\n" + ((FileBasedPrefs.GetInt("lang", 0) == 0) ? "is available in store" : "доступно в магазине"));
			}
			else
			{
				GM.ShowMessage("\"" + LanguageManager.Instance.GetTextValue("trash_" + itemName) + "\"\n" + ((FileBasedPrefs.GetInt("lang", 0) == 0) ? "is available in store" : "доступно в магазине"));
			}
			FileBasedPrefs.SetInt(itemName, 1);
		}
	}

	[PunRPC]
	public void GetRecipeUsable(string itemName, string titleEn, string titleRu)
	{
		if (FileBasedPrefs.GetInt(itemName, 0) == 0)
		{
			if (!string.IsNullOrEmpty(titleEn))
			{
				GM.ShowMessage(((FileBasedPrefs.GetInt("lang", 0) == 0) ? titleEn : titleRu) + "\n" + ((FileBasedPrefs.GetInt("lang", 0) == 0) ? "available in store" : "доступно в магазине"));
			}
			else
			{
				GM.ShowMessage(LanguageManager.Instance.GetTextValue("trash_" + itemName) + "\n" + ((FileBasedPrefs.GetInt("lang", 0) == 0) ? "available in store" : "доступно в магазине"));
			}
			FileBasedPrefs.SetInt("NewUsable", 1);
			FileBasedPrefs.SetInt(itemName, 1);
		}
	}

	/// <summary>
	/// Gold is collected straight away when the local player's GetGoldNow is set. Otherwise the
	/// drop is frozen and its body destroyed, and coins join GameManager.dropCoins.
	/// </summary>
	public void Stop()
	{
		if (rigid)
		{
			rigid.constraints = RigidbodyConstraints2D.None;
		}
		if (effect == DropEffect.ADD_GOLD && !CoinsIgnoreDeepStone && GM.Player_Mine().GetGoldNow)
		{
			if (SFXController.Instance)
			{
				SFXController.Instance.PlaySFX(SFX_OnGet, transform.position, 0f);
			}
			if (isActiveLoot)
			{
				GM.activeLoot--;
			}
			if (GameManager.Instance.isConnected && GetComponent<PhotonView>())
			{
				GetComponent<PhotonView>().RPC("GetGoldEvent", RpcTarget.All, Value + GM.Player_Mine().coinsPrice);
			}
			else
			{
				GetGoldEvent(Value + GM.Player_Mine().coinsPrice);
			}
			if (GameManager.Instance.isConnected && GetComponent<PhotonView>())
			{
				GetComponent<PhotonView>().RPC("DisableMe", RpcTarget.All);
			}
			else
			{
				DisableMe();
			}
		}
		else
		{
			// The FreezeAll check keeps the freeze, the mass roll and the activeLoot accounting
			// from running twice for the same drop.
			if (rigid && rigid.constraints != RigidbodyConstraints2D.FreezeAll)
			{
				rigid.constraints = RigidbodyConstraints2D.FreezeAll;
				// The int overload of Random.Range is used here, so mass is a whole number from 30
				// to 99.
				rigid.mass = UnityEngine.Random.Range(30, 100);
				canGet = true;
				// At most about 26 drops loop the idle animation at once. Past that, or on a 30%
				// roll, the animation is simply stopped and the drop is not counted.
				if (GM.activeLoot > 25 || UnityEngine.Random.value < 0.3f)
				{
					anim.Stop();
				}
				else
				{
					GM.activeLoot++;
					isActiveLoot = true;
					anim.clip = anim.GetClip("drop_idle");
					anim.wrapMode = WrapMode.Loop;
					anim.Play();
				}
				UnityEngine.Object.Destroy(rigid);
			}
			if (effect == DropEffect.ADD_GOLD && !CoinsIgnoreDeepStone)
			{
				GameManager.Instance.dropCoins.Add(transform);
			}
		}
	}

	/// <summary>
	/// Started from OnEnable; the 0.05 s wait is also the window Init has before the object is
	/// destroyed.
	/// </summary>
	public IEnumerator NotActive()
	{
		canGet = false;
		yield return new WaitForSeconds(0.05f);
		canGet = true;
		if (gameObject.activeInHierarchy && !inited && !wasLoaded)
		{
			UnityEngine.Object.Destroy(gameObject);
		}
	}

	private void OnTriggerEnter2D(Collider2D coll)
	{
		OnTriggerEnter2D_Function(coll);
	}

	private void OnTriggerExit2D(Collider2D coll)
	{
		OnTriggerExit2D_Function(coll);
	}

	/// <summary>
	/// Fires only when the player leaves the trigger after the pickup delay has passed; the object
	/// is handed to GM.UO_DisableObject.
	/// </summary>
	public void OnTriggerExit2D_Function(Collider2D coll)
	{
		if (coll.tag == "Player" && canGet && SettingsManager.Instance.main_autoGetDrop)
		{
			GM.UO_DisableObject(this);
		}
	}

	public void OnTriggerEnter2D_Function(Collider2D coll)
	{
		// Non-player colliders, and players during the pickup delay, are ignored, with one
		// exception: coins touching an ItemsColllect trigger are collected and disabled.
		if (coll.tag != "Player" || !canGet)
		{
			if (effect == DropEffect.ADD_GOLD && coll.tag == "ItemsColllect")
			{
				GM.dropCoins.Remove(transform);
				if (SFXController.Instance)
				{
					SFXController.Instance.PlaySFX(SFX_OnGet, transform.position, 0f);
				}
				if (GameManager.Instance.isConnected && GetComponent<PhotonView>())
				{
					GetComponent<PhotonView>().RPC("GetGoldEvent", RpcTarget.All, Value + GM.Player_Mine().coinsPrice);
				}
				else
				{
					GetGoldEvent(Value + GM.Player_Mine().coinsPrice);
				}
				if (isActiveLoot)
				{
					GM.activeLoot--;
				}
				if (GameManager.Instance.isConnected && GetComponent<PhotonView>())
				{
					GetComponent<PhotonView>().RPC("DisableMe", RpcTarget.All);
				}
				else
				{
					DisableMe();
				}
			}
			return;
		}
		Character character = coll.GetComponent<Character>();
		// When connected, only the client that owns the touching character handles the pickup, so
		// effects fire once. Player drops skip this check.
		if (GameManager.Instance.isConnected && !isPlayerDrop && !character.photonView.IsMine)
		{
			return;
		}
		bool pickedUp = false;
		switch (effect)
		{
		case DropEffect.ADD_GOLD:
			pickedUp = true;
			if (SFXController.Instance)
			{
				SFXController.Instance.PlaySFX(SFX_OnGet, transform.position, 0f);
			}
			if (GameManager.Instance.isConnected && GetComponent<PhotonView>())
			{
				// The coin value includes the local player's bonus. Example: Value 5 with
				// coinsPrice 2 gives 7.
				GetComponent<PhotonView>().RPC("GetGoldEvent", RpcTarget.All, Value + GM.Player_Mine().coinsPrice);
			}
			else
			{
				GetGoldEvent(Value + GM.Player_Mine().coinsPrice);
			}
			GM.dropCoins.Remove(transform);
			break;
		case DropEffect.ADD_CRYSTALL:
			pickedUp = true;
			if (SFXController.Instance)
			{
				SFXController.Instance.PlaySFX(SFX_OnGet, transform.position, 0f);
			}
			if (GameManager.Instance.isConnected && GetComponent<PhotonView>())
			{
				GetComponent<PhotonView>().RPC("GetGemEvenet", RpcTarget.All);
			}
			else
			{
				GetGemEvenet();
			}
			break;
		case DropEffect.ADD_HP:
			pickedUp = true;
			if (SFXController.Instance)
			{
				SFXController.Instance.PlaySFX(SFX_OnGet, transform.position, 0f);
			}
			// HP spheres restore half of Value plus the artifact bonus. Example: Value 20 with
			// art_spheresMod_hp 3 restores 13. ST spheres use the full Value.
			character.HP_cur += (float)Value * 0.5f + character.art_spheresMod_hp;
			ShowPopup("+" + ((float)Value * 0.5f + character.art_spheresMod_hp) + "HP", effect);
			break;
		case DropEffect.ADD_ST:
			pickedUp = true;
			if (SFXController.Instance)
			{
				SFXController.Instance.PlaySFX(SFX_OnGet, transform.position, 0f);
			}
			character.ST_cur += (float)Value + character.art_spheresMod_mp;
			ShowPopup("+" + ((float)Value + character.art_spheresMod_mp) + "MP", effect);
			break;
		case DropEffect.ITEM_EQUIP:
		case DropEffect.ITEM_USABLE:
		case DropEffect.ITEM_TRASH:
			// Recipe drops unlock the item rather than entering the inventory. Equipment sends a
			// class index: the class of a shield or weapon, otherwise WARRIOR. It also sends
			// whether the gender is She.
			if (recipe)
			{
				if (effect == DropEffect.ITEM_EQUIP)
				{
					if (GameManager.Instance.isConnected && GetComponent<PhotonView>())
					{
						GetComponent<PhotonView>().RPC("GetRecipe", RpcTarget.All, item.Name, item.TitleEN, item.TitleRU, (int)((!(item is SO_ItemShield)) ? (item is SO_ItemWeapon ? ((SO_ItemWeapon)item).characterClass : CharacterClasses.WARRIOR) : ((SO_ItemShield)item).characterClass), ((SO_ItemEquip)item).EquipSlot, object.Equals(SO_ItemEquip.Genders.She, ((SO_ItemEquip)item).gender));
					}
					else
					{
						GetRecipe(item.Name, item.TitleEN, item.TitleRU, (int)((!(item is SO_ItemShield)) ? (item is SO_ItemWeapon ? ((SO_ItemWeapon)item).characterClass : CharacterClasses.WARRIOR) : ((SO_ItemShield)item).characterClass), ((SO_ItemEquip)item).EquipSlot, object.Equals(SO_ItemEquip.Genders.She, ((SO_ItemEquip)item).gender));
					}
				}
				else if (effect == DropEffect.ITEM_TRASH)
				{
					if (GameManager.Instance.isConnected && GetComponent<PhotonView>())
					{
						GetComponent<PhotonView>().RPC("GetRecipe", RpcTarget.All, item.Name, item.TitleEN, item.TitleRU);
					}
					else
					{
						GetRecipe(item.Name, item.TitleEN, item.TitleRU);
					}
				}
				else if (effect == DropEffect.ITEM_USABLE)
				{
					if (GameManager.Instance.isConnected && GetComponent<PhotonView>())
					{
						GetComponent<PhotonView>().RPC("GetRecipeUsable", RpcTarget.All, item.Name, item.TitleEN, item.TitleRU);
					}
					else
					{
						GetRecipeUsable(item.Name, item.TitleEN, item.TitleRU);
					}
				}
				pickedUp = true;
			}
			else if (character.inventory.Count < (int)character.invSize + character.inv_mod)
			{
				if (item != null)
				{
					bool success = false;
					// With auto-destroy on, non-artifact trash is sold at once for a random amount
					// between 5% and 30% of Price. Example: Price 200 gives 10 to 60, truncated to
					// int.
					if (effect == DropEffect.ITEM_TRASH && !((SO_ItemTrash)item).Artifact && SettingsManager.Instance.main_autoDestroy.isOn)
					{
						if (!isPlayerDrop)
						{
							GM.QM.SendCondition(QuestTypes.FIND_ITEM, item.Name);
						}
						int value = (int)UnityEngine.Random.Range((float)item.Price * 0.05f, (float)item.Price * 0.3f);
						if (GameManager.Instance.isConnected && GetComponent<PhotonView>())
						{
							GetComponent<PhotonView>().RPC("GetGoldEvent", RpcTarget.All, value);
						}
						else
						{
							GetGoldEvent(value);
						}
						pickedUp = true;
					}
					else if (SettingsManager.Instance.main_autoGetDrop.isOn)
					{
						pickedUp = true;
						if (!isPlayerDrop)
						{
							GM.QM.SendCondition(QuestTypes.FIND_ITEM, item.Name);
						}
						// A usable item that is already held is stacked first; it goes to AddItem
						// as a new entry only if no stack took it.
						if (effect == DropEffect.ITEM_USABLE && character.InventoryContainsItem(item))
						{
							InventoryAddUsable(character, ref pickedUp, ref success);
						}
						if (!success)
						{
							// The pickup sound is none, the single clip, or a random clip,
							// depending on how many are set.
							if (SFX_OnGet == null || SFX_OnGet.Length == 0)
							{
								character.AddItem(item, null);
							}
							else if (SFX_OnGet.Length == 1)
							{
								character.AddItem(item, SFX_OnGet[0]);
							}
							else
							{
								character.AddItem(item, SFX_OnGet[UnityEngine.Random.Range(0, SFX_OnGet.Length)]);
							}
							pickedUp = true;
						}
					}
					else
					{
						if (effect == DropEffect.ITEM_USABLE && character.InventoryContainsItem(item))
						{
							InventoryAddUsable(character, ref pickedUp, ref success);
						}
						if (!success)
						{
							// Without auto-pickup the item goes to GM.UO_GetItem. pickedUp stays
							// false, so the drop is not disabled here.
							GM.UO_GetItem(this);
						}
					}
				}
			}
			else if (effect == DropEffect.ITEM_USABLE && character.InventoryContainsItem(item))
			{
				bool success = false;
				if (item is SO_ItemUsable && character.inventory.Count > 0)
				{
					InventoryAddUsable(character, ref pickedUp, ref success);
				}
				// Stacking failed, so the drop stays in the world. Constraints end at
				// FreezeRotation, and the method returns early, skipping the disable step at the
				// end.
				if (!success)
				{
					if (rigid)
					{
						rigid.constraints = RigidbodyConstraints2D.None;
						rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
					}
					if (!SettingsManager.Instance.main_autoGetDrop.isOn)
					{
						GM.UO_GetItem(this);
					}
					return;
				}
			}
			else
			{
				// Auto-selling still works with a full inventory. This branch disables the drop
				// itself and fixes activeLoot itself, because the return below skips the shared
				// block at the end.
				if (effect == DropEffect.ITEM_TRASH && !((SO_ItemTrash)item).Artifact && SettingsManager.Instance.main_autoDestroy.isOn)
				{
					if (!isPlayerDrop)
					{
						GM.QM.SendCondition(QuestTypes.FIND_ITEM, item.Name);
					}
					int value = (int)UnityEngine.Random.Range((float)item.Price * 0.05f, (float)item.Price * 0.3f);
					if (GameManager.Instance.isConnected && GetComponent<PhotonView>())
					{
						GetComponent<PhotonView>().RPC("GetGoldEvent", RpcTarget.All, value);
					}
					else
					{
						GetGoldEvent(value);
					}
					pickedUp = true;
					if (isActiveLoot)
					{
						GM.activeLoot--;
					}
					if (GameManager.Instance.isConnected && GetComponent<PhotonView>())
					{
						GetComponent<PhotonView>().RPC("DisableMe", RpcTarget.All);
					}
					else
					{
						gameObject.SetActive(value: false);
					}
				}
				else if (!SettingsManager.Instance.main_autoGetDrop.isOn)
				{
					GM.UO_GetItem(this);
				}
				if (rigid)
				{
					rigid.constraints = RigidbodyConstraints2D.None;
					rigid.constraints = RigidbodyConstraints2D.FreezeRotation;
				}
				return;
			}
			break;
		case DropEffect.EVENT:
			if (SFXController.Instance)
			{
				SFXController.Instance.PlaySFX(SFX_OnGet, transform.position, 0f);
			}
			// Event items check only the base invSize, without inv_mod, and record the item name
			// as found in the prefs.
			if (item != null && character.inventory.Count < (int)character.invSize)
			{
				pickedUp = true;
				if (!isPlayerDrop)
				{
					GM.QM.SendCondition(QuestTypes.FIND_ITEM, item.Name);
				}
				FileBasedPrefs.SetInt(item.Name, 1);
				character.AddItem(item, null);
			}
			break;
		}
		// Every path that counted a pickup comes here to release its activeLoot slot and disable
		// the drop on all clients.
		if (pickedUp)
		{
			if (isActiveLoot)
			{
				GM.activeLoot--;
			}
			if (GameManager.Instance.isConnected && GetComponent<PhotonView>())
			{
				GetComponent<PhotonView>().RPC("DisableMe", RpcTarget.All);
			}
			else
			{
				DisableMe();
			}
		}
	}

	/// <summary>
	/// Finds a matching usable stack with room. The cap is 3 plus bld_stacks, so with bld_stacks 2
	/// stacks holding up to 4 still accept. Active items are passed to AddItem; passive items are
	/// turned into gold equal to Price. With no match, both flags are set false.
	/// </summary>
	private void InventoryAddUsable(Character character, ref bool wasUsed, ref bool success)
	{
		foreach (SO_Item item in character.inventory)
		{
			if (item is SO_ItemUsable && item.Name == this.item.Name && ((SO_ItemUsable)item).count < 3 + FileBasedPrefs.GetInt("bld_stacks", 0))
			{
				wasUsed = true;
				success = true;
				if (!((SO_ItemUsable)this.item).passive)
				{
					if (!isPlayerDrop)
					{
						GM.QM.SendCondition(QuestTypes.FIND_ITEM, this.item.Name);
					}
					if (SFX_OnGet == null || SFX_OnGet.Length == 0)
					{
						character.AddItem(this.item, null);
						return;
					}
					if (SFX_OnGet.Length == 1)
					{
						character.AddItem(this.item, SFX_OnGet[0]);
						return;
					}
					character.AddItem(this.item, SFX_OnGet[UnityEngine.Random.Range(0, SFX_OnGet.Length)]);
					return;
				}
				Popup.CreatePopupText(Camera.main.WorldToScreenPoint(transform.position), "+" + this.item.Price, Color.white);
				GameManager.Instance.AddMoney(this.item.Price, notEvent: true);
				return;
			}
		}
		wasUsed = false;
		success = false;
	}

	/// <summary>
	/// Picks the Copy method of the item's runtime subtype. An item of any other type is returned
	/// as the same reference.
	/// </summary>
	public static SO_Item ItemCopy(SO_Item item)
	{
		if (item is SO_ItemUsable)
		{
			item = SO_ItemUsable.Copy((SO_ItemUsable)item);
		}
		else if (item is SO_ItemBody)
		{
			item = SO_ItemBody.Copy((SO_ItemBody)item);
		}
		else if (item is SO_ItemHead)
		{
			item = SO_ItemHead.Copy((SO_ItemHead)item);
		}
		else if (item is SO_ItemWeapon)
		{
			item = SO_ItemWeapon.Copy((SO_ItemWeapon)item);
		}
		else if (item is SO_ItemShield)
		{
			item = SO_ItemShield.Copy((SO_ItemShield)item);
		}
		else if (item is SO_ItemTrash)
		{
			item = SO_ItemTrash.Copy((SO_ItemTrash)item);
		}
		return item;
	}
}
