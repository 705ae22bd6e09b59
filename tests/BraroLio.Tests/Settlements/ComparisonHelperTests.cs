/*
 * Checks the settlement comparison helpers against known numbers. The tests build diff items from
 * a comparison row and from node totals, then read node totals back through a region DTO. They
 * also check the volume, volume-diff and money calculations over a list of diff items, the capped
 * diff percentage, and the scaled alternate text of a single item.
 */
using BraroLio.Settlements.FrontEnd.Utilities;
using BraroLio.Settlements.Model.Enums;
using BraroLio.Settlements.Model.Helpers;
using BraroLio.Settlements.Model.Interfaces.Services;
using BraroLio.Settlements.Model.ViewModels;
using CaseTniTotalDto = BraroLio.Settlements.FrontEnd.SharedModel.CaseTniTotalDto;

namespace BraroLio.Tests.Settlements;

public class ComparisonHelperTests
{
    [Fact]
    public void A_comparison_row_becomes_diff_items_and_node_totals()
    {
        // The gross sides both come to 50 per MWh: 5000/100 and 4500/90. The net MWh are zero on
        // both sides.
        var compare = new ViewSettlementCompare
        {
            BillingGrossMwh = 90m, MarketGrossMwh = 100m, Level1GrossMwh = 101m,
            BillingGrossCost = 4500m, MarkerGrossCost = 5000m,
            BillingNetMwh = 0m, MarketNetMwh = 0m,
            BillingNetCost = 4400m, MarketNetCost = 4800m,
        };
        var diffs = ComparisonHelper.ProcessDiffs(compare);

        var grossPrice = diffs.First(x => x.ItemType == ComparisonItemType.AvgPrice);
        Assert.Equal(50m, grossPrice.Market);
        Assert.Equal(50m, grossPrice.Billed);
        // With zero net MWh, the market side of the total price is expected to be empty.
        Assert.Null(diffs.Single(x => x.Label == "Total Price").Market);

        // The expected values are 100, the market gross MWh; 10, which is 100 − 90; 4800, the
        // market net cost; and 400, which is 4800 − 4400.
        var region = new SettlementComparisonRegionDto { RegionDifferences = diffs };
        Assert.Equal(100m, region.Volume);
        Assert.Equal(10m, region.VolumeDiff);
        Assert.Equal(4800m, region.Money);
        Assert.Equal(400m, region.MoneyDIff);
    }

    [Fact]
    public void A_nodes_rows_show_the_pre_ufe_kwh_and_the_total_with_ufe()
    {
        var rows = SettlementDiffItemDtoHelper.GenerateSettlementDiffItems(
            [new CaseTniTotalDto { AemoTotalKwh = 620m, BillingTotalKwh = 614m, AemoTotalKwhWithUfe = 632m, BillingTotalKwhWithUfe = 626m }]);

        // The row with sort order 1 carries the kWh before UFE (620 against 614). Sort order 5
        // carries the totals with UFE (632 against 626).
        Assert.Equal((620m, 614m), (rows.Single(r => r.SortOrder == 1).Market, rows.Single(r => r.SortOrder == 1).Billed));
        Assert.Equal((632m, 626m), (rows.Single(r => r.SortOrder == 5).Market, rows.Single(r => r.SortOrder == 5).Billed));
    }

    [Fact]
    public void The_volume_falls_back_to_a_report_row_with_both_sides()
    {
        var diffs = new List<SettlementDiffItemDto>
        {
            new() { ItemType = ComparisonItemType.Metered, Market = 100m },
            new() { ItemType = ComparisonItemType.Rm16Report, Market = 80m, Billed = 70m },
        };
        // The report row has both sides, so its 80 is used over the metered 100, and the diff is
        // 80 − 70. No cost rows are present, so money is 0.
        Assert.Equal(80m, diffs.CalcVolume());
        Assert.Equal(10m, diffs.CalcVolumeDiff());
        Assert.Equal(0m, diffs.CalcMoney());

        diffs.RemoveAt(1);
        // Once the report row is gone, the volume falls back to the metered market value.
        Assert.Equal(100m, diffs.CalcVolume());
    }

    /// <summary>
    /// 110 against 90 differs by 20 on a mean of 100, giving 0.2; the sign of the inputs does not
    /// change this. 5 against −5 has a mean of 0 and gives 0. A missing side gives 1. 300 against
    /// 100 differs by 200 on a mean of 200.
    /// </summary>
    [Theory]
    [InlineData("110", "90", "0.2")]
    [InlineData("-110", "-90", "0.2")]
    [InlineData("5", "-5", "0")]
    [InlineData("50", null, "1")]
    [InlineData("300", "100", "1")]
    [InlineData("100", "100", "0")]
    public void The_diff_percentage_is_against_the_mean_and_capped(string? market, string? billed, string expected)
    {
        var item = new SettlementDiffItemDto { Market = market == null ? null : decimal.Parse(market), Billed = billed == null ? null : decimal.Parse(billed) };
        Assert.Equal(decimal.Parse(expected), item.DiffPercentage);
    }

    [Fact]
    public void Alternate_values_scale_and_stay_blank_when_a_side_is_missing()
    {
        // 2.5 × 1000 in the "0.0" format gives "2500.0". The scaled diff is blank because Billed
        // is not set, while the unscaled diff still shows 2.5.
        var item = new SettlementDiffItemDto { Market = 2.5m, AltFactor = 1000m, Format = "0.0" };
        Assert.Equal("2500.0", item.MarketText(true));
        Assert.Equal("", item.DiffText(true));
        Assert.Equal("2.5", item.DiffText(false));
        // Spaces are stripped before comparing the percentage text.
        Assert.Equal("100.00%", item.DiffPercentageText.Replace(" ", ""));
    }
}
