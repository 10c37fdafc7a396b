/// <summary>
/// An empty marker interface that declares no members for its implementers.
/// </summary>
public interface IUObject
{
}
