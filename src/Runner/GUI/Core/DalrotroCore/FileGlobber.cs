using System.Text.RegularExpressions;

namespace DalrotroCore
{
    public class FileGlobber
    {
        /// <summary>
        /// '*' and '?' match within one path segment, '**' across segments. Case is ignored and
        /// '\' counts as '/'.
        /// </summary>
        public bool IsMatch(string path, string glob)
        {
            string pattern = Regex.Escape(glob.Replace('\\', '/'))
                .Replace(@"\*\*", ".*").Replace(@"\*", "[^/]*").Replace(@"\?", "[^/]");
            return Regex.IsMatch(path.Replace('\\', '/'), "^" + pattern + "$", RegexOptions.IgnoreCase);
        }
    }
}
