using System.Security.Cryptography;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Service;

/// <summary>
/// Shared helpers of the services: tokens, invitation links, product periods and their status.
/// </summary>
public static class General
{
    private const string TokenChars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

    /// <summary>
    /// Random letters and digits from a cryptographic source, for tokens sent in links.
    /// </summary>
    public static string GenerateRandomString(int length) => RandomNumberGenerator.GetString(TokenChars, length);

    /// <summary>
    /// The portal page that accepts an invitation: {baseUrl}/org/{orgCode}/invitation/accept/{token}.
    /// </summary>
    public static string MakeInvitationLink(string baseUrl, string orgCode, string token) =>
        $"{baseUrl.TrimEnd('/')}/org/{Uri.EscapeDataString(orgCode)}/invitation/accept/{Uri.EscapeDataString(token)}";

    /// <summary>
    /// Pending before the start date, Active from start to end date (both included), Expired after.
    /// </summary>
    public static PPStatusEnum GetProductStatus(DateOnly startDate, DateOnly endDate)
    {
        var today = DateOnly.FromDateTime(DateTime.Today);
        if (today < startDate) return PPStatusEnum.Pending;
        return today > endDate ? PPStatusEnum.Expired : PPStatusEnum.Active;
    }

    /// <summary>
    /// Splits the product's availability into its periods (DatePeriod CY, FY, Q or M), from the
    /// period holding AvailableFrom to the one holding AvailableTo. Keys name the period:
    /// CY2025, FY2025 (July 2025 to June 2026), Q1-2025, M01-2025.
    /// </summary>
    public static Dictionary<string, DateRange> GetDateRanges(Product product, PpProductUpdateDto item)
    {
        var ranges = new Dictionary<string, DateRange>();
        var period = ProductPeriodEnumExtension.GetDatePeriodEnum(product.DatePeriod ?? string.Empty);
        if (period is null || product.AvailableTo < product.AvailableFrom) return ranges;

        var from = product.AvailableFrom.ToDateTime(TimeOnly.MinValue);
        var start = period switch
        {
            ProductPeriodEnum.CalendarYear => new DateTime(from.Year, 1, 1),
            ProductPeriodEnum.FinancialYear => new DateTime(from.Month >= 7 ? from.Year : from.Year - 1, 7, 1),
            ProductPeriodEnum.Quarter => new DateTime(from.Year, (from.Month - 1) / 3 * 3 + 1, 1),
            _ => new DateTime(from.Year, from.Month, 1)
        };
        var months = period switch
        {
            ProductPeriodEnum.CalendarYear or ProductPeriodEnum.FinancialYear => 12,
            ProductPeriodEnum.Quarter => 3,
            _ => 1
        };

        var last = product.AvailableTo.ToDateTime(TimeOnly.MinValue);
        for (; start <= last; start = start.AddMonths(months))
        {
            var key = period switch
            {
                ProductPeriodEnum.CalendarYear => $"CY{start.Year}",
                ProductPeriodEnum.FinancialYear => $"FY{start.Year}",
                ProductPeriodEnum.Quarter => $"Q{(start.Month - 1) / 3 + 1}-{start.Year}",
                _ => $"M{start.Month:00}-{start.Year}"
            };
            ranges[key] = new DateRange(start, start.AddMonths(months).AddDays(-1));
        }

        return ranges;
    }

    /// <summary>
    /// The day forceNominationDays business days of the market before the period end; null when
    /// no force nomination is set (0 days or fewer).
    /// </summary>
    public static async Task<DateOnly?> CalculateForceNomination(int forceNominationDays, int marketId,
        DateTime periodEndDate, IBusinessDayCalculator businessDayCalculator)
    {
        if (forceNominationDays <= 0) return null;

        var day = periodEndDate.Date;
        for (var counted = 0; counted < forceNominationDays;)
        {
            day = day.AddDays(-1);
            if (await businessDayCalculator.IsTodayABusinessDayAsync(marketId, day)) counted++;
        }

        return DateOnly.FromDateTime(day);
    }
}
