using UnityEngine;

public class SO_Item : ScriptableObject
{
    [SerializeField] private string _name;
    public string TitleEN;
    public string TitleRU;
    public Sprite Icon;
    [SerializeField] private int _price;
    public string savingObjectPath;
    public bool CanBeRecipe;

    public string Name
    {
        get { return _name; }
        set { _name = value; }
    }

    // Shop price: 5% more per bld_shop level, rounded down; usables keep their base price (as Item).
    public int Price
    {
        get
        {
            if (this is SO_ItemUsable)
                return _price;
            return Mathf.FloorToInt(_price * (1 + 0.05f * FileBasedPrefs.GetInt("bld_shop", 0)));
        }
        set { _price = value; }
    }

    public int PriceNormal
    {
        get { return _price; }
    }

    // Copies the SO_Item fields into itemOut. Without itemOut a new instance is made; a usable gets
    // its full copy, as SO_ItemUsable.Copy(item) resolves here.
    public static SO_Item Copy(SO_Item item, SO_Item itemOut = null)
    {
        if (itemOut == null)
        {
            if (item is SO_ItemUsable)
                return SO_ItemUsable.Copy((SO_ItemUsable)item, null);
            itemOut = CreateInstance<SO_Item>();
        }
        itemOut._name = item._name;
        itemOut.TitleEN = item.TitleEN;
        itemOut.TitleRU = item.TitleRU;
        itemOut.Icon = item.Icon;
        itemOut._price = item._price;
        itemOut.savingObjectPath = item.savingObjectPath;
        itemOut.CanBeRecipe = item.CanBeRecipe;
        return itemOut;
    }

    public static SO_Item Copy(Item item, SO_Item itemOut)
    {
        if (itemOut == null)
            itemOut = CreateInstance<SO_Item>();
        itemOut._name = item.Name;
        itemOut.TitleEN = item.TitleEN;
        itemOut.TitleRU = item.TitleRU;
        itemOut.Icon = item.Icon;
        itemOut._price = item.PriceNormal;
        return itemOut;
    }

    // A weapon must match the player's weapon type and a shield the player's class; any other item passes.
    public bool CanGenerateItem()
    {
        Character player = GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
        if (this is SO_ItemWeapon)
            return ((SO_ItemWeapon)this).weaponType == player.weaponType;
        if (this is SO_ItemShield)
            return ((SO_ItemShield)this).characterClass == player.charClass || ((SO_ItemShield)this).characterClasses.Contains(player.charClass);
        return true;
    }

    public GameObject CreateDrop()
    {
        return CreateDrop(Vector3.zero);
    }

    // A drop from the "ItemDrop" prefab holding this item; the caller Inits it (or activates it as loot).
    public GameObject CreateDrop(Vector3 position)
    {
        GameObject drop = Instantiate(Resources.Load<GameObject>("ItemDrop"), position, Quaternion.identity);
        ItemDrop itemDrop = drop.GetComponent<ItemDrop>();
        itemDrop.item = this;
        if (this is SO_ItemEquip)
            itemDrop.effect = ItemDrop.DropEffect.ITEM_EQUIP;
        else if (this is SO_ItemUsable)
            itemDrop.effect = ItemDrop.DropEffect.ITEM_USABLE;
        else if (this is SO_ItemTrash)
            itemDrop.effect = ItemDrop.DropEffect.ITEM_TRASH;
        else
            itemDrop.effect = ItemDrop.DropEffect.EVENT;
        return drop;
    }
}
