using System.Collections.Immutable;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Constants;

/// <summary>
/// Constants for progressive purchasing functionality including market codes,
/// nomination statuses, and product configurations.
/// </summary>
public class ProgressivePurchasingConstants
{
    /// <summary>
    /// Environmental certificate market code.
    /// </summary>
    public const string ECMarketCode = "ENV";

    /// <summary>
    /// Gets the available units for purchasing.
    /// </summary>
    public static readonly List<string> AvailableUnit = ["$/MWh", "$/Certificate"];

    /// <summary>
    /// Gets the product scheme mappings with descriptions.
    /// </summary>
    public static readonly Dictionary<string, string> ProductScheme = new()
    {
        { "LGC", "Large Scale Government Certificate" },
        { "STC", "Small Scale Technology Certificate" },
        { "ESC", "Energy Saving Certificate" },
        { "VEEC", "Victorian Energy Efficiency Certificate" },
        { "I-REC", "International Renewable Energy Certificate" },
        { "PRC/ PDRS", "Peak Reduction Certificate under Peak Demand Reduction Scheme" }
    };

    /// <summary>
    /// Gets the available date period mappings for products.
    /// </summary>
    public static readonly Dictionary<ProductPeriodEnum, string> AvailableDatePeriod = new()
    {
        { ProductPeriodEnum.FinancialYear, "Financial Year" },
        { ProductPeriodEnum.CalendarYear, "Calendar Year" },
        { ProductPeriodEnum.Month, "Monthly" },
        { ProductPeriodEnum.Quarter, "Quarterly" }
    };

    /// <summary>
    /// Gets the region code mappings.
    /// </summary>
    public static readonly Dictionary<string, string> RegionCode = new()
    {
        { "NSW", "New South Wales" },
        { "QLD", "Queensland" },
        { "SA", "South Australia" },
        { "TAS", "Tasmania" },
        { "VIC", "Victoria" },
        { "NT", "National" }
    };

    /// <summary>
    /// Gets the nomination statuses that are considered purchased.
    /// </summary>
    public static readonly NominationStatusEnum[] PurchasedNominationStatus = [
        NominationStatusEnum.Accepted, NominationStatusEnum.PartiallyAccepted, NominationStatusEnum.AcceptedCounterOfferMade,
        NominationStatusEnum.Approved
    ];

    /// <summary>
    /// Gets the nomination statuses that are considered pending.
    /// </summary>
    public static readonly NominationStatusEnum[] PendingNominationStatus = [
        NominationStatusEnum.ReviewInProgress, NominationStatusEnum.Submitted, NominationStatusEnum.Acknowledged,
        NominationStatusEnum.New, NominationStatusEnum.RejectedCounterOfferMade, NominationStatusEnum.SubmittedCounterOfferMade
    ];

    /// <summary>
    /// Gets the constant value for the progressive purchasing traders email system setting.
    /// </summary>
    public static readonly string PpTradersEmail = "PpTradersEmail";

    /// <summary>
    /// Gets the mapping from product codes to trade tracker product codes.
    /// </summary>
    public static readonly ImmutableDictionary<string, string> ProductCodeToTtProductCode =
        new Dictionary<string, string>
        {
            { "NSW", "BN" },
            { "QLD", "BQ" },
            { "SA", "BS" },
            { "VIC", "BV" }
        }.ToImmutableDictionary();
}
