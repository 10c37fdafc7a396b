// Stand-in for the File Based Player Prefs asset: ints, floats and strings kept in memory, written to
// <persistentDataPath>/FileBasedPrefs.json by ManualySave, read back on first use and whenever that folder changes.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

public static class FileBasedPrefs
{
    sealed class Store
    {
        public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
        public Dictionary<string, float> Floats { get; set; } = new Dictionary<string, float>();
        public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
    }

    static Store store;
    static string folder;

    static string FilePath => Path.Combine(folder, "FileBasedPrefs.json");

    static Store Data
    {
        get
        {
            if (store == null || folder != Application.persistentDataPath)
            {
                folder = Application.persistentDataPath;
                store = File.Exists(FilePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(FilePath)) : new Store();
            }
            return store;
        }
    }

    public static int GetInt(string key, int defaultValue = 0)
    {
        return Data.Ints.TryGetValue(key, out int value) ? value : defaultValue;
    }

    public static float GetFloat(string key, float defaultValue = 0)
    {
        return Data.Floats.TryGetValue(key, out float value) ? value : defaultValue;
    }

    public static string GetString(string key, string defaultValue = "")
    {
        return Data.Strings.TryGetValue(key, out string value) ? value : defaultValue;
    }

    public static void SetInt(string key, int value)
    {
        Data.Ints[key] = value;
    }

    public static void SetFloat(string key, float value)
    {
        Data.Floats[key] = value;
    }

    public static void SetString(string key, string value)
    {
        Data.Strings[key] = value;
    }

    public static bool HasKey(string key)
    {
        return Data.Ints.ContainsKey(key) || Data.Floats.ContainsKey(key) || Data.Strings.ContainsKey(key);
    }

    public static void DeleteKey(string key)
    {
        Data.Ints.Remove(key);
        Data.Floats.Remove(key);
        Data.Strings.Remove(key);
    }

    public static void ManualySave()
    {
        Store data = Data;
        Directory.CreateDirectory(folder);
        File.WriteAllText(FilePath, JsonSerializer.Serialize(data));
    }
}
