/*
 * Maps one row of the PP.Markets table for Entity Framework. Each market points to a single
 * calendar through CalendarId and owns a collection of products.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("Markets", Schema = "PP")]
public class Market
{
    [Key]
    public int MarketId { get; set; }
    [StringLength(10)]
    public string? MarketCode { get; set; }

    [StringLength(250)]
    public string? MarketDescription { get; set; }

    [StringLength(10)]
    public string? TimeZoneRegion { get; set; }

    public int CalendarId { get; set; }

    [StringLength(250)]
    public string? IconUrl { get; set; }

    public bool? ExtendedDailyPriceSupport { get; set; }

    public bool? MarketDepthSupport { get; set; }

    [StringLength(50)]
    public string? ConnectorType { get; set; }

    /// <summary>
    /// This navigation is a single Calendar despite its plural name; it is resolved by CalendarId
    /// and paired with Calendar.Market.
    /// </summary>
    [ForeignKey(nameof(CalendarId))]
    [InverseProperty(nameof(Calendar.Market))]
    public virtual Calendar? Calendars { get; set; }

    /// <summary>
    /// True only when MarketCode exactly equals the environmental market code constant. The ==
    /// comparison is ordinal and case-sensitive, and a null code gives false.
    /// </summary>
    public bool IsEnvironmentalMarket => MarketCode == Constants.ProgressivePurchasingConstants.ECMarketCode;

    [InverseProperty(nameof(Product.Market))]
    public virtual ICollection<Product> Products { get; set; } = new List<Product>();
}
