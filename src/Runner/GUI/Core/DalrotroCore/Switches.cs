using System.Collections.Generic;
using System.Linq;

namespace DalrotroCore
{
    public class Switches
    {
        /// <summary>
        /// Positional arguments become "arg0", "arg1", ... and "--name=value" becomes "name"; a bare
        /// "--name" gets an empty value. A repeated switch adds its value to the array. Keys keep
        /// the order of the command line.
        /// </summary>
        public Dictionary<string, string[]> DiscoverSwitches(string[] args)
        {
            var switches = new Dictionary<string, string[]>();
            int positional = 0;
            foreach (string arg in args)
            {
                string key = "arg" + positional;
                string value = arg;
                if (arg.StartsWith("--"))
                {
                    int equals = arg.IndexOf('=');
                    key = equals < 0 ? arg.Substring(2) : arg.Substring(2, equals - 2);
                    value = equals < 0 ? string.Empty : arg.Substring(equals + 1);
                }
                else
                    positional++;

                string[] values;
                switches[key] = switches.TryGetValue(key, out values) ? values.Append(value).ToArray() : new[] { value };
            }
            return switches;
        }
    }
}
