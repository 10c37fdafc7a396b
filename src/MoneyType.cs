/// <summary>
/// Two currencies, coins and gems.
/// </summary>
public enum MoneyType
{
    coins,
    gems
}
