/// <summary>
/// Three directions, Down, Right and Left, numbered 0 to 2 in declaration order.
/// </summary>
public enum GlobalDirection
{
    Down,
    Right,
    Left
}
