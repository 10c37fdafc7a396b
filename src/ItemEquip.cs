/// <summary>
/// An equippable Item with a slot and a quality; ChangeQuality only stores the quality.
/// </summary>
public class ItemEquip : Item
{
    protected string _stats;
    public EquipmentSlots EquipSlot;
    public Qualities Quality = Qualities.COMMON1;

    public virtual void ChangeQuality(Qualities Quality)
    {
        this.Quality = Quality;
    }
}
