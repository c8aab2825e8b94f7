/*
 * Declares lookup of a string by key, optionally with string arguments.
 */
namespace Runner
{
    public interface ILanguageService
    {
        string GetString(string key);
        string GetString(string key, params string[] args);
    }
}
