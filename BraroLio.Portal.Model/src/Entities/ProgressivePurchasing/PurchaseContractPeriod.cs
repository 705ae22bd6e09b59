/*
 * Maps PP.PurchaseContractPeriods, one purchase contract's share of one product period. It joins
 * PurchaseContract to ProductPeriod and carries the volume, nomination limits, response times and
 * time-of-use factors for that period. Nominations and swaps against the period attach to it
 * through ContractNominations and PurchaseSwaps.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("PurchaseContractPeriods", Schema = "PP")]
public class PurchaseContractPeriod
{
    [Key]
    public int PurchaseContractPeriodId { get; set; }

    public int PurchaseContractId { get; set; }

    public int ProductPeriodId { get; set; }

    public bool Active { get; set; }

    public TimeOnly? SubmitTime { get; set; }

    public TimeOnly? ResponseTime { get; set; }

    public int ForceNominationDays { get; set; }

    /// <summary>
    /// Volume is a required int, while the other volume and percentage settings are nullable.
    /// </summary>
    public int Volume { get; set; }

    public int? MaxNominations { get; set; }

    public int? MaxVolumePerNomination { get; set; }

    public int? VolumeIncrement { get; set; }

    public int? MandatoryPercentage { get; set; }

    public int? AnnualConsumption { get; set; }

    public DateTime CreatedDateTimeUtc { get; set; }

    public DateTime? ModifiedTimeStampUtc { get; set; }

    /// <summary>
    /// No column type is set for this price, unlike the three factors below.
    /// </summary>
    public decimal? VolumeWeightedAvgPrice { get; set; }

    /// <summary>
    /// The peak, shoulder and off-peak factors are decimal(10, 4); a value such as 0.4500 fits with
    /// four decimal places.
    /// </summary>
    [Column(TypeName = "decimal(10, 4)")]
    public decimal PeakFactor { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal ShoulderFactor { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal OffPeakFactor { get; set; }

    public DateTime? EffectiveDate { get; set; }

    [ForeignKey(nameof(ProductPeriodId))]
    [InverseProperty(nameof(ProductPeriod.PurchaseContractPeriods))]
    public virtual ProductPeriod ProductPeriod { get; set; } = null!;

    /// <summary>
    /// Declared nullable with a null! default, although PurchaseContractId is a required int.
    /// </summary>
    [ForeignKey(nameof(PurchaseContractId))]
    [InverseProperty(nameof(PurchaseContract.PurchaseContractPeriods))]
    public virtual PurchaseContract? PurchaseContract { get; set; } = null!;

    [InverseProperty(nameof(ContractNomination.PurchaseContractPeriod))]
    public virtual ICollection<ContractNomination> ContractNominations { get; set; } = new List<ContractNomination>();

    [InverseProperty(nameof(PurchaseSwap.PurchaseContractPeriod))]
    public virtual ICollection<PurchaseSwap> PurchaseSwaps { get; set; } = new List<PurchaseSwap>();

}
