/*
 * Serves translated interface text from two fixed in-memory tables, English and Japanese.
 */
using System.Collections.Generic;

namespace Runner
{
    /// <summary>
    /// Looks strings up in the table of the preferred locale; placeholders are string.Format ones.
    /// </summary>
    public class LanguageService : ILanguageService
    {
        private static readonly Dictionary<string, Dictionary<string, string>> strings = new()
        {
            ["en"] = new() { ["ApplicationName"] = "Script Runner", ["Version"] = "Version {0}", ["Preferences"] = "Preferences" },
            ["ja"] = new() { ["ApplicationName"] = "スクリプトランナー", ["Version"] = "バージョン {0}", ["Preferences"] = "設定" },
        };

        private readonly IPreferencesService preferencesService;

        public LanguageService(IPreferencesService preferencesService)
        {
            this.preferencesService = preferencesService;
        }

        /// <summary>
        /// The locale is read on each call, so a changed preference applies at once; a locale or
        /// key missing from the tables throws KeyNotFoundException.
        /// </summary>
        public string GetString(string key) => strings[preferencesService.Preferences.Locale][key];

        /// <summary>
        /// With locale en, GetString("Version", "2") gives "Version 2".
        /// </summary>
        public string GetString(string key, params string[] args) => string.Format(GetString(key), args);
    }
}
