/*
 * Parses INI-style text into a dictionary that maps section names to IniSection objects, and
 * ToString writes it back in the same form. The typed getters find a section with GetSection and
 * delegate to the matching IniSection getter, returning the caller's default when the section is
 * absent. WriteValue creates sections on demand and then adds keys.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Base
{
    public class IniString:Dictionary<string,IniSection>
    {
        public IniString()
            : base()
        {
        }

        public IniString(string message):this()
        {
            parseIni(message);
        }

        private void parseIni(string message)
        {
            char[] separators = new char[] { '[', ']' };

            // This stays null until the first header; key lines before it are ignored.
            IniSection section = null;
            // Runs of CR and LF characters split lines, so blank lines disappear or are skipped
            // below. Each line is trimmed before it is classified.
            string[] lines = System.Text.RegularExpressions.Regex.Split(message, @"[\r\n]+");
            foreach (var sLine in lines)
            {
                string lineValue = sLine.Trim();
                if (string.IsNullOrEmpty(lineValue))
                {
                    continue;
                }
                else if ((lineValue.StartsWith("[")) && (lineValue.EndsWith("]")))
                {
                    //新的session
                    section = new IniSection();
                    // Brackets are trimmed from both ends, so "[db]" becomes "db". A repeated
                    // section header throws ArgumentException from Dictionary.Add.
                    this.Add(lineValue.Trim(separators), section);
                }
                else
                {
                    // The first '=' splits the line, so "a=b=c" gives key "a" and value "b=c".
                    // Spaces around '=' are kept, so "a = 1" gives key "a " and value " 1". Lines
                    // without '=' are ignored.
                    int index = lineValue.IndexOf('=');
                    if (index > -1)
                    {
                        string value = lineValue.Remove(0, index + 1);
                        // An empty value such as "k=" adds no entry, and a repeated key in the
                        // same section throws ArgumentException.
                        if (string.IsNullOrEmpty(value) || section == null)
                            continue;
                        else
                            section.Add(lineValue.Substring(0, index), value);
                    }
                }
            }

        }

        public IniSection GetSection(string sectionName)
        {
            // Returns null rather than throwing when the section is absent, which every getter
            // relies on.
            return this.ContainsKey(sectionName) ? this[sectionName] : null;
        }

        public string getStringValue(string sectionName, string name, string defValue)
        {
            IniSection section = GetSection(sectionName);
            if (section != null)
            {
                return section.getStringValue(name, defValue);
            }
            else
                return defValue;
        }

        public int getIntValue(string sectionName, string name, int defValue)
        {
            IniSection section = GetSection(sectionName);
            if (section != null)
            {
                return section.getIntValue(name, defValue);
            }
            else
                return defValue;
        }

        public float getFloatValue(string sectionName, string name, float defValue)
        {
            IniSection section = GetSection(sectionName);
            return section != null ? section.getFloatValue(name, defValue) : defValue;
        }

        public DateTime getDateValue(string sectionName, string name, DateTime defValue)
        {
            IniSection section = GetSection(sectionName);
            if (section != null)
            {
                // Catches a missing key as well as any exception thrown while converting the
                // stored text.
                try
                {
                    return section.getDateValue(name);
                }
                catch
                {
                    return defValue;
                }
            }
            else
                return defValue;
        }

        public bool getBooleanFromInteger(string sectionName, string name, bool defValue)
        {
            IniSection section = GetSection(sectionName);
            return section != null ? section.getBooleanFromInteger(name, defValue) : defValue;
        }

        public bool getBoolean(string sectionName, string name, bool defValue)
        {
            IniSection section = GetSection(sectionName);
            return section != null ? section.getBoolean(name, defValue) : defValue;
        }

        public void WriteValue(string sectionName, string name, object value)
        {
            IniSection section = GetSection(sectionName);
            if (section == null)
            {
                section = new IniSection();
                this.Add(sectionName, section);
            }
            // Add does not overwrite: writing an existing name in a section throws
            // ArgumentException.
            section.Add(name, value.ToString());
        }

        /// <summary>
        /// Writes each section as "[name]", then one "key=value" line per entry and a blank line,
        /// all ending in CRLF and following dictionary enumeration order. A value that is empty is
        /// written as "key=", which parseIni skips when the text is read back.
        /// </summary>
        public override string ToString()
        {
            string n = "\r\n";
            StringBuilder sb = new StringBuilder();
            foreach (var sectionKey in this.Keys)
            {
                sb.Append("[" + sectionKey + "]" + n);
                IniSection sectionValue = this.GetSection(sectionKey);
                foreach (var key in sectionValue.Keys)
                {
                    sb.Append(key + "=" + sectionValue.getStringValue(key, "") + n);
                }
                sb.Append(n);
            }
            return sb.ToString();
        }


    }
}
