using System;
using UnityEngine;

// JsonUtility reads and writes objects only, so arrays travel inside a wrapper with an Items field.
public static class JsonHelper
{
    public static T[] FromJson<T>(string json)
    {
        return ((Wrapper<T>)JsonUtility.FromJson(json, typeof(Wrapper<T>))).Items;
    }

    public static string ToJson<T>(T[] array)
    {
        return JsonUtility.ToJson(new Wrapper<T> { Items = array });
    }

    [Serializable]
    private class Wrapper<T>
    {
        public T[] Items;
    }
}
