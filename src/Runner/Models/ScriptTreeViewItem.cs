/*
 * Models a named, initially expanded tree node holding an optional list of scripts.
 */
using System.Collections.Generic;

namespace Runner.Models
{
    internal class ScriptTreeViewItem
    {
        public string Name { get; set; } = string.Empty;
        public bool IsExpanded { get; set; } = true;
        public List<Script>? Scripts { get; set; }
    }
}
