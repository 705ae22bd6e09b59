/*
 * Reads typed values from an optional string dictionary, falling back to the caller's default when
 * the dictionary is null, the key is absent or the text fails to parse, e.g. {"page":"abc"} with
 * GetIntParam("page", 1) gives 1.
 */
namespace BraroLio.Portal.Service.ExtensionMethods;

public static class DictionaryExtensions
{
    public static DateTime GetDateParam(this Dictionary<string, string>? source, string key, DateTime defaultValue)
    {
        if (source == null) return defaultValue;
        if (!source.ContainsKey(key)) return defaultValue;

        // DateTime.TryParse uses the current culture, so the same text can parse differently on
        // hosts with different cultures.
        return DateTime.TryParse(source[key], out var dateTime)
            ? dateTime
            : defaultValue;
    }

    public static int GetIntParam(this Dictionary<string, string>? source, string key, int defaultValue)
    {
        if (source == null) return defaultValue;
        if (!source.ContainsKey(key)) return defaultValue;

        return int.TryParse(source[key], out var value)
            ? value
            : defaultValue;
    }

    public static decimal GetDecimalParam(this Dictionary<string, string>? source, string key, decimal defaultValue)
    {
        if (source == null) return defaultValue;
        if (!source.ContainsKey(key)) return defaultValue;

        return decimal.TryParse(source[key], out var value)
            ? value
            : defaultValue;
    }

    public static string GetStringParam(this Dictionary<string, string>? source, string key, string defaultValue)
    {
        if (source == null) return defaultValue;
        if (!source.ContainsKey(key)) return defaultValue;

        // The stored string is returned as is, even when empty.
        return source[key];
    }
}
