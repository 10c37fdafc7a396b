using UnityEngine;

// time is the full duration (0: never expires); timeReal is what is left, counted down by
// Creature.UpdateBuffs.
public interface IEffect
{
    Sprite icon { get; set; }
    GameObject OnUseGo { get; set; }
    float time { get; set; }
    float timeReal { get; set; }
    float value { get; set; }
}
