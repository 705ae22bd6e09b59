/*
 * Turns an object's properties into a name-to-value dictionary, and copies such dictionaries with
 * blank entries optionally dropped.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace BraroLio.Common.Extensions
{
    public static class ObjectExtensions
    {
        public static Dictionary<string, object> ToDictionary(this object obj, params string[] excludeProperties)
        {
            var dictionary = new Dictionary<string, object>();
            if (obj == null)
                return dictionary;

            // GetProperties with no flags returns the public instance and static properties of the
            // runtime type.
            var properties = obj.GetType().GetProperties();
            foreach (var property in properties)
            {
                if (excludeProperties.Contains(property.Name))
                    continue;

                // Null property values are stored as empty strings, so every property not excluded
                // appears as a key.
                dictionary.Add(property.Name, property.GetValue(obj) is object value ? value : string.Empty);
            }

            return dictionary;
        }

        public static Dictionary<string, object> Clone(this Dictionary<string, object> original, bool ignoreNullOrEmpty = true)
        {
            var clone = new Dictionary<string, object>();

            foreach (var kvp in original)
            {
                // When dropping is on, null values and whitespace-only strings are left out.
                // Otherwise nulls become empty strings. Values are assigned by reference, so the
                // copy is shallow.
                if (ignoreNullOrEmpty)
                {
                    if ((kvp.Value is string strValue && !string.IsNullOrWhiteSpace(strValue)) || (!(kvp.Value is string) && kvp.Value != null))
                        clone[kvp.Key] = kvp.Value;
                }
                else
                {
                    clone[kvp.Key] = kvp.Value ?? string.Empty;
                }
            }

            return clone;
        }

    }
}
