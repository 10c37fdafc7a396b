/*
 * Plain data that pairs an AI behaviour with its price.
 */
using UnityEngine;

public class PetSkills
{
    public AIController.BEHAVIORS skill;

    public int price;
}
