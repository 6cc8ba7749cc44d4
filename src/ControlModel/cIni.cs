namespace NORSALIO.ControlModel
{
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// A plain INI text file, read anew at each call.
    /// </summary>
    public class cIni
    {
        private readonly string m_Path;

        public cIni(string path)
        {
            m_Path = path;
        }

        /// <summary>
        /// The text after the first '=' of the key's line, trimmed; defaultValue when the file, the
        /// section or the key is missing. A key is matched on the trimmed text before the first
        /// '='.
        /// </summary>
        public string ReadValue(string section, string key, string defaultValue)
        {
            var lines = ReadLines();
            var index = FindKey(lines, FindSection(lines, section), key);
            return index < 0 ? defaultValue : lines[index].Substring(lines[index].IndexOf('=') + 1).Trim();
        }

        public void WriteValue(string section, string key, string value)
        {
            var lines = ReadLines();
            var sectionIndex = FindSection(lines, section);
            // A missing section is appended as a header at the end of the file.
            if (sectionIndex < 0)
            {
                lines.Add("[" + section + "]");
                sectionIndex = lines.Count - 1;
            }

            var index = FindKey(lines, sectionIndex, key);
            if (index >= 0)
            {
                lines[index] = key + "=" + value;
            }
            else
            {
                // A new key goes after the last line of its section, just before the next line
                // starting with '['.
                var end = sectionIndex + 1;
                while (end < lines.Count && !lines[end].TrimStart().StartsWith("["))
                {
                    end++;
                }
                lines.Insert(end, key + "=" + value);
            }

            // The whole file is rewritten from the lines read at the start of this call.
            File.WriteAllLines(m_Path, lines);
        }

        private List<string> ReadLines()
        {
            return File.Exists(m_Path) ? new List<string>(File.ReadAllLines(m_Path)) : new List<string>();
        }

        private static int FindSection(List<string> lines, string section)
        {
            return lines.FindIndex(l => l.Trim() == "[" + section + "]");
        }

        private static int FindKey(List<string> lines, int sectionIndex, string key)
        {
            // A negative sectionIndex makes the loop run zero times; the scan stops at the next
            // section header.
            for (var i = sectionIndex + 1; sectionIndex >= 0 && i < lines.Count && !lines[i].TrimStart().StartsWith("["); i++)
            {
                var eq = lines[i].IndexOf('=');
                // eq > 0 skips lines with no '=' and lines whose key is empty.
                if (eq > 0 && lines[i].Substring(0, eq).Trim() == key)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
