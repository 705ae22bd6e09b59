/*
 * Checks the display helpers for money, durations and dates. Amounts are formatted with currency
 * and number formats, and a null amount gives an empty string. Second counts are shown in the
 * largest whole units, and a negative count throws. Dates are written day first.
 */
using BraroLio.Portal.Controls.Helpers;

namespace BraroLio.Tests.Controls;

public class FormatHelperTests
{
    /// <summary>
    /// "C" keeps two decimal places and puts the minus sign before the dollar sign. "N0" drops the
    /// decimals, so 1234.5 rounds to 1,235.
    /// </summary>
    [Theory]
    [InlineData(1234.5, "C", "$1,234.50")]
    [InlineData(-20, "C", "-$20.00")]
    [InlineData(1234.5, "N0", "1,235")]
    public void Currency_is_formatted_in_australian_dollars(decimal value, string format, string expected)
    {
        Assert.Equal(expected, CurrencyHelper.FormatCurrency(value, format));
    }

    [Fact]
    public void No_amount_gives_an_empty_string()
    {
        Assert.Equal("", CurrencyHelper.FormatCurrency(null));
    }

    /// <summary>
    /// Leftover seconds disappear once a minute is reached: 119 reads "1 min", not "1 min and 59
    /// sec". 3720 splits into 1 hr and 2 min.
    /// </summary>
    [Theory]
    [InlineData(59, "59 sec")]
    [InlineData(119, "1 min")]
    [InlineData(3600, "1 hr")]
    [InlineData(3720, "1 hr and 2 min")]
    public void Seconds_read_as_the_largest_units(int seconds, string expected)
    {
        Assert.Equal(expected, FormatHelper.FormatSeconds(seconds));
    }

    [Fact]
    public void Negative_seconds_are_refused()
    {
        Assert.Throws<ArgumentException>(() => FormatHelper.FormatSeconds(-1));
    }

    [Fact]
    public void Dates_are_day_first_and_a_missing_date_is_empty()
    {
        // The day precedes the month, and both are zero-padded to two digits.
        Assert.Equal("05/03/2024", FormatHelper.FormatDate(new DateOnly(2024, 3, 5)));
        Assert.Equal("", FormatHelper.FormatDate((DateOnly?)null));
    }
}
