/*
 * Shows one chest slot and keeps its contents in FileBasedPrefs under "chest" plus a slot number.
 * Initialize draws an item or an empty slot, and InitializeLocked draws a locked one. Both set the
 * locked flag, which the button handlers read to choose between a buy warning and
 * ChestContainer.BtnSlot_PutItem. SaveItem writes an item as colon-separated text and LoadItem
 * rebuilds one from that text, so the two must keep the same field order.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChestItemSlot : MonoBehaviour
{
    /// <summary>
    /// Set by Initialize, and set to null for an empty slot; InitializeLocked leaves it unchanged.
    /// </summary>
    private SO_Item item;
    private bool locked = false;

    public Image ItemIcon;
    public Image CountBG;
    public Button GetItemButton;
    public Image[] effectsList;
    [Space]
    public Sprite LockSprite;
    public Color ColorGet;
    public Color ColorEmpty;

    /// <summary>
    /// Passed to ChestContainer when the button of an unlocked slot is used.
    /// </summary>
    private int index;
    public void Initialize( SO_Item item, int index )
    {
        // A negative index keeps the stored one, so a slot can be redrawn without knowing its
        // position.
        if (index >= 0)
            this.index = index;

        // The count badge and all effect icons start hidden; the branches below turn on only what
        // the item needs.
        CountBG.gameObject.SetActive( false );
        for (int i = 0; i < effectsList.Length; i++)
            effectsList[i].gameObject.SetActive( false );

        if (item != null)
        {
            this.item = item;
            ItemIcon.sprite = item.Icon;
            ItemIcon.color = new Color( 0.9f, 0.9f, 0.9f, 1 );
            GetItemButton.gameObject.SetActive( true );
            // The label is Russian when the "lang" pref is 1 and English for any other value.
            GetItemButton.GetComponentInChildren<Text>().text = FileBasedPrefs.GetInt( "lang", 0 ) == 1 ? "ЗАБРАТЬ" : "PICK UP";
            GetItemButton.GetComponentInChildren<Text>().color = ColorGet;

            if (item is SO_ItemEquip)
            {
                // Image i shows effect i: the buff icon when that effect uses its buff
                // description, otherwise the effect's own icon. Images past the effect count are
                // hidden again, and so are all of them for equipment outside these four types.
                // Example: a weapon with two effects and four images shows images 0 and 1 and
                // hides 2 and 3.
                for (int i = 0; i < effectsList.Length; i++)
                {
                    effectsList[i].gameObject.SetActive( true );

                    if (item is SO_ItemWeapon && ((SO_ItemWeapon)item).effects != null && ((SO_ItemWeapon)item).effects.Count > i)
                        effectsList[i].sprite = ((SO_ItemWeapon)item).effects[i].UseEffectDescription ? ((SO_ItemWeapon)item).effects[i].effectBuff.icon : ((SO_ItemWeapon)item).effects[i].Icon;
                    else  if (item is SO_ItemHead && ((SO_ItemHead)item).effects != null && ((SO_ItemHead)item).effects.Count > i)
                        effectsList[i].sprite = ((SO_ItemHead)item).effects[i].UseEffectDescription ? ((SO_ItemHead)item).effects[i].effectBuff.icon : ((SO_ItemHead)item).effects[i].Icon;
                    else if (item is SO_ItemShield && ((SO_ItemShield)item).effects != null && ((SO_ItemShield)item).effects.Count > i)
                        effectsList[i].sprite = ((SO_ItemShield)item).effects[i].UseEffectDescription ? ((SO_ItemShield)item).effects[i].effectBuff.icon : ((SO_ItemShield)item).effects[i].Icon;
                    else if (item is SO_ItemBody && ((SO_ItemBody)item).effects != null && ((SO_ItemBody)item).effects.Count > i)
                        effectsList[i].sprite = ((SO_ItemBody)item).effects[i].UseEffectDescription ? ((SO_ItemBody)item).effects[i].effectBuff.icon : ((SO_ItemBody)item).effects[i].Icon;
                    else
                        effectsList[i].gameObject.SetActive( false );
                }
            }
            else if (item is SO_ItemUsable)
            {
                CountBG.gameObject.SetActive( true );
                CountBG.GetComponentInChildren<Text>().text = ((SO_ItemUsable)item).count.ToString();
            }
        }
        else
        {
            this.item = null;
            ItemIcon.sprite = null;
            ItemIcon.color = new Color( 0.1f, 0.1f, 0.1f, 0 );

            CountBG.gameObject.SetActive( false );

            GetItemButton.gameObject.SetActive( true );
            GetItemButton.GetComponentInChildren<Text>().text = FileBasedPrefs.GetInt( "lang", 0 ) == 1 ? "СЛОЖИТЬ" : "PUT IN";
            GetItemButton.GetComponentInChildren<Text>().color = ColorEmpty;

            // The slot's index, so a negative parameter clears the slot's own saved entry.
            FileBasedPrefs.SetString( "chest" + this.index, "" );
        }

        locked = false;
    }

    /// <summary>
    /// Writes under the index argument, not the stored index. The text is the path, then a kind
    /// letter (e equipment, u usable, t trash, x other), then a part that depends on the kind.
    /// Example: a usable item with count 5 saves as path:u:5, and equipment of quality 2 with
    /// effects A and B saves as path:e:2:A:B:, with each effect path followed by a colon.
    /// </summary>
    public void SaveItem( SO_Item item, int index )
    {
        string s = "";

        s += item.savingObjectPath;
        s += ":";

        s += item is SO_ItemEquip ? "e" : item is SO_ItemUsable ? "u" : item is SO_ItemTrash ? "t" : "x";
        s += ":";

        if (item is SO_ItemUsable)
            s += ((SO_ItemUsable)item).count;
        else if (item is SO_ItemEquip)
        {
            s += (int)((SO_ItemEquip)item).Quality;


            s += ":";
            if (item is SO_ItemWeapon)
                foreach (ItemEffectWeapon ef in ((SO_ItemWeapon)item).effects)
                {
                    s += ef.path;
                    s += ":";
                }
            else if (item is SO_ItemHead)
                foreach (ItemEffectArmor ef in ((SO_ItemHead)item).effects)
                {
                    s += ef.path;
                    s += ":";
                }
            else if (item is SO_ItemBody)
                foreach (ItemEffectArmor ef in ((SO_ItemBody)item).effects)
                {
                    s += ef.path;
                    s += ":";
                }
            else if (item is SO_ItemShield)
                foreach (ItemEffectArmor ef in ((SO_ItemShield)item).effects)
                {
                    s += ef.path;
                    s += ":";
                }
        }

        Debug.Log( "s: " + s );

        FileBasedPrefs.SetString( "chest" + index, s );
        Debug.Log( "saved data: " + FileBasedPrefs.GetString( "chest" + index, "" ) );
    }

    /// <summary>
    /// Returns null when the entry is empty, when the first field loads no SO_Item, or when any
    /// step throws, such as int.Parse on a missing or non-numeric third field. The exception is
    /// logged, not rethrown.
    /// </summary>
    public SO_Item LoadItem( int index )
    {
        try
        {
            Debug.Log( "chest " + index + " : " + FileBasedPrefs.GetString( "chest" + index, "" ) );

            if (!string.IsNullOrEmpty( FileBasedPrefs.GetString( "chest" + index, "" ) ))
            {
                string dataString = FileBasedPrefs.GetString( "chest" + index, "" );
                Debug.Log( "loaded string: " + dataString );

                string[] fields = dataString.Split( ':' );

                // item
                if (Resources.Load<SO_Item>( fields[0] ))
                {
                    // The loaded asset goes through ItemDrop.ItemCopy, and only the returned item
                    // is changed below.
                    SO_Item item = ItemDrop.ItemCopy( Resources.Load<SO_Item>( fields[0] ) );
                    // The count is set only for kind u, a non-negative number and an item that
                    // really is usable. For equipment, random quality is turned off and the saved
                    // quality is applied before any effects are added.
                    if (fields[1] == "u" && int.Parse( fields[2] ) >= 0 && item is SO_ItemUsable)
                        ((SO_ItemUsable)item).count = int.Parse( fields[2] );
                    else if (fields[1] == "e" && item is SO_ItemEquip)
                    {
                        ((SO_ItemEquip)item).useRandomQuality = false;
                        ((SO_ItemEquip)item).ChangeQuality( (Qualities)int.Parse( fields[2] ), false );

                        // Fields from index 3 on are effect paths. Each one that loads as an
                        // ItemEffect joins the effect list of the matching type, and any that load
                        // nothing are skipped.
                        if (fields.Length > 3)
                            for (int i = 3; i < fields.Length; i++)
                                if (Resources.Load<ItemEffect>( fields[i] ))
                                {
                                    if (item is SO_ItemWeapon)
                                        ((SO_ItemWeapon)item).effects.Add( Resources.Load<ItemEffectWeapon>( fields[i] ) );
                                    else if (item is SO_ItemBody)
                                        ((SO_ItemBody)item).effects.Add( Resources.Load<ItemEffectArmor>( fields[i] ) );
                                    else if (item is SO_ItemHead)
                                        ((SO_ItemHead)item).effects.Add( Resources.Load<ItemEffectArmor>( fields[i] ) );
                                    else if (item is SO_ItemShield)
                                        ((SO_ItemShield)item).effects.Add( Resources.Load<ItemEffectArmor>( fields[i] ) );
                                }
                    }
                    if (item is SO_ItemEquip)
                        ((SO_ItemEquip)item).NormalizeEffects();

                    return item;
                }
            }
        }
        catch (System.Exception e)
        {
            Debug.Log( "ERROR on loading chest items: " + e );
        }

        return null;
    }

    /// <summary>
    /// buyText only sets the button's visibility. GetComponentInChildren(true) finds the label even
    /// while the button is inactive, so its text is set either way. The item field is kept.
    /// </summary>
    public void InitializeLocked( bool buyText )
    {
        ItemIcon.sprite = LockSprite;
        ItemIcon.color = new Color( 0, 0, 0, 0.6f );

        CountBG.gameObject.SetActive( false );

        GetItemButton.gameObject.SetActive( buyText );
        GetItemButton.GetComponentInChildren<Text>(true).text = FileBasedPrefs.GetInt( "lang", 0 ) == 1 ? "КУПИТЬ" : "BUY";
        GetItemButton.GetComponentInChildren<Text>(true).color = ColorGet;

        for (int i = 0; i < effectsList.Length; i++)
            effectsList[i].gameObject.SetActive( false );

        locked = true;
    }

    /// <summary>
    /// Both handlers route the same way: a locked slot shows ChestContainer's buy-slot warning, and
    /// an unlocked one asks ChestContainer to put an item at this slot's index. Each calls the
    /// other only for the case the other handles directly, so a click makes at most one extra hop.
    /// </summary>
    public void BuyNewCell()
    {
        if (locked)
        {
            ChestContainer.Instance.ShowBuySlotWarning();
            return;
        }

        Btn_PutOrGetItem();
    }

    public void Btn_PutOrGetItem()
    {
        if (!locked)
        {
            ChestContainer.Instance.BtnSlot_PutItem( index );
            return;
        }

        BuyNewCell();
    }

    public SO_Item GetItem()
    {
        return item;
    }
}
