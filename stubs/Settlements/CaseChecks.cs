// STAND-IN (market settlement service): a case's checks, recomputed from the case's own figures.
using BraroLio.Settlements.Model;
using BraroLio.Settlements.Model.ViewModels;
using ComparisonHelper = BraroLio.Settlements.Model.Helpers.ComparisonHelper;
using ComparisonItemType = BraroLio.Settlements.Model.Enums.ComparisonItemType;
using SettlementDiffItemDto = BraroLio.Settlements.Model.Interfaces.Services.SettlementDiffItemDto;
using CaseDataDto = BraroLio.Settlements.FrontEnd.SharedModel.CaseDataDto;
using CaseTniTotalDto = BraroLio.Settlements.FrontEnd.SharedModel.CaseTniTotalDto;

namespace BraroLio.Stubs.Settlements;

/// <summary>
/// The checks the stand-in runs. The AEMO (market) figures of a case are compared with its billed
/// figures through Settlements.Model's ComparisonHelper; a volume passes within the tolerance's percentage, the
/// dollars unless they exceed its threshold. A check code it does not know gets "notaplic".
/// </summary>
public static class CaseChecks
{
    public static CaseCheck[] Definitions =>
    [
        new() { DisplayOrder = 1, GroupName = "Market data", CheckCode = "INVOICERCVD", CheckDescription = "AEMO invoice received", CheckType = "Data" },
        new() { DisplayOrder = 2, GroupName = "Market data", CheckCode = "TNI_TOTALS", CheckDescription = "TNI totals add up to the case's AEMO MWh", CheckType = "Compare" },
        new() { DisplayOrder = 3, GroupName = "Reconciliation", CheckCode = "MWHCOMPARE", CheckDescription = "Metered MWh, AEMO against billed", CheckType = "Compare" },
        new() { DisplayOrder = 4, GroupName = "Reconciliation", CheckCode = "UFE", CheckDescription = "UFE MWh, AEMO against billed", CheckType = "Compare" },
        new() { DisplayOrder = 5, GroupName = "Reconciliation", CheckCode = "DOLLARCOMPARE", CheckDescription = "Total settlement $, AEMO against billed", CheckType = "Compare" },
        new() { DisplayOrder = 6, GroupName = "Reconciliation", CheckCode = "TOLERANCE", CheckDescription = "Case within tolerance", CheckType = "Result" },
    ];

    /// <summary>
    /// New results for the case's checks: all of them with resetAll, else those whose latest
    /// outcome is not "pass". The case's WithInTolerance follows the TOLERANCE check.
    /// </summary>
    public static List<CaseCheckResult> Run(CaseDataDto @case, List<CaseTniTotalDto> tnis, List<CaseCheck> checks,
        Dictionary<int, CaseCheckResult> latest, SettlementOptionModel tolerance, bool resetAll, DateTime now)
    {
        var diffs = ComparisonHelper.ProcessDiffs(new ViewSettlementCompare
        {
            MarketGrossMwh = @case.TotalSettlementMwh,
            BillingGrossMwh = @case.TotalMeterDataMwh,
            MarkerGrossCost = @case.PreUfeAemoTotalDollars,
            BillingGrossCost = @case.PreUfeBillingTotalDollars,
            MarketUfeExportedMwh = @case.UfeAemoTotalMwh,
            BillingUfeExportedMwh = @case.UfeBillingTotalMwh,
            MarketUfeCost = @case.UfeAemoTotalDollars,
            BillingUfeCost = @case.UfeBillingTotalDollars,
            MarketNetMwh = @case.AemoTotalMwhWithUfe,
            BillingNetMwh = @case.BillingTotalMwhWithUfe,
            MarketNetCost = @case.TotalSettlementDraveDorst,
            BillingNetCost = @case.DollarBillingTotal,
        });
        var tniTotal = new SettlementDiffItemDto
        {
            Market = tnis.Count == 0 ? null : tnis.Sum(x => x.AemoTotalKwh) / 1000m,
            Billed = @case.TotalSettlementMwh,
            Unit = "MWh",
        };
        var metered = Volume(diffs.First(x => x.ItemType == ComparisonItemType.Metered), tolerance);
        var ufe = Volume(diffs.First(x => x.ItemType == ComparisonItemType.Ufe), tolerance);
        var dollars = diffs.First(x => x.ItemType == ComparisonItemType.TotalDollars);
        var dollarsResult = Result(dollars, "$",
            tolerance.ExceedsThreshold(dollars.Diff ?? 0, (dollars.DiffPercentage ?? 0) * 100) ? "fail" : "pass");
        var within = metered.Outcome == "pass" && ufe.Outcome == "pass" && dollarsResult.Outcome == "pass";
        @case.WithInTolerance = within;

        var results = new List<CaseCheckResult>();
        foreach (var check in checks)
        {
            if (!resetAll && latest.TryGetValue(check.CaseCheckId, out var last) && last.Outcome == "pass")
                continue;
            var result = check.CheckCode switch
            {
                "INVOICERCVD" => new CaseCheckResult
                {
                    Outcome = @case.AemoInvoiceReceived.HasValue ? "pass" : "fail",
                    SourceValue = @case.AemoInvoiceIncGst,
                    Unit = "$",
                    Notes = @case.AemoInvoiceReceived is { } received ? $"Received {received:yyyy-MM-dd}" : "No AEMO invoice yet",
                },
                "TNI_TOTALS" => tniTotal.Market is null
                    ? new CaseCheckResult { Outcome = "notaplic", Notes = "No TNI totals held for the case" }
                    : Volume(tniTotal, tolerance),
                "MWHCOMPARE" => metered,
                "UFE" => ufe,
                "DOLLARCOMPARE" => dollarsResult,
                "TOLERANCE" => new CaseCheckResult { Outcome = within ? "pass" : "fail", Notes = within ? "Within tolerance" : "Outside tolerance" },
                _ => new CaseCheckResult { Outcome = "notaplic", Notes = "Not a check of this service" },
            };
            results.Add(new CaseCheckResult
            {
                CaseId = @case.CaseId,
                CaseCheckId = check.CaseCheckId,
                Outcome = result.Outcome,
                SourceValue = result.SourceValue,
                TargetValue = result.TargetValue,
                Unit = result.Unit,
                Diff = result.Diff,
                PercentDiff = result.PercentDiff,
                LastCheckUtc = now,
                Notes = result.Notes,
            });
        }
        return results;
    }

    private static CaseCheckResult Volume(SettlementDiffItemDto item, SettlementOptionModel tolerance) =>
        Result(item, item.Unit, (item.DiffPercentage ?? 0) * 100 <= tolerance.MaxPercentage ? "pass" : "fail");

    private static CaseCheckResult Result(SettlementDiffItemDto item, string unit, string outcome) => new()
    {
        Outcome = outcome,
        SourceValue = item.Market,
        TargetValue = item.Billed,
        Unit = unit,
        Diff = item.Diff,
        PercentDiff = (item.DiffPercentage ?? 0) * 100,
        Notes = $"AEMO {item.Market:#,##0.###} against billed {item.Billed:#,##0.###} {unit}",
    };
}
