/*
 * GetDATA reads and parses Save.json on each access and returns null when the file is absent.
 * LoadData writes each entry back into PlayerPrefs or FileBasedPrefs by its type, then saves the
 * file-based prefs. LoadDataCloud clears isCloudDataLoaded, restores only if asked, and sets the
 * flag again.
 */
using System.Globalization;
using System.IO;
using UnityEngine;

// The "Save" asset: restores the backed-up save (persistentDataPath/Save.json) into the prefs.
// There is no cloud here, so the cloud load restores the same backup.
public class SavingData : ScriptableObject
{
    public bool isCloudDataLoaded;

    public static string BackupPath => Path.Combine(Application.persistentDataPath, "Save.json");

    public static SavingDataClass GetDATA
    {
        get
        {
            if (!File.Exists(BackupPath)) return null;
            return JsonUtility.FromJson(File.ReadAllText(BackupPath), typeof(SavingDataClass)) as SavingDataClass;
        }
    }

    public void LoadData()
    {
        SavingDataClass data = GetDATA;
        if (data == null) return;
        foreach (var e in data.playerPrefs)
        {
            // Parsing is invariant, so a float saved as "0.65" reads back the same under any
            // locale; any type other than int or float is restored as a string.
            if (e.type == "int") PlayerPrefs.SetInt(e.key, int.Parse(e.value, CultureInfo.InvariantCulture));
            else if (e.type == "float") PlayerPrefs.SetFloat(e.key, float.Parse(e.value, CultureInfo.InvariantCulture));
            else PlayerPrefs.SetString(e.key, e.value);
        }
        foreach (var e in data.fileBasedPrefs)
        {
            if (e.type == "int") FileBasedPrefs.SetInt(e.key, int.Parse(e.value, CultureInfo.InvariantCulture));
            else if (e.type == "float") FileBasedPrefs.SetFloat(e.key, float.Parse(e.value, CultureInfo.InvariantCulture));
            else FileBasedPrefs.SetString(e.key, e.value);
        }
        // Saves FileBasedPrefs once, after every entry has been written.
        FileBasedPrefs.ManualySave();
    }

    public void LoadDataCloud(bool load)
    {
        isCloudDataLoaded = false;
        if (load) LoadData();
        // The flag is set even when load is false or no backup exists.
        isCloudDataLoaded = true;
    }
}
