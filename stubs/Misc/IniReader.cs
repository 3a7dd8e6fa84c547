// Stand-in for the outside library nav.reader.ini: reads an ini file of [SECTION] and KEY=value
// lines (';' and '#' start comments); sections and keys are matched ignoring case.
using System;
using System.Collections.Generic;
using System.IO;

namespace nav.reader.ini
{
    public class INIREADER
    {
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public INIREADER(string iniFile)
        {
            string section = "";
            foreach (var raw in File.ReadAllLines(iniFile))
            {
                var line = raw.Trim();
                if (line.Length == 0 || line.StartsWith(";") || line.StartsWith("#")) continue;
                if (line.StartsWith("[") && line.EndsWith("]")) { section = line.Substring(1, line.Length - 2).Trim(); continue; }
                int eq = line.IndexOf('=');
                if (eq > 0) _values[section + "\n" + line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
            }
        }

        /// <summary>
        /// The value, or "" when the section or key is missing. The flag is the callers' fixed
        /// false and changes nothing.
        /// </summary>
        public string getValue(string section, string key, bool option)
        {
            string value;
            return _values.TryGetValue(section + "\n" + key, out value) ? value : "";
        }
    }
}
