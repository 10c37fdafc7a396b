using UnityEngine;

/// <summary>
/// Serializable record of a placed object; path identifies what to recreate on load.
/// </summary>
[System.Serializable]
public class DungObject
{
    public Vector2 position;
    public Quaternion rotation;
    public Vector2 size;
    public string path;
    public bool activeAltar = true;
    public bool drop;//в этом объекте есть дроп?
    /// <summary>
    /// Parameterless constructor keeps the type creatable by serializers that need one.
    /// </summary>
    public DungItem dropItem;//предмет, используемый для подбора. поле не обязательное, но в нем может хранится инфо о подробностях предмета

    public DungObject()
    {

    }
    public DungObject (Transform t, string path, bool drop)
    {
        SetTransform(t);
        this.drop = drop;
        this.path = path;
    }
    /// <summary>
    /// Takes path from the item, so item must not be null here.
    /// </summary>
    public DungObject(Transform t, DungItem item, bool drop)
    {
        SetTransform(t);
        this.drop = drop;
        this.path = item.path;
        this.dropItem = item;
    }
    public DungObject(Transform t, string path)
    {
        SetTransform(t);
        this.path = path;
    }

    /// <summary>
    /// Position is stored as Vector2, so the z of the transform is dropped; size takes localScale x
    /// and y only.
    /// </summary>
    public void SetTransform(Transform t)
    {
        this.position = t.position;
        this.rotation = t.rotation;
        this.size = t.localScale;
    }
}
