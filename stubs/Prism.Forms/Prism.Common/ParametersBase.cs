// Stand-in for Prism.Common.ParametersBase: the key/value list behind navigation and dialog parameters.
// Plain .NET; nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Prism.Common
{
    public abstract class ParametersBase : IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        protected ParametersBase()
        {
        }

        // "a=1&b=x%20y" as found after '?' in a navigation URI.
        protected ParametersBase(string query)
        {
            // This stub does not skip a leading '?', unlike Prism's parser: the query "?a=1"
            // splits at index 2 and gives the key "?a".
            foreach (var pair in (query ?? string.Empty).Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = Uri.UnescapeDataString(eq < 0 ? pair : pair.Substring(0, eq));
                string value = eq < 0 ? null : Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
                Add(key, value);
            }
        }

        public object this[string key]
        {
            get
            {
                foreach (var entry in _entries)
                {
                    if (entry.Key == key)
                    {
                        return entry.Value;
                    }
                }
                return null;
            }
        }

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Exists(e => e.Key == key);

        // A missing key gives default(T); a value of another type is converted (numbers, strings, enums).
        public T GetValue<T>(string key)
        {
            object value = this[key];
            if (value == null)
            {
                return default;
            }
            if (value is T typed)
            {
                return typed;
            }
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type.IsEnum)
            {
                return (T)(value is string name ? Enum.Parse(type, name) : Enum.ToObject(type, value));
            }
            return (T)Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
