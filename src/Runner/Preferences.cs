namespace Runner
{
    /// <summary>
    /// User settings; an empty ScriptsDirectory lists no scripts.
    /// </summary>
    public class Preferences
    {
        public string ScriptsDirectory { get; set; } = string.Empty;
        public string Locale { get; set; } = "en";
    }
}
