/// <summary>
/// An item effect naming an artifact effect, a target stat and an integer value.
/// </summary>
public class ItemEffectArtifact : ItemEffect
{
    public ArtifactEffects effect;
    public CharacterStats targetStat;
    public int value;
}
