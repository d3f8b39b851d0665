/*
 * Stores one INI section's keys and string values, with typed getters that return the caller's
 * default when the key is missing or the value does not parse. getDateValue is the exception: it
 * has no default, so a missing key throws KeyNotFoundException, which IniString.getDateValue
 * catches.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;

namespace Base
{
    public class IniSection : Dictionary<string, string>
    {
        public DateTime getDateValue(string key)
        {
            SqlDateTime sqlD = Others.ConvertToDateTime(this[key]);
            return sqlD.IsNull ? DateTime.MinValue : sqlD.Value;
        }

        public string getStringValue(string key, string defValue)
        {
            // An empty value counts as missing.
            return (ContainsKey(key) && !string.IsNullOrEmpty(this[key])) ? this[key] : defValue;
        }

        public int getIntValue(string key, int defvalue)
        {
            try
            {
                return Convert.ToInt32(this[key]);
            }
            catch
            {
                return defvalue;
            }
        }

        public float getFloatValue(string key, float defValue)
        {
            try
            {
                return float.Parse(this[key]);
            }
            catch
            {
                return defValue;
            }
        }

        public bool getBooleanFromInteger(string key, bool defValue)
        {
            // Only 1 means true. Any other integer means false, and a missing or unparsable value
            // yields the default converted to 1 or 0.
            int ivalue=getIntValue(key,defValue ?1:0);
            return ivalue == 1;
        }

        public bool getBoolean(string key, bool defValue)
        {
            try
            {
                return bool.Parse(this[key]);
            }
            catch
            {
                return defValue;
            }
        }

    }
}
