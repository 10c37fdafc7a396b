/*
 * Lever that shows one object of a set on each use, in order or at random, and flips its two lever
 * visuals; every object starts hidden. With a single object, index alternates between 0 and -1, so
 * uses take turns showing and hiding it.
 */
using UnityEngine;

public class UO_Switch : IUO
{
    public GameObject LeverAct, LeverDeact;
    public GameObject[] objects;

    int index;
    public bool RandomDefaultIndex, RandomNextIndex;

    public override void Initialize()
    {
        base.Initialize();

        if (RandomDefaultIndex && objects.Length > 1)
            index = Random.Range(0, objects.Length);

        for (int i = 0; i < objects.Length; i++)
            objects[i].SetActive(false);
        LeverAct.SetActive(true);
        LeverDeact.SetActive(false);
    }

    public override bool Condition(Creature t)
    {
        return t is Character;
    }

    public override void OnUse()
    {
        // Wraps back to the first object, so with three objects successive uses show 0, 1, 2, 0.
        if (index >= objects.Length)
            index = 0;

        for (int i = 0; i < objects.Length; i++)
            objects[i].SetActive(i == index);

        if (RandomNextIndex && objects.Length > 1)
            index = Random.Range(0, objects.Length);
        else if (objects.Length == 1)
            index = index == 0 ? -1 : 0;
        else index++;

        LeverAct.SetActive(!LeverAct.activeInHierarchy);
        LeverDeact.SetActive(!LeverDeact.activeInHierarchy);
    }
}
