/// <summary>
/// Lets only Character users open the chest screen, showing gold and gems first.
/// </summary>
public class UO_Chest : IUO
{
	public override bool Condition(Creature t)
	{
		return t is Character;
	}

	public override void OnUse()
	{
		GameManager.Instance.ShowGoldAndGems();
		GameManager.Instance.ShowChestScreen();
	}
}
