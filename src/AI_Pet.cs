/// <summary>
/// Adds nothing to AIController and inherits all of its behaviour unchanged.
/// </summary>
public class AI_Pet : AIController
{
}
