/*
 * Holds plain data shapes for contract and pricing lookups: swap contracts and their seasonal
 * rates, rate-card rates, account product rates, products with tariff and matching settings,
 * transmission node identifiers and sample accounts. No type here carries logic; each is a bag of
 * settable properties whose nullable strings stay null until filled.
 */
namespace BraroLio.Portal.Model.Models;


public class SwapContract
{
    public string? ContractName { get; set; }
}

/// <summary>
/// One rate-card line: a product item's rate and calculation type for the period given by PeriodId,
/// PeriodFrom and PeriodTo.
/// </summary>
public class RateCardRate
{
    public string? Groupname { get; set; }

    public string? Name { get; set; }

    public int PeriodId { get; set; }

    public DateTime PeriodFrom { get; set; }

    public DateTime PeriodTo { get; set; }

    public string? ProductItemname { get; set; }

    public decimal Rate { get; set; }

    public string? ProductName { get; set; }

    public string? BillText { get; set; }

    public string? CalcType { get; set; }

    public bool Optional { get; set; }

    public string? Unit { get; set; }
}

/// <summary>
/// Account Product Wrapper
/// </summary>
public class AccountProduct
{
    public int Id { get; set; }

    public string? AccountNumber { get; set; }

    public string? Name { get; set; }

    public string? InternalRef { get; set; }

    public string? Nmi { get; set; }

    public string? ProductName { get; set; }

    /// <summary>
    /// Two date ranges are kept: FromDate and ToDate sit beside the product name, while PeriodFrom
    /// and PeriodTo sit beside the rate name and value.
    /// </summary>
    public DateTime FromDate { get; set; }

    public DateTime ToDate { get; set; }

    public string? ItemName { get; set; }

    public string? BillText { get; set; }

    public string? RateName { get; set; }

    public DateTime PeriodFrom { get; set; }

    public DateTime PeriodTo { get; set; }

    public decimal Rate { get; set; }
}

/// <summary>
/// Transmission Node Identifier
/// </summary>
public class TransmissionNodeIdentifier
{
    public string? Tni { get; set; }

    public string? Region { get; set; }
}

/// <summary>
/// Sample Account
/// </summary>
public class SampleAccount
{
    public string? AccountNumber { get; set; }

    public string? Nmi { get; set; }
}

/// <summary>
/// Product data wrapper
/// </summary>
public class Product
{
    /// <summary>
    /// Unique product Id
    /// </summary>
    public int Id { get; set; }

    public string? Name { get; set; }

    public string? Groupname { get; set; }

    public string? ProductOwner { get; set; }

    public string? Network { get; set; }

    public string? NetworkTariff { get; set; }

    public string? AdditionalNetworkTariffs { get; set; }

    public string? NetworkTariff2 { get; set; }

    public string? AdditionalNetworkTariffs2 { get; set; }

    public string? DefaultRates { get; set; }

    public string? TariffType { get; set; }

    public string? TariffClass { get; set; }

    public string? TariffName { get; set; }

    /// <summary>
    /// Nullable flags such as this one, Quotable and PassThrough can hold no value as well as true
    /// or false, while the plain bool flags further down default to false.
    /// </summary>
    public bool? Closed { get; set; }

    public string? Description { get; set; }

    public string? QuoteDescriptionHTML { get; set; }

    /// <summary>
    /// Both orders are decimals, so a value can fall between two existing ones, for example 1.5
    /// between 1 and 2.
    /// </summary>
    public decimal SortOrder { get; set; }

    public decimal CalcOrder { get; set; }

    public string? PlanId { get; set; }

    public bool? IsSystemProduct { get; set; }

    public bool? Quotable { get; set; }

    public bool? CanHaveCPI { get; set; }

    public bool? AlwaysHasCPI { get; set; }

    public bool? PassThrough { get; set; }

    public string? BasedonPrefix { get; set; }

    public string? BasedonRefName { get; set; }

    public string? LongDescription { get; set; }

    public string? ContractType { get; set; }

    public string? TariffTouType { get; set; }

    public string? FeedInType { get; set; }

    public int MatchOrder { get; set; }

    public string? MatchExclusionGroup { get; set; }

    public bool AutoMatch { get; set; }

    public bool IsPrimaryProduct { get; set; }

    public bool IsUnbundled { get; set; }

    public bool IsMarketPriceBased { get; set; }

    public bool IsInvalid { get; set; }

    public bool IsAdditionalCharge { get; set; }

    /// <summary>
    /// Non-nullable, so this and SysToDateTime read DateTime.MinValue until set.
    /// </summary>
    public DateTime SysFromDateTime { get; set; }

    public DateTime SysToDateTime { get; set; }
}

/// <summary>
/// One component's swap and retail price in dollars per MWh for a season, effective between
/// EffFromDate and EffToDate.
/// </summary>
public class SwapContractRate
{
    public DateTime EffFromDate { get; set; }

    public DateTime EffToDate { get; set; }

    public string? Season { get; set; }

    public string? Component { get; set; }

    public decimal SwapRateDollarsMwh { get; set; }

    public decimal RetailRateDollarsMwh { get; set; }
}
