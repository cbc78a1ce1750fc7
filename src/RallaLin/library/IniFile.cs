/*
 * Keeps INI text in memory as an ordered list of sections, each an ordered list of key/value
 * pairs, and writes it back as text. LoadFromString resets the list and sends each line through
 * Section or SetKeyValue. Both find names without regard to case and create a missing section on
 * demand, and SaveToString walks the same lists in order. Keys that come before any header go into
 * a section with an empty name, which is written back without a header line. Blank lines, lines
 * starting with ';' and lines with no '=' are dropped, so a load and save loses them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RallaLin.library {
    /// <summary>
    /// INI text held in memory: "[Section]" lines and "key=value" lines, sections and keys found
    /// without regard to case and written back in the order they were read or added.
    /// </summary>
    public class IniFile {

        /// <summary>
        /// Lists are used instead of dictionaries so that output keeps the order of input, at the
        /// cost of linear lookups. A section keeps the spelling it was first seen with, so
        /// "[Patient]" then "[PATIENT]" share one entry named "Patient".
        /// </summary>
        private readonly List<KeyValuePair<string, List<KeyValuePair<string, string>>>> sections =
            new List<KeyValuePair<string, List<KeyValuePair<string, string>>>>();

        /// <summary>
        /// Encoded text is not handled here: encode must be false.
        /// </summary>
        public void LoadFromString(string text, bool encode) {

            if (encode) {
                throw new NotSupportedException("IniFile: encoded text is not handled");
            }

            // Clearing first makes a second load replace the earlier content instead of merging
            // into it.
            sections.Clear();

            // The empty name holds the keys that appear before any header.
            string section = string.Empty;

            // "\r\n" is tried before "\n" so both line endings split cleanly; a stray "\r" left in
            // a line is removed by Trim.
            foreach (string rawLine in text.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)) {

                string line = rawLine.Trim();

                if (line.StartsWith("[") && line.EndsWith("]")) {
                    // "[ Patient ]" gives the section "Patient". It is created at once, so a
                    // section with no keys is still written back.
                    section = line.Substring(1, line.Length - 2).Trim();
                    Section(section, true);
                } else if (line.Contains('=') && !line.StartsWith(";")) {
                    // Only the first '=' splits, so "a=b=c" gives the key "a" and the value "b=c".
                    int i = line.IndexOf('=');
                    SetKeyValue(section, line.Substring(0, i).Trim(), line.Substring(i + 1).Trim());
                }
            }
        }

        /// <summary>
        /// string.Empty when the section or the key is absent.
        /// </summary>
        public string GetKeyValue(string section, string key) {

            var keys = Section(section, false);

            if (keys == null) {
                return string.Empty;
            }

            // With no match, FirstOrDefault gives a default pair whose Value is null, which
            // becomes string.Empty. A key stored with an empty value gives the same result, so
            // absent and empty cannot be told apart here.
            return keys.FirstOrDefault(k => string.Equals(k.Key, key, StringComparison.OrdinalIgnoreCase)).Value ?? string.Empty;
        }

        public void SetKeyValue(string section, string key, string value) {

            var keys = Section(section, true);

            int i = keys.FindIndex(k => string.Equals(k.Key, key, StringComparison.OrdinalIgnoreCase));

            if (i >= 0) {
                // KeyValuePair cannot be changed, so the entry is rebuilt. It keeps the key's
                // first spelling, and its position is unchanged.
                keys[i] = new KeyValuePair<string, string>(keys[i].Key, value);
            } else {
                keys.Add(new KeyValuePair<string, string>(key, value));
            }
        }

        public string SaveToString() {

            var text = new StringBuilder();

            foreach (var section in sections) {

                // The empty-named section of headerless keys is written without a "[]" line, so it
                // reads back into the same section.
                if (section.Key.Length > 0) {
                    text.Append("[" + section.Key + "]\r\n");
                }

                foreach (var key in section.Value) {
                    text.Append(key.Key + "=" + key.Value + "\r\n");
                }
            }

            return text.ToString();
        }

        private List<KeyValuePair<string, string>> Section(string name, bool create) {

            var found = sections.FirstOrDefault(s => string.Equals(s.Key, name, StringComparison.OrdinalIgnoreCase));

            // A null Value means no section matched. With create false it is returned as null,
            // which GetKeyValue checks for.
            if (found.Value == null && create) {
                found = new KeyValuePair<string, List<KeyValuePair<string, string>>>(name, new List<KeyValuePair<string, string>>());
                sections.Add(found);
            }

            return found.Value;
        }
    }
}
