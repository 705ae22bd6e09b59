/*
 * Formats a nullable decimal with the given format string in the fixed en-AU culture, giving an
 * empty string for null.
 */
using System.Globalization;
using System.Numerics;

namespace BraroLio.Common.Helpers;

public static class CurrencyHelper
{
    public static readonly CultureInfo Culture = new("en-AU");
    
    public static string FormatCurrency(decimal? value, string format = "C")
    {
        if (value == null) return "";
        return value.Value.ToString(format, Culture);
    }
}
