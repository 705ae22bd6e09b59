/*
 * Turns currency amounts, second counts and dates into display strings; currency always uses the
 * fixed en-AU culture, and null inputs give an empty string.
 */
using System;
using System.Globalization;

namespace BraroLio.Portal.Controls.Helpers
{
    public static class CurrencyHelper
    {
        public static readonly CultureInfo Culture = new CultureInfo("en-AU");

        /// <summary>
        /// With the default "C" format and en-AU culture, the output shows a dollar symbol whatever
        /// the thread culture is.
        /// </summary>
        public static string FormatCurrency(decimal? value, string format = "C")
        {
            if (value == null)
                return "";

            return value.Value.ToString(format, Culture);
        }
    }

    public static class FormatHelper
    {
        public static string FormatSeconds(int seconds)
        {
            // Negative values fall into this branch and throw; 0 to 59 print as seconds.
            if (seconds < 60)
            {
                if (seconds >= 0)
                    return $"{seconds} sec";
                else
                    throw new ArgumentException("Seconds cannot be negative.");
            }
            else if (seconds < 3600)
            {
                // Integer division truncates, so 125 gives "2 min".
                var minutes = seconds / 60;
                return $"{minutes} min";
            }
            else
            {
                var hours = seconds / 3600; // Hours
                // For 3725 this gives 1 hour and 2 minutes; leftover seconds are dropped.
                var remainingMinutes = (seconds % 3600) / 60; // Remaining minutes

                return remainingMinutes > 0 ? $"{hours} hr and {remainingMinutes} min" : $"{hours} hr";
            }
        }
        public static string FormatDate(DateTime date)
        {
            // Here "/" is the current culture's date separator, not a literal slash.
            return date.ToString("dd/MM/yyyy");
        }
        public static string FormatDate(DateOnly? date)
        {
            return date?.ToString("dd/MM/yyyy") ?? "";
        }
    }
}
