/*
 * Declares access to current preferences, available locales, and committing changed preferences.
 */
namespace Runner
{
    public interface IPreferencesService
    {
        string[] Locales { get; }

        Preferences Preferences { get; }

        void Commit(Preferences preferences);
    }
}
