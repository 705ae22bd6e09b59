/*
 * Gathers string helpers for validation, parsing, formatting and comparison. Validation relies on
 * source-generated regexes, and the email check can also resolve the domain through DNS. Parsers
 * such as AsInt, AsBool, AsEnum and AsDateTime return null on blank or unparseable input, while
 * ToInt throws. Same and NotSame treat null as empty and ignore case.
 */
using BraroLio.Common.Enums;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;

namespace BraroLio.Common.Extensions
{
    public static partial class StringExtensions
    {
        /// <summary>
        /// Whitespace-only or short input comes back unchanged, with null returned as empty. Longer
        /// input keeps maxLength characters and then adds append, so "abcdef" with 3 and "..."
        /// gives "abc...", and the result can exceed maxLength.
        /// </summary>
        public static string Truncate(this string s, int maxLength = 250, string append = null)
        {
            if (string.IsNullOrWhiteSpace(s) || s.Length <= maxLength)
                return s ?? "";

            var result = s.AsSpan();

            return $"{result[..maxLength]}{(append ?? "")}";
        }

        /// <summary>
        /// Lookaheads reject consecutive dots, "@.", a second @ and a trailing dot. The local part
        /// is dot-separated runs of letters, digits, +, - and _. The domain is one label of
        /// letters, digits or hyphens, then a dot, then at least two letters, hyphens or dots.
        /// </summary>
        [GeneratedRegex(@"^(?!.*\.\.)(?!.*@\.)(?!.*@.*@)(?!.*\.$)[a-zA-Z0-9+\-_]+(?:\.[a-zA-Z0-9+\-_]+)*@(?!.*\.\.)[a-zA-Z0-9-]+\.[a-zA-Z-.]{2,}$")]
        private static partial Regex EmailRegEx();

        [GeneratedRegex("^[a-zA-Z0-9]+$")]
        private static partial Regex RegexDomain();

        /// <summary>
        /// Matches any non-digit; used to strip formatting from phone numbers.
        /// </summary>
        [GeneratedRegex("\\D")]
        private static partial Regex RegexDigits();
        
        /// <summary>
        /// Requires exactly ten digits starting with 02, 03, 04, 07 or 08.
        /// </summary>
        [GeneratedRegex(@"^(02|03|04|07|08)\d{8}$")]
        private static partial Regex RegExAusPhoneNumber();
        
        [GeneratedRegex("^[0-9+-]+$")]
        private static partial Regex RegexMobileNumber();
        /// <summary>
        /// The regex check runs first; a null email throws there unless exceptionOnNull is false,
        /// when it is simply not valid.
        /// </summary>
        public static bool IsValidEmailAddress(this string email, bool verifyDomain = false, bool exceptionOnNull = true)
        {
            if (email == null && !exceptionOnNull)
                return false;

            if (!EmailRegEx().IsMatch(email))
                return false;

            // The regex forbids a second @, so a match splits into exactly two parts and values[1]
            // is the domain.
            var values = email.Split('@');
            if (values.Length > 2)
                return false;

            var domainValue = values[1];
            //confirm domain doesn't contain restricted characters
            if (string.IsNullOrEmpty(domainValue) || !RegexDomain().IsMatch(domainValue[..1]))
                return false;

            if (!verifyDomain)
                return true;

            // Runs only when verifyDomain is set. It performs a blocking DNS lookup, and any
            // failure to resolve is written to the console and reported as invalid.
            try
            {
                System.Net.Dns.GetHostAddresses(domainValue);
                return true;

            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                return false;
            }

        }


        /// <summary>
        /// Removes spaces and hyphens without validating, so "02 9123-4567" becomes "0291234567".
        /// Null or empty input gives an empty string.
        /// </summary>
        public static string FormatAsPhoneNumber(this string phoneNumber)
        {
            if (string.IsNullOrEmpty(phoneNumber))
                return string.Empty;

            phoneNumber = phoneNumber.Replace(" ", "");
            phoneNumber = phoneNumber.Replace("-", "");
            return phoneNumber;

        }

        public static bool IsValidMobileNumber(this string mobile)
        {
            if (string.IsNullOrEmpty(mobile))
                return false;

            mobile = mobile.Trim();
            mobile = mobile.Replace(" ", "");
            mobile = mobile.Replace("-", "");

            // Hyphens are already gone at this point, so only digits and plus signs in any
            // position remain allowed. No minimum length applies.
            if (!RegexMobileNumber().IsMatch(mobile))
                return false;

            // If intl number is forgotten by the user.
            if (mobile.Length > 15)
                return false;

            return true;

        }

        public static bool IsValidAustralianPhoneNumber(this string mobile)
        {
            // Every non-digit is stripped first, so "+61 2 9123 4567" becomes "61291234567" and
            // fails the ten-digit pattern. Null input throws from Regex.Replace.
            var parsedMobile = RegexDigits().Replace(mobile, "");
            return RegExAusPhoneNumber().IsMatch(parsedMobile);
        }


        /// <summary>
        /// A whitespace-only source counts as missing here, whereas SetIfNullOrEmpty keeps it.
        /// </summary>
        public static string FallbackTo(this string source, string fallback)
        {
            if (!string.IsNullOrWhiteSpace(source))
                return source; // No fallback required.

            return fallback; // Instead of using the source, use the fallback
        }

        public static string SetIfNullOrEmpty(this string? strValue, string? setValue)
        {
            // setValue is used only when strValue is null or empty and setValue is not. So (null,
            // null) gives "" and ("  ", "x") keeps "  ".
            if (string.IsNullOrEmpty(strValue) && !string.IsNullOrEmpty(setValue))
                return setValue;

            return strValue ?? string.Empty;

        }

        public static string AsAnsiErrorNode(this string strValue)
        {
            // Ansi node is formatted as  [red]ERROR[/]
            if (string.IsNullOrEmpty(strValue))
                return string.Empty;

            return AsAnsiColorNode(strValue, "red");

        }

        public static string AsAnsiGreenNode(this string strValue)
        {
            // Ansi node is formatted as  [red]ERROR[/]
            if (string.IsNullOrEmpty(strValue))
                return string.Empty;

            return AsAnsiColorNode(strValue, "green");

        }

        public static string AsAnsiYellowNode(this string strValue)
        {
            // Ansi node is formatted as  [red]ERROR[/]
            if (string.IsNullOrEmpty(strValue))
                return string.Empty;

            return AsAnsiColorNode(strValue, "yellow");

        }


        /// <summary>
        /// An empty colour returns the text unwrapped; otherwise "abc" with "green" becomes
        /// "[green]abc[/]".
        /// </summary>
        private static string AsAnsiColorNode(string strValue, string color)
        {
            if (string.IsNullOrEmpty(strValue))
                return string.Empty;

            if (string.IsNullOrEmpty(color))
                return strValue;

            var ansiStartNode = $"[{color}]";
            var ansiEndNode = "[/]";
            return $"{ansiStartNode}{strValue}{ansiEndNode}";
        }
        /// <summary>
        /// Whitespace counts as a value. c is returned as given when a and b are both null or
        /// empty.
        /// </summary>
        public static string Coalesce(this string? a, string? b, string c)
        {
            if (!string.IsNullOrEmpty(a))
                return a;

            if (!string.IsNullOrEmpty(b))
                return b;

            return c;
        }
        /// <summary>
        /// b is returned as given, so the result can be null.
        /// </summary>
        public static string Coalesce(this string? a, string? b)
        {
            if (!string.IsNullOrEmpty(a))
                return a;

            return b;
        }

        public static List<string> AsUniqueList(this string strValue, string separators = " ,;|")
        {
            //Tidys up a comma separated string. i.e. "A ,A,C,B,C" > "A,C,B"
            //Commonly used on Search filter fields where the user may accidentally add space between commas
            if (string.IsNullOrEmpty(strValue))
                return new List<string>();

            // Every character in separators splits the string, entries are trimmed and empty ones
            // dropped. With the default set, "New York" becomes two entries.
            var list = strValue
                .Split(separators.ToCharArray(), StringSplitOptions.RemoveEmptyEntries |
                                                              StringSplitOptions.TrimEntries)
                .ToList();

            // Distinct is case-sensitive and keeps first-seen order, so "a,A" stays as two
            // entries.
            return list.Distinct().ToList();

        }

        public static List<string> AsUniqueListNoSpace(this string strValue)
        {
            // Space is not a separator here, so "New York, Boston" gives "New York" and "Boston".
            return strValue.AsUniqueList(",;|");
        }

        public static List<int> ToInt(this List<string> list)
        {
            // int.Parse uses the current culture and throws FormatException on any non-numeric
            // entry.
            return list.Select(int.Parse).ToList();
        }

        public static string ToLocalDateTime(this DateTime utc, string format = "dd MMM yyyy HH:mm")
        {
            // ToLocalTime treats an Unspecified kind as UTC and leaves a Local value unchanged.
            // Formatting uses the current culture.
            return utc.ToLocalTime().ToString(format);
        }

        public static string ToDateTimeString(this DateTime datetime, string format = "dd MMM yyyy HH:mm")
        {
            return datetime.ToString(format);
        }

        public static string ToDateString(this DateTime datetime, string format = "dd-MMM-yyyy")
        {
            return datetime.ToString(format);
        }

        public static string TryCastDateTimeString(this DateTime? datetime, string format = "dd MMM yyyy HH:mm")
        {
            if (datetime != null)
                return datetime.Value.ToString(format);

            return string.Empty;
        }

        /// <summary>
        /// Joins each key with its upper-cased SortType name, comma-separated, in the dictionary's
        /// enumeration order. An empty dictionary still yields one term from the default pair: a
        /// leading space followed by the default SortType's text.
        /// </summary>
        public static string GetOrderByString(this Dictionary<string, SortType> sortList)
        {
            var sb = new StringBuilder();
            var first = sortList.FirstOrDefault();

            sb.Append($"{first.Key} {first.Value.ToString().ToUpperInvariant()}");

            if (sortList.Count > 1)
            {
                for (var i = 1; i < sortList.Count; i++)
                {
                    var element = sortList.ElementAt(i);
                    sb.Append($", {element.Key} {element.Value.ToString().ToUpperInvariant()}");
                }
            }

            return sb.ToString();
        }

        public static bool HasValue(this string s)
        {
            return !string.IsNullOrWhiteSpace(s);
        }

        public static bool BeginsWith(this string s, string start)
        {
            // A null or whitespace source returns false. The prefix comparison is ordinal and
            // ignores case.
            if (s.HasValue() && s.StartsWith(start, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }

        public static bool Same(this string s, string compare)
        {
            // Null on either side is treated as empty, so Same(null, "") is true. The comparison
            // is ordinal and ignores case.
            if (s == null)
                s = "";
            if (compare == null)
                compare = "";

            if (s.Equals(compare, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }



        public static bool NotSame(this string s, string compare)
        {
            if (s == null)
                s = "";
            if (compare == null)
                compare = "";

            if (s.Equals(compare, StringComparison.OrdinalIgnoreCase))
                return false;

            return true;
        }


        public static string TrimComma(this string s)
        {
            if (s == null)
                s = "";

            // Removes every space and comma, not just those at the ends, so "1, 234 " becomes
            // "1234".
            return s.Replace(" ", "").Replace(",", "");
        }


        public static string UnifySiteString(this string site)
        {
            // Upper-cases with the current culture and trims, then maps blank and "NOSITE" to
            // null. So " nosite " gives null and " ab " gives "AB".
            site = site?.ToUpper().Trim();
            if (string.IsNullOrWhiteSpace(site)) site = null;
            if (site.Same("NOSITE")) site = null;

            return site;
        }

        /// <summary>
        /// Works like Truncate without a suffix, except that null stays null and whitespace is cut
        /// as well.
        /// </summary>
        public static string MaxLength(this string s, int max)
        {
            if (s == null)
                return null;

            if (s.Length > max)
                return s.Substring(0, max);

            return s;
        }

        public static string AddSpacesBeforeCapitals(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
                return string.Empty;

            var result = new StringBuilder(input.Length * 2);
            result.Append(input[0]); // Append the first character as is (no space needed before it)

            for (var i = 1; i < input.Length; i++)
            {
                // Inserts a space before a capital that follows anything other than a space or
                // capital. Also inserts one before a capital that follows a capital and precedes a
                // non-capital. So "HTMLParser" gives "HTML Parser", "myValue" gives "my Value",
                // and "ABC" is unchanged.
                if (char.IsUpper(input[i]))
                {
                    // Ensure a space is inserted before an uppercase letter unless it's part of a sequence
                    if ((input[i - 1] != ' ' && !char.IsUpper(input[i - 1])) || 
                        (i < input.Length - 1 && char.IsUpper(input[i - 1]) && !char.IsUpper(input[i + 1])))
                    {
                        result.Append(' ');
                    }
                }

                result.Append(input[i]);
            }

            return result.ToString();
        }


        public static string ToCurrencyString(this object input)
        {
            // Null becomes "0", and text that fails to parse under the current culture also yields
            // 0, giving "$0.00".
            if (input == null)
                input = "0";
            
            decimal.TryParse(input?.ToString(), out var output);

            var culture = CultureInfo.CreateSpecificCulture("en-AU");
            return output.ToString("C",culture);
        }

        public static string GetStringOrEmpty(this string value)
        {
            return value ?? "";
        }

        public static bool IsEmpty(this string strValue)
        {
            return string.IsNullOrWhiteSpace(strValue);
        }

        public static DateTime? AsDateTime(this string input, string format = null)
        {
            // Without a format, invariant-culture TryParse accepts any recognised layout. With a
            // format, TryParseExact needs that exact pattern and rejects surrounding whitespace.
            // Any failure returns null.
            if (IsEmpty(format))
            {
                if (DateTime.TryParse(input, CultureInfo.InvariantCulture, out var output))
                    return output;

                return null;
            }

            if (DateTime.TryParseExact(input, format, CultureInfo.InvariantCulture, DateTimeStyles.None,
                    out var result))
                return result;

            return null;

        }

        public static T? AsEnum<T>(this string input) where T : struct, Enum
        {
            if (input == null)
                return null;

            if (string.IsNullOrWhiteSpace(input))
                return null;

            // Matching ignores case, and a numeric string such as "42" parses even when no member
            // has that value.
            if (Enum.TryParse<T>(input, true, out var _enum))
                return _enum;

            return null;

        }

        public static int? AsInt(this string input)
        {
            if (input == null)
                return null;

            if (string.IsNullOrWhiteSpace(input))
                return null;

            // Uses the current culture and accepts surrounding whitespace and a sign. Overflow
            // returns null.
            if (int.TryParse(input, out var output))
                return output;

            return null;
        }
        public static bool? AsBool(this string input)
        {
            if (input == null)
                return null;

            if (string.IsNullOrWhiteSpace(input))
                return null;

            // Accepts only "true" or "false" in any case, with surrounding whitespace allowed. "1"
            // or "yes" give null.
            if (bool.TryParse(input, out var output))
                return output;

            return null;
        }

        /// <summary>
        /// The prefix counts toward numberOfDigits, so (8, "INV", 42) gives "INV00042". Longer ids
        /// are not cut, and a prefix longer than numberOfDigits makes PadLeft throw.
        /// </summary>
        public static string GenerateFormattedId(int numberOfDigits, string leadingCharacters, int id)
        {
            // Calculate the number of leading zeros needed
            string paddedId = id.ToString().PadLeft(numberOfDigits - leadingCharacters.Length, '0');

            // Combine leading characters with padded ID
            return leadingCharacters + paddedId;
        }

    }
}
