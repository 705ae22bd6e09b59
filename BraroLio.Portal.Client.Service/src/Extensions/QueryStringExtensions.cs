using System.Collections;
using System.Globalization;
using Microsoft.Extensions.Primitives;

namespace BraroLio.Portal.Client.Service.Extensions;

/// <summary>
/// Query strings for the data and document routes. Keys and values are URL-encoded; a collection
/// value repeats its key once per item.
/// </summary>
public static class QueryStringExtensions
{
    /// <summary>
    /// Example: {FromDate: 2024-01-01, Size: 30} gives "?FromDate=2024-01-01&amp;Size=30"; an empty
    /// dictionary gives "".
    /// </summary>
    public static string ToQueryString(this Dictionary<string, string> parameters)
    {
        return Build(parameters.Select(n => (n.Key, (string?)n.Value)), "?");
    }

    /// <summary>
    /// Dates are written in round-trip format and other values with the invariant culture, so the
    /// server reads them whatever the client locale.
    /// </summary>
    public static string ToQueryString(this Dictionary<string, object> parameters)
    {
        return Build(parameters.SelectMany(n => Values(n.Value).Select(v => (n.Key, v))), "?");
    }

    /// <summary>
    /// Gives the pairs without a leading "?", as the caller places it in the route itself.
    /// </summary>
    public static string ToQueryString(this IEnumerable<KeyValuePair<string, StringValues>> parameters)
    {
        return Build(parameters.SelectMany(n => n.Value.Select(v => (n.Key, v))), string.Empty);
    }

    private static IEnumerable<string?> Values(object? value)
    {
        switch (value)
        {
            case null:
                return [];
            case string s:
                return [s];
            case DateTime dateTime:
                return [dateTime.ToString("o", CultureInfo.InvariantCulture)];
            case IEnumerable items:
                return items.Cast<object?>().SelectMany(Values);
            default:
                return [Convert.ToString(value, CultureInfo.InvariantCulture)];
        }
    }

    private static string Build(IEnumerable<(string Key, string? Value)> pairs, string prefix)
    {
        var query = string.Join("&", pairs.Select(n =>
            Uri.EscapeDataString(n.Key) + "=" + Uri.EscapeDataString(n.Value ?? string.Empty)));
        return query.Length == 0 ? string.Empty : prefix + query;
    }
}
