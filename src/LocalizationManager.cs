/*
 * A lazily created singleton that holds the current language's texts as a key-to-text table loaded
 * from Resources. The first access loads English. UpdateLanguage replaces the whole table when an
 * asset exists for the code, and GetText looks keys up in that table.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BackOfficeSDK
{
    internal class LocalizationManager
    {
        const string FALLBACK_LANGUAGE = "en";

        private static LocalizationManager _instance;

        Dictionary<string, string> _textTable = new Dictionary<string, string>();

        public static LocalizationManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new LocalizationManager();
                    _instance.UpdateLanguage(FALLBACK_LANGUAGE);
                }

                return _instance;
            }
        }

        public bool UpdateLanguage(string languageCode)
        {
            // The code is lowercased, so "EN" and "en" both load
            // Localization/localization_asset_en. When no asset is found, the previous table stays
            // and the method returns false.
            var asset = GetLocalizationAsset(languageCode.ToLower());

            if (asset != null)
            {
                // ToDictionary throws if the asset has two entries with the same key.
                _textTable = asset.entries.ToDictionary(e => e.key, e => e.value);
                return true;
            }

            return false;
        }

        public bool HasKey(string key)
        {
            return _textTable.ContainsKey(key);
        }

        public string GetText(string key)
        {
            if (_textTable.TryGetValue(key, out string text))
            {
                return text;
            }
            else
            {
                // A missing key comes back wrapped in hashes, for example "title" gives "#title#",
                // so untranslated text is visible on screen.
                return string.Format("#{0}#", key);
            }
        }

        private LocalizationAsset GetLocalizationAsset(string languageCode)
        {
            var path = $"Localization/localization_asset_{languageCode}";
            return Resources.Load<LocalizationAsset>(path);
        }
    }
}
