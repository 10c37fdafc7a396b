/*
 * On use, clears the map fog and shows the full map through the UI_RightTopBar found under the
 * GameController object.
 */
using UnityEngine;

public class UO_TableMap : IUO
{
    UI_RightTopBar bar;

    public override void Initialize()
    {
        bar = GameObject.FindGameObjectWithTag("GameController").GetComponentInChildren<UI_RightTopBar>();
    }

    public override void OnUse()
    {
        bar.ClearMapFog();
        bar.ShowFullMap();
    }
}
