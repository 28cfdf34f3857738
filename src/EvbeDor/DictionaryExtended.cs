// A JSON object (string keys) with typed reads: the form in which meta tables and game state load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace EvbeDor
{
    /// <summary>
    /// Get&lt;T&gt;(key) gives default(T) for a missing key, a null value or a value that cannot become a
    /// T. Numbers convert between numeric types (a long 5 reads as int 5, uint 5 or string "5"),
    /// numbers become enums, a JSON array reads as object[] and a JSON object as
    /// Dictionary&lt;string, object&gt;.
    /// </summary>
    public class DictionaryExtended
    {
        private Dictionary<string, object> m_dict;

        public DictionaryExtended(Dictionary<string, object> dict)
        {
            m_dict = dict != null ? dict : new Dictionary<string, object>();
        }

        public T Get<T>(string key)
        {
            object value;
            if (key == null || !m_dict.TryGetValue(key, out value) || value == null)
            {
                return default(T);
            }
            if (value is T)
            {
                return (T)value;
            }
            object converted = Convert(value, typeof(T));
            return converted != null ? (T)converted : default(T);
        }

        static object Convert(object value, Type type)
        {
            if (type == typeof(object[]))
            {
                IEnumerable list = value as IEnumerable;
                if (list == null || value is string)
                {
                    return null;
                }
                List<object> items = new List<object>();
                foreach (object item in list)
                {
                    items.Add(item);
                }
                return items.ToArray();
            }
            if (type == typeof(Dictionary<string, object>))
            {
                IDictionary map = value as IDictionary;
                if (map == null)
                {
                    return null;
                }
                Dictionary<string, object> result = new Dictionary<string, object>();
                foreach (DictionaryEntry entry in map)
                {
                    result[entry.Key.ToString()] = entry.Value;
                }
                return result;
            }
            if (!(value is IConvertible))
            {
                return null;
            }
            try
            {
                if (type.IsEnum)
                {
                    return Enum.ToObject(type, System.Convert.ToInt64(value, CultureInfo.InvariantCulture));
                }
                return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
                return null;
            }
            catch (InvalidCastException)
            {
                return null;
            }
            catch (OverflowException)
            {
                return null;
            }
        }
    }
}
