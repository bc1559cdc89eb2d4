/*
 * An in-memory store of string keys and string values, with typed getters and setters. Every write
 * goes through the string `SetRegistryKey` overload, which raises `RegistryChanged`. Two copies of
 * the entries can be taken. `SaveAsDefaults` keeps fallback values that are restored when a key is
 * cleared. `SaveForCompare` keeps a baseline, so `Changed` can report additions, removals or edits
 * made since. `Parse` turns "key = value" lines into pairs for `SetRegistryKey(KeyValuePair)`, and
 * keys ending in ipaddress or hostname are never stored.
 */
using System;
using System.Collections.Generic;

namespace JniorSupportTool.CinemaTabs
{
    public class Registry
    {
        /// <summary>
        /// Live entries; lookups use the dictionary's default exact, case-sensitive key match,
        /// while GetRegistryListing matches prefixes ignoring case.
        /// </summary>
        private Dictionary<string, string> _registry = new Dictionary<string, string>();
        /// <summary>
        /// Null until SaveAsDefaults runs; while null, clearing a key removes it instead of
        /// restoring a default.
        /// </summary>
        private Dictionary<string, string> _defaultValues = null;
        /// <summary>
        /// Null until SaveForCompare runs, and while null Changed reports false.
        /// </summary>
        private Dictionary<string, string> _savedRegistry = null;

        public class RegistryKeyUpdateArgs {
            public string Key;

            public RegistryKeyUpdateArgs(string key) {
                Key = key;
            }
        }

        public delegate void RegistryKeyUpdateHandler(object sender, RegistryKeyUpdateArgs args);
        public event RegistryKeyUpdateHandler RegistryChanged;

        public Registry() {}

        /// <summary>
        /// Splits at the first '=' and trims both sides, e.g. "Io/Name = a=b" gives key "Io/Name"
        /// and value "a=b"; a line without '=' becomes an untrimmed key with an empty value.
        /// </summary>
        public static KeyValuePair<string,string> Parse(string line) {
            string key = line;
            string value = string.Empty;

            if (line.IndexOf('=') != -1)
            {
                key = line.Substring(0, line.IndexOf('=')).Trim();
                value = line.Substring(line.IndexOf('=') + 1).Trim();
            }

            return new KeyValuePair<string, string>(key, value);
        }

        public void SaveAsDefaults() {
            // Copies the entries, so later edits to the registry leave the defaults as they were.
            _defaultValues = new Dictionary<string, string>(_registry);
        }

        public string GetDefaultValueForKey(string key) {
            if (_defaultValues == null || !_defaultValues.ContainsKey(key))
                return null;
            return _defaultValues[key];
        }

        public void SaveForCompare() {
            _savedRegistry = new Dictionary<string, string>(_registry);
        }

        /// <summary>
        /// The first loop finds keys removed or changed since SaveForCompare, and the second finds
        /// keys added; values compare exactly and case-sensitively.
        /// </summary>
        public bool Changed {
            get {
                if (_savedRegistry == null)
                    return false;

                foreach (KeyValuePair<string, string> kvp in _savedRegistry)
                {
                    if (!_registry.ContainsKey(kvp.Key))
                        return true;

                    string value = GetRegistryString(kvp.Key);
                    if (kvp.Value != value)
                        return true;
                }

                foreach (KeyValuePair<string, string> kvp in _registry)
                {
                    if (!_savedRegistry.ContainsKey(kvp.Key))
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Case-insensitive prefix match, so an empty path returns every key, in dictionary
        /// enumeration order.
        /// </summary>
        public List<string> GetRegistryListing(string path)
        {
            List<string> keys = new List<string>();

            foreach (KeyValuePair<string, string> kvp in _registry)
            {
                if (kvp.Key.ToLower().StartsWith(path.ToLower()))
                {
                    keys.Add(kvp.Key);
                }
            }
            return keys;
        }

        /// <summary>
        /// A null or empty value is replaced by defaultValue before storing; if that is also empty,
        /// the clear-or-restore branch below applies.
        /// </summary>
        public void SetRegistryKey(string key, string value, string defaultValue) {
            if (string.IsNullOrEmpty(value))
                value = defaultValue;

            SetRegistryKey(key, value);
        }

        public void SetRegistryKey(string key, bool value) {
            // Stores "True" or "False", which GetRegistryBoolean reads back case-insensitively.
            SetRegistryKey(key, value.ToString());
        }

        public void SetRegistryKey(string key, int value) {
            SetRegistryKey(key, value.ToString());
        }

        public void SetRegistryKey(KeyValuePair<string, string> kvp) {
            SetRegistryKey(kvp.Key, kvp.Value);
        }

        public void SetRegistryKey(string key, string value) {
            // The suffix test ignores case; these keys return before anything is stored and no
            // event is raised.
            if (key.ToLower().EndsWith("ipaddress") || key.ToLower().EndsWith("hostname"))
                return;

            if (!string.IsNullOrEmpty(value))
            {
                // Only the trimmed key is stored and reported in the event.
                key = key.Trim();

                if (_registry.ContainsKey(key))
                {
                    _registry[key] = value;
                }
                else
                {
                    _registry.Add(key, value);
                }
            }
            else if (_registry.ContainsKey(key))
            {
                if (_defaultValues != null && _defaultValues.ContainsKey(key))
                {
                    SetRegistryKey(key, _defaultValues[key]);
                }
                else
                {
                    _registry.Remove(key);
                }
            }

            // Raised for every call that passes the suffix check, even when an empty value
            // targeted a missing key and nothing changed.
            if (RegistryChanged != null)
                RegistryChanged(this, new RegistryKeyUpdateArgs(key));
        }

        public bool RegistryKeyExists(string key) {
            return _registry.ContainsKey(key);
        }

        public string GetRegistryString(string key) {
            if (!_registry.ContainsKey(key))
                return null;
            return _registry[key];
        }

        public int GetRegistryInt(string key) {
            if (!_registry.ContainsKey(key))
                return 0;
            
            int value = 0;
            // Text that doesn't parse as an int yields 0, the same as a missing key.
            int.TryParse(_registry[key], out value);
            return value;
        }

        public bool GetRegistryBoolean(string key) {
            if (!_registry.ContainsKey(key))
                return false;

            string value = _registry[key];
            // Only "enabled" or "true", in any case, count as true; text such as "1" or "yes" is
            // false.
            if (value.Equals("enabled", StringComparison.CurrentCultureIgnoreCase) || value.Equals("true", StringComparison.CurrentCultureIgnoreCase))
            {
                return true;
            }
            else
                return false;
        }

        public void PrintRegistry() {
            foreach (KeyValuePair<string, string> kvp in _registry) {
                Console.WriteLine(kvp.Key + " = " + kvp.Value);
            }
        }
    }
}
