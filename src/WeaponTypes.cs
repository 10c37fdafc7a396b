/// <summary>
/// Four weapon kinds, numbered 0 to 3 in declared order.
/// </summary>
public enum WeaponTypes
{
    swordsF,
    bows,
    stuffs,
    hands
}
