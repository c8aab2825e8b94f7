using System.Collections.Generic;

namespace Runner
{
    /// <summary>
    /// One editable script parameter. Type picks the editor (textarea, files, file, savefile,
    /// boolean, select, directory, date, int, else a text box); Options lists a select's choices.
    /// </summary>
    public class ScriptParameter
    {
        public string Name { get; set; } = string.Empty;
        public string Type { get; set; } = string.Empty;
        public dynamic Value { get; set; } = string.Empty;
        public List<string> Options { get; set; } = [];
    }
}
