using System;
using UnityEngine;

/// <summary>
/// Класс с экземпляром предмета.
/// </summary>
[Serializable]
[SerializeField]
[DisallowMultipleComponent]
public class Item : MonoBehaviour
{
    public int id;

    public string TitleRU;
    public string TitleEN;

    /// <summary>
    /// Fills itemOut, or a new GameObject's Item when itemOut is null. Only the fields declared in
    /// Item are copied, and _price is copied without the shop multiplier.
    /// </summary>
    public static Item Copy(Item item, Item itemOut)
    {
        if (itemOut == null)
            itemOut = new GameObject().AddComponent<Item>();

        itemOut.id = item.id;

        itemOut.TitleRU = item.TitleRU;
        itemOut.TitleEN = item.TitleEN;
        itemOut._name = item._name;
        itemOut._icon = item._icon;
        itemOut._price = item._price;

        itemOut.itemClass = item.itemClass;
        itemOut.dropObj = item.dropObj;

        itemOut.unique = item.unique;
        itemOut.DescriptionRU = item.DescriptionRU;
        itemOut.DescriptionEN = item.DescriptionEN;
        itemOut.DescriptionRU_short = item.DescriptionRU_short;
        itemOut.DescriptionEN_short = item.DescriptionEN_short;

        return itemOut;
    }

    /// <summary>
    /// Может ли предмет появится в процедурной генерации (если есть классовые ограничения у предмета).
    /// </summary>
    public bool CanGenerateItem()
    {
        // Requires an object tagged Player that has a Character component.
        Character player = GameObject.FindGameObjectWithTag("Player").GetComponent<Character>();
        // && binds tighter than ||. A weapon must match the player's weaponType and a shield the
        // player's charClass; every other item passes.
        if (this is ItemWeapon && ((ItemWeapon)this).weaponType != player.weaponType ||
            this is ItemShield && ((ItemShield)this).characterClass != player.charClass)
            return false;
        return true;
    }

    /// <summary>
    /// Имя предмета
    /// </summary>
    [SerializeField] private string _name;

    /// <summary>
    /// Иконка предмета
    /// </summary>
    [SerializeField] private Sprite _icon;

    /// <summary>
    /// Цена предмета
    /// </summary>
    [SerializeField] private int _price;

    /// <summary>
    /// Класс предмета (обычный предмет, маг, воин и т.д.)
    /// </summary>
    public ItemsClasses itemClass;

    public GameObject dropObj;

    [Header("Other (version 1.13+)")]
    [Tooltip("ОЗНАЧАЕТ, ЧТО ПРЕДМЕТ УНИКАЛЬНЫЙ И ЕГО НЕЛЬЗЯ РАЗОБРАТЬ")]
    public bool unique;
    [TextArea]
    public string DescriptionRU, DescriptionEN;
    public string DescriptionRU_short, DescriptionEN_short;

    /// <summary>
    /// Используемое для доступа к _name свойство
    /// </summary>
    public string Name
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    /// <summary>
    /// Используемое для доступа к _price свойство
    /// </summary>
    public int Price
    {
        get 
        {
            // Usable items keep their base price. Everything else gains 5% per bld_shop level and
            // rounds down, so 200 at level 2 becomes 220.
            if (this is ItemUsable) // для расходников цена не должна меняться
                return _price;
            else
                return Mathf.FloorToInt(_price * (1 + 0.05f * FileBasedPrefs.GetInt("bld_shop", 0)));
        }
        set
        {
            _price = value;
        }
    }

    /// <summary>
    /// Возвращает цену без множителей.
    /// </summary>
    public int PriceNormal
    {
        get
        {
            return _price;
        }
    }

    /// <summary>
    /// Используемое для доступа к _icon свойство
    /// </summary>
    public Sprite Icon
    {
        get
        {
            return _icon;
        }
        set
        {
            _icon = value;
        }
    }
}
