// Stand-in for SmartLocalization's LanguageManager: reads Assets/Localization/<code>.txt ("key=value" lines, "\n" for a new line).
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
    public class LanguageManager : MonoBehaviour
    {
        static LanguageManager instance;
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }

        void Awake()
        {
            instance = this;
            ChangeLanguage("en-US");
        }

        public void ChangeLanguage(string languageCode)
        {
            string path = Path.Combine(Application.dataPath, "Localization", languageCode + ".txt");
            if (!File.Exists(path))
            {
                Debug.LogError("LanguageManager: no language file " + path);
                return;
            }
            texts.Clear();
            foreach (string line in File.ReadAllLines(path))
            {
                int split = line.IndexOf('=');
                if (split > 0)
                    texts[line.Substring(0, split)] = line.Substring(split + 1).Replace("\\n", "\n");
            }
            // Only the code is filled in. The library's SmartCultureInfo also carries English and
            // native names and text direction.
            CurrentlyLoadedCulture = new SmartCultureInfo(languageCode);
        }

        // A missing key gives null, as the library does; callers that show key-named texts check HasKey first.
        public string GetTextValue(string key)
        {
            return key != null && texts.TryGetValue(key, out string value) ? value : null;
        }

        public bool HasKey(string key)
        {
            return key != null && texts.ContainsKey(key);
        }
    }
}
