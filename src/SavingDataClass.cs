using System;
using System.Collections.Generic;

// A backed-up save: the entries of both prefs stores.
[Serializable]
public class SavingDataClass
{
    public List<Entry> playerPrefs = new List<Entry>();
    public List<Entry> fileBasedPrefs = new List<Entry>();

    // type: "int", "float" or "string"; value in invariant text.
    [Serializable]
    public class Entry
    {
        public string key;
        public string type;
        public string value;
    }
}
