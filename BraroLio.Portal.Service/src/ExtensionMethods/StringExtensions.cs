/*
 * Compares ordinally ignoring case, treating null as empty, so Eq(null, "") is true.
 */
using System;

namespace BraroLio.Portal.Service.ExtensionMethods;

public static class StringExtensions
{
    public static bool Eq(this string? a, string? b)
    {
        return string.Equals(a ?? string.Empty, b ?? string.Empty, StringComparison.OrdinalIgnoreCase);
    }
}
