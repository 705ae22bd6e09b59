/*
 * Formats decimals as Australian currency by default, so 1234.5 gives "$1,234.50", and exposes
 * Math.Max as an extension.
 */
using System;
using System.Globalization;

namespace BraroLio.Common.Extensions
{
    public static class NumberExtensions
    {
        public static string ToCurrency(this decimal value,string format = "C")
        {
            return value.ToString(format, CultureInfo.CreateSpecificCulture("en-AU")); 
        }

        public static int MaxBy(this int value, int other)
        {
            return Math.Max(value, other);
        }

    }
}
