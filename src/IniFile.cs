/*
 * Parses the whole file once in the constructor into nested case-insensitive dictionaries;
 * KeyExists and Read then answer from memory and never reopen the file.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace EDEKDLL
{
    /// <summary>
    /// Odczytuje plik INI: linie [sekcja] i klucz=wartość; nazwy bez względu na wielkość liter, wartości przycięte.
    /// </summary>
    internal class IniFile
    {
        private readonly Dictionary<string, Dictionary<string, string>> sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        public IniFile(string path)
        {
            Dictionary<string, string> section = null;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                // A pos of 0 or less (no '=', or '=' first as in "=x") means the line holds no
                // key; key lines before the first header are dropped because section is still
                // null.
                int pos = line.IndexOf('=');
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    // A repeated header reopens the existing section, so their keys merge, and a
                    // repeated key keeps its last value.
                    if (!sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        sections.Add(name, section);
                    }
                }
                else if (section != null && pos > 0)
                {
                    // Only the first '=' splits the line: "a=b=c" stores key "a" with value "b=c".
                    section[line.Substring(0, pos).Trim()] = line.Substring(pos + 1).Trim();
                }
            }
        }

        public bool KeyExists(string key, string section)
        {
            Dictionary<string, string> values;
            return sections.TryGetValue(section, out values) && values.ContainsKey(key);
        }

        public string Read(string key, string section)
        {
            Dictionary<string, string> values;
            string value;
            if (sections.TryGetValue(section, out values) && values.TryGetValue(key, out value))
                return value;
            // A missing section or key reads as the empty string, the same as a key with an empty
            // value; only KeyExists tells them apart.
            return string.Empty;
        }
    }
}
