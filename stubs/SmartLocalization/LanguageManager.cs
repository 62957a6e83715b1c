// Stand-in for the SmartLocalization library (texts from Resources/Localization/<code>.txt, one key=value a line).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;

        internal SmartCultureInfo(string code) { languageCode = code; }
    }

    public class LanguageManager : MonoBehaviour
    {
        static LanguageManager instance;
        Dictionary<string, string> texts = new Dictionary<string, string>();

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                    instance.ChangeLanguage(new SmartCultureInfo("en"));
                }
                return instance;
            }
        }

        public static void SetDontDestroyOnLoad()
        {
            DontDestroyOnLoad(Instance.gameObject);
        }

        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            // The language comes from GAME_LANGUAGE, or English when unset, not from the device's
            // system language as in SmartLocalization.
            string code = Environment.GetEnvironmentVariable("GAME_LANGUAGE");
            if (string.IsNullOrEmpty(code)) code = "en";
            return Language(code) == null ? null : new SmartCultureInfo(code);
        }

        public void ChangeLanguage(SmartCultureInfo culture)
        {
            TextAsset file = Language(culture.languageCode);
            if (file == null) return;
            texts.Clear();
            foreach (string line in file.text.Split('\n'))
            {
                int split = line.IndexOf('=');
                if (split > 0) texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).TrimEnd('\r');
            }
            CurrentlyLoadedCulture = culture;
        }

        public string GetTextValue(string key)
        {
            string value;
            return texts.TryGetValue(key, out value) ? value : string.Empty;
        }

        static TextAsset Language(string code)
        {
            return Resources.Load("Localization/" + code) as TextAsset;
        }
    }
}
