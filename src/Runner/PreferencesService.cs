/*
 * Loads and saves user preferences with Newtonsoft.Json and lists the locales offered for choice.
 */
using System.IO;
using Newtonsoft.Json;

namespace Runner
{
    /// <summary>
    /// Keeps the preferences in a JSON file: read at construction, written on each commit.
    /// </summary>
    public class PreferencesService : IPreferencesService
    {
        private readonly string fileName;

        public string[] Locales { get; } = ["en", "ja"];

        public Preferences Preferences { get; private set; }

        public PreferencesService(string fileName)
        {
            this.fileName = fileName;
            // Without a file, the defaults apply: locale en and an empty scripts folder.
            Preferences = File.Exists(fileName) ? JsonConvert.DeserializeObject<Preferences>(File.ReadAllText(fileName))! : new Preferences();
        }

        public void Commit(Preferences preferences)
        {
            Preferences = preferences;
            // The folder is created first, so the first commit works where it does not exist yet;
            // a relative name resolves against the current directory.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName))!);
            File.WriteAllText(fileName, JsonConvert.SerializeObject(preferences, Formatting.Indented));
        }
    }
}
