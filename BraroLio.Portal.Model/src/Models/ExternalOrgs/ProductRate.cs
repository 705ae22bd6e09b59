/*
 * Holds one tariff rate row: network, tariff code, TouClass, StepNo, product text, a
 * PeriodFrom–PeriodTo span, unit, decimal rate and a seasonal flag.
 */
namespace BraroLio.Portal.Model.Models.ExternalOrgs;

public class ProductRate
{

    public string Network { get; set; }
    public string NetworkTariffCode { get; set; }
    public string TouClass { get; set; }
    public string StepNo { get; set; }
    public string ProductName { get; set; } = string.Empty;
    public string Description { get; set; } = string.Empty;
    public string BillText { get; set; } = string.Empty;
    public DateTime PeriodFrom { get; set; }
    public DateTime PeriodTo { get; set; }
    public string Uom { get; set; }
    public decimal Rate { get; set; }
    public bool SeasonalRates { get; set; }

}
