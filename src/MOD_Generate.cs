using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On Awake, appends this object's lists to the active Generation. It looks first through
/// GenerationManager, then GameManager, then the GameController tag.
/// </summary>
public class MOD_Generate : Generation {

    // Use this for initialization
    void Awake () {
        Generation C;

        if (GenerationManager.Instance && GenerationManager.Instance.GEN)
            C = GenerationManager.Instance.GEN;
        else if (GameManager.Instance)
            C = GameManager.Instance.GetComponentInChildren<Generation>(false);
        else C = GameObject.FindGameObjectWithTag("GameController").GetComponentInChildren<Generation>(false);

        // Entries are only added, never deduplicated, so repeated Awakes append them again.
        C.Altars.AddRange(Altars);
        C.destrObjects1.AddRange(destrObjects1);
        C.destrObjects2.AddRange(destrObjects2);
        C.destrObjects3.AddRange(destrObjects3);

        C.GenerateOnAnyFloor.mobsList.AddRange(GenerateOnAnyFloor.mobsList);
        C.randomTile.AddRange(randomTile);

        C.decorations.AddRange(decorations);
        C.decorOnWalls.AddRange(decorOnWalls);
    }
}
