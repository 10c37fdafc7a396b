/*
 * Lets a scene object carry extra generation content. Its Awake finds the active Generation: first
 * GenerationManager's GEN, then one under GameManager, then one under the GameController-tagged
 * object. It then appends this object's altars, destructible sets, any-floor mobs, random tiles
 * and decorations to that instance's lists.
 */
using System.Collections.Generic;
using UnityEngine;

public class MOD_Generate : Generation {

    // Use this for initialization
    void Awake () {
        Generation gen;

        if (GenerationManager.Instance && GenerationManager.Instance.GEN)
            gen = GenerationManager.Instance.GEN;
        else if (GameManager.Instance)
            gen = GameManager.Instance.GetComponentInChildren<Generation>(false);
        else gen = GameObject.FindGameObjectWithTag("GameController").GetComponentInChildren<Generation>(false);

        gen.Altars.AddRange(Altars);
        gen.destrObjects1.AddRange(destrObjects1);
        gen.destrObjects2.AddRange(destrObjects2);
        gen.destrObjects3.AddRange(destrObjects3);

        gen.GenerateOnAnyFloor.mobsList.AddRange(GenerateOnAnyFloor.mobsList);
        gen.randomTile.AddRange(randomTile);

        gen.decorations.AddRange(decorations);
        gen.decorOnWalls.AddRange(decorOnWalls);
    }
}
