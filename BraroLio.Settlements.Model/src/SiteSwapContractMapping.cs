/*
 * Holds one row linking a contract to a site's Nmi and its descriptive attributes, valid between
 * EffFromDate and EffToDate and carrying a RulePriority number; it stores data only and has no
 * behaviour.
 */
namespace BraroLio.Settlements.Model;

public class SiteSwapContractMapping
{
    public int ContractSiteMappingId { get; set; }
    public int ContractId { get; set; }
    public string ContractName { get; set; } = string.Empty;
    /// <summary>
    /// Strings default to empty rather than null, so readers can use them without null checks
    /// unless a caller sets null.
    /// </summary>
    public string Nmi { get; set; } = string.Empty;
    public string Channel { get; set; } = string.Empty;
    public string Region { get; set; } = string.Empty;
    public string Customer { get; set; } = string.Empty;
    public string Profile { get; set; } = string.Empty;
    public string Area { get; set; } = string.Empty;
    public string LNSP { get; set; } = string.Empty;
    public string Tariff { get; set; } = string.Empty;
    public string NmiClassCode { get; set; } = string.Empty;
    public string MeterType { get; set; } = string.Empty;
    public string WholesaleTariff { get; set; } = string.Empty;
    public DateTime EffFromDate { get; set; }
    public DateTime EffToDate { get; set; }
    public int RulePriority { get; set; }
}
