/*
 * Wraps System.Text.Json with shared defaults: any call made without options uses
 * DefaultJsonOption.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraroLio.Common.Extensions
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Web defaults give camelCase names and case-insensitive property matching, and the
        /// converter reads and writes enums as their names.
        /// </summary>
        public static readonly JsonSerializerOptions DefaultJsonOption = new JsonSerializerOptions(JsonSerializerDefaults.Web)
        {
            Converters =
            {
                new JsonStringEnumConverter()
            }
        };

        public static T? FromJson<T>(this string content, JsonSerializerOptions options = null)
            => JsonSerializer.Deserialize<T>(content, options ?? DefaultJsonOption);

        public static bool TryFromJson<T>(this string content, out T result,
            JsonSerializerOptions options = null)
        {
            result = default!;
            try
            {
                var value = JsonSerializer.Deserialize<T>(content, options ?? DefaultJsonOption);
                // A JSON literal null still returns true, with result left at default. Only a
                // thrown exception returns false.
                if (value != null)
                {
                    result = value;
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Non-generic form for when the target type is known only at run time.
        /// </summary>
        public static object? FromJsonByType(this string content, Type targetType, JsonSerializerOptions options = null)
            => JsonSerializer.Deserialize(content, targetType, options ?? DefaultJsonOption);

        public static string ToJson<T>(this T obj, JsonSerializerOptions options = null)
            => JsonSerializer.Serialize(obj, options ?? DefaultJsonOption);
    }
}
