using System;
using UnityEngine;

public class ItemBody : ItemEquip
{
    /// <summary>
    /// Переменная, используемая для хранения защиты предмета
    /// </summary>
    [SerializeField]
    private int _armor;

    /// <summary>
    /// Переменная, используемая для хранения веса предмета
    /// </summary>
    [SerializeField]
    private float _speed;

    /// <summary>
    /// Используемое для доступа к _armor свойство
    /// </summary>
    public int Armor
    {
        get 
        {
            return _armor;
        }
        set
        {
            _armor = value;
        }
    }

    /// <summary>
    /// Используемое для доступа к _speed свойство
    /// </summary>
    public float Speed
    {
        get
        {
            return _speed;
        }
        set
        {
            _speed = value;
        }
    }

    /// <summary>
    /// Используемое для доступа к _stats свойство
    /// </summary>
    public string Stats
    {
        get
        {
            return _stats;
        }
        set
        {
            _stats = value;
        }
    }

    /// <summary>
    /// Armor is multiplied from its current value, so each call compounds on the previous result.
    /// </summary>
    public override void ChangeQuality(Qualities Quality)
    {
        base.ChangeQuality(Quality);
        switch (Quality)
        {
            case Qualities.COMMON1:                                                // обычный
                break;
            case Qualities.UNCOMMON2:
                // The cast truncates. For example, armor 10 at RARE3 becomes 16 to 18.
                Armor           = (int)(Armor * (1 + UnityEngine.Random.Range(0.2f, 0.4f)));
                break;
            case Qualities.RARE3:                                                // редкий
                Armor           = (int)(Armor * (1 + UnityEngine.Random.Range(0.6f, 0.8f)));
                break;
            case Qualities.EPIC4:                                                // эпический
                // The multiplier is ×2–2.5 for EPIC4 and ×3–4 for LEGENDARY5.
                Armor           = (int)(Armor * (1 + UnityEngine.Random.Range(1, 1.5f)));
                break;
            case Qualities.LEGENDARY5:                                           // легендарный
                Armor           = (int)(Armor * (1 + UnityEngine.Random.Range(2f, 3f)));
                break;
            default:
                break;
        }
    }
}
