/*
 * Sums the nomination volumes of a purchase contract period for the purchased and pending status
 * groups. It also builds product code strings for quarterly, calendar-year and financial-year
 * periods from a base code and a date.
 */
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Service.ProgressivePurchasing;

public class PpCommonService : IPpCommonService
{
    private ICoreRepo _coreRepo;

    public PpCommonService(ICoreRepo _coreRepo)
    {
        this._coreRepo = _coreRepo;
    }

    public async Task<double> CalculatePurchasedVolumeAsync(int purchaseContractPeriodId)
    {
        // Only the volume column is loaded, then summed in memory with null counted as 0 and cast
        // from decimal to double. A period with no matching nominations gives 0.
        return (double)((await _coreRepo.ContractNominations.Items.AsNoTracking().Where(s =>
                    ProgressivePurchasingConstants.PurchasedNominationStatus.Contains(s.NominationStatusId) &&
                    s.PurchaseContractPeriodId == purchaseContractPeriodId)
                .Select(i => i.PurchasedVolume)
                .ToListAsync())
            .Sum(s => s ?? 0.00m));
    }
    
    public async Task<double> CalculatePendingVolumeAsync(int purchaseContractPeriodId)
    {
        return (double)((await _coreRepo.ContractNominations.Items.AsNoTracking().Where(s =>
                    ProgressivePurchasingConstants.PendingNominationStatus.Contains(s.NominationStatusId) &&
                    s.PurchaseContractPeriodId == purchaseContractPeriodId)
                .Select(s => s.NominationVolume)
                .ToListAsync())
            .Sum(s => (s ?? 0.00m)));
    }

    public string? GetTtProductName(string region)
    {
        // A region missing from the map leaves ttProductCode null.
        ProgressivePurchasingConstants.ProductCodeToTtProductCode.TryGetValue(region, out var ttProductCode);
        return ttProductCode;
    }

    public string? GetTtProductCode(string? ttProductCode, string datePeriod, DateOnly compareDate)
    {
        if (string.IsNullOrWhiteSpace(ttProductCode))
        {
            return null;
        }

        // CY starts from 31 March and FY from 30 September of the previous year. Any other period
        // gives null.
        return datePeriod switch

        {
            "Q" => GetQuarterlyTtProductCode(ttProductCode, compareDate),
            "CY" => GetYearlyPeriodTtProductCode(ttProductCode, new DateOnly(compareDate.Year, 3, 31)),
            "FY" => GetYearlyPeriodTtProductCode(ttProductCode, new DateOnly(compareDate.Year - 1, 9, 30)),
            _ => null
        };
    }

    /// <summary>
    /// Builds four quarters three months apart. For CY the dates are 31 March, 30 June, 30
    /// September and 31 December, giving Mar, Jun, Sep and Dec. FY gives Sep and Dec of the
    /// previous year, then Mar and Jun.
    /// </summary>
    private static string GetYearlyPeriodTtProductCode(string ttProductCode, DateOnly compareDate)
    {
        return
            $"Custom Market: +1x{GetQuarterlyTtProductCode(ttProductCode, compareDate)}:+1x{GetQuarterlyTtProductCode(ttProductCode, compareDate.AddMonths(3))}:+1x{GetQuarterlyTtProductCode(ttProductCode, compareDate.AddMonths(6))}:+1x{GetQuarterlyTtProductCode(ttProductCode, compareDate.AddMonths(9))}";
    }

    /// <summary>
    /// One day is taken off before formatting, so a date on the first of a month names the previous
    /// month. The month abbreviation follows the current culture.
    /// </summary>
    private static string GetQuarterlyTtProductCode(string ttProductCode, DateOnly compareDate)
    {
        return $"{ttProductCode} {compareDate.AddDays(-1):MMMyy}";
    }
}
