/*
 * Checks the static helpers of General. They split a product's availability into financial-year or
 * quarter ranges, set its status from its trading dates against today, and build invitation links.
 */
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Service;

namespace BraroLio.Tests.Service;

public class GeneralTests
{
    private static Product ProductOver(string period, DateOnly from, DateOnly to) =>
        new() { DatePeriod = period, AvailableFrom = from, AvailableTo = to };

    [Fact]
    public void Financial_years_run_july_to_june_and_cover_the_availability()
    {
        // Availability from Sep 2025 to Mar 2027 touches FY2025 (Jul 2025 to Jun 2026) and FY2026.
        // The keys are named by the year in which each range starts.
        var ranges = General.GetDateRanges(ProductOver("FY", new(2025, 9, 1), new(2027, 3, 31)), new PpProductUpdateDto());

        Assert.Equal(["FY2025", "FY2026"], ranges.Keys);
        Assert.Equal(new DateTime(2025, 7, 1), ranges["FY2025"].FromDate);
        Assert.Equal(new DateTime(2026, 6, 30), ranges["FY2025"].ToDate);
    }

    [Fact]
    public void Quarters_are_calendar_quarters()
    {
        // 10 Feb to 1 Apr 2025 touches Q1 and Q2. Each range spans whole calendar quarters, so Q2
        // ends on 30 Jun.
        var ranges = General.GetDateRanges(ProductOver("Q", new(2025, 2, 10), new(2025, 4, 1)), new PpProductUpdateDto());

        Assert.Equal(["Q1-2025", "Q2-2025"], ranges.Keys);
        Assert.Equal(new DateTime(2025, 6, 30), ranges["Q2-2025"].ToDate);
    }

    [Fact]
    public void An_unknown_period_gives_no_ranges()
    {
        Assert.Empty(General.GetDateRanges(ProductOver("W", new(2025, 1, 1), new(2026, 1, 1)), new PpProductUpdateDto()));
    }

    [Fact]
    public void Product_status_follows_today_against_the_trading_dates()
    {
        var today = DateOnly.FromDateTime(DateTime.Today);
        // A range starting tomorrow is pending, one that includes today is active, and one that
        // ended yesterday is expired.
        Assert.Equal(PPStatusEnum.Pending, General.GetProductStatus(today.AddDays(1), today.AddDays(5)));
        Assert.Equal(PPStatusEnum.Active, General.GetProductStatus(today, today));
        Assert.Equal(PPStatusEnum.Expired, General.GetProductStatus(today.AddDays(-5), today.AddDays(-1)));
    }

    [Fact]
    public void The_invitation_link_opens_the_accept_page_of_the_org()
    {
        // The base URL's trailing slash is not doubled when the org path is appended.
        Assert.Equal("https://portal.example/org/acme/invitation/accept/Tok3n",
            General.MakeInvitationLink("https://portal.example/", "acme", "Tok3n"));
    }
}
