using UnityEngine;

/// <summary>
/// A pet effect asset with an English and Russian title and description, plus an icon.
/// </summary>
public class PetEffect : ScriptableObject
{
    public string Title_EN;
    public string Title_RU;
    public string Descr_EN;
    public string Descr_RU;
    public Sprite Icon;
}
