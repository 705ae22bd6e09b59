/*
 * Two DTOs that copy update values onto an existing PurchaseContractPeriod entity and stamp its
 * modified time in UTC.
 */
using BraroLio.Portal.Model.Entities.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Interface.ProgressivePurchasing;

public class PurchaseContractPeriodUpdateDto
{
    public decimal? PeakFactor { get; set; }
    public decimal? ShoulderFactor { get; set; }
    public decimal? OffPeakFactor { get; set; }
    public DateTime? EffectiveDate { get; set; }
    public int? Volume { get; set; }
    public bool? Active { get; set; }

    /// <summary>
    /// Works as a partial update: a null property keeps the entity's value. For example, with
    /// Volume null and Active false, Volume is unchanged and Active becomes false.
    /// </summary>
    public void ApplyTo(PurchaseContractPeriod entity)
    {
        entity.Volume = Volume ?? entity.Volume;
        entity.Active = Active ?? entity.Active;
        entity.PeakFactor = PeakFactor ?? entity.PeakFactor;
        entity.ShoulderFactor = ShoulderFactor ?? entity.ShoulderFactor;
        entity.OffPeakFactor = OffPeakFactor ?? entity.OffPeakFactor;
        entity.EffectiveDate = EffectiveDate ?? entity.EffectiveDate;
        entity.ModifiedTimeStampUtc = DateTime.UtcNow;
    }
}

public class PurchaseContractEnvironmentCertificatePeriodUpdateDto
{
    public int MandatoryPercentage { get; set; }
    public int AnnualConsumption { get; set; }

    /// <summary>
    /// Always overwrites AnnualConsumption, even with 0, and never writes MandatoryPercentage.
    /// </summary>
    public void ApplyTo(PurchaseContractPeriod entity)
    {
        entity.AnnualConsumption = AnnualConsumption;
        entity.ModifiedTimeStampUtc = DateTime.UtcNow;
    }
}
