/*
 * A non-equipment item that may be an artifact; Copy copies the base SO_Item fields, the flag and
 * the artifact effects into a new list.
 */
using System.Collections.Generic;

public class SO_ItemTrash : SO_Item
{
    public bool Artifact;
    public List<ItemEffectArtifact> ArtEffects = new List<ItemEffectArtifact>();

    public static SO_ItemTrash Copy(SO_ItemTrash item, SO_ItemTrash itemOut = null)
    {
        if (itemOut == null)
            itemOut = CreateInstance<SO_ItemTrash>();
        SO_Item.Copy(item, itemOut);
        itemOut.Artifact = item.Artifact;
        itemOut.ArtEffects = new List<ItemEffectArtifact>(item.ArtEffects);
        return itemOut;
    }
}
