using UnityEngine;

/// <summary>
/// A usable Item with a buff, passive flags, a stack count starting at 1 and a sound.
/// </summary>
public class ItemUsable : Item
{
    public Buff effect;
    public bool passive;
    public bool destroyOnUsePassive;
    public int count = 1;
    public AudioClip useSound;
}
