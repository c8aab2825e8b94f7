using System.Collections.Generic;

namespace Runner
{
    /// <summary>
    /// A script definition read from a "*.definition.json" file; Directory is filled in by the
    /// service, not by the file.
    /// </summary>
    public class Script
    {
        public string Name { get; set; } = string.Empty;
        public string? Directory { get; set; }
        public string Command { get; set; } = string.Empty;
        public List<string> Arguments { get; set; } = [];
        public List<ScriptParameter> Parameters { get; set; } = [];
    }
}
