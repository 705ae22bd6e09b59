/*
 * Maps PP.PurchaseContracts, an organisation's contract under one purchase group. It holds the
 * contract's date range, status, nomination limits, margins, and the logins that created and last
 * modified it. Each of its periods, tied to one product period, lives in PurchaseContractPeriods,
 * and the Products list links it to products. SubmitTime, ResponseTime, ForceNominationDays and
 * the volume limits also appear on PurchaseContractPeriod, so the two classes can hold separate
 * values for these settings.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using BraroLio.Portal.Model.Enums.ProgressivePurchasing;

namespace BraroLio.Portal.Model.Entities.ProgressivePurchasing;

[Table("PurchaseContracts", Schema = "PP")]
public class PurchaseContract
{
    [Key]
    public int PurchaseContractId { get; set; }

    public int OrgId { get; set; }

    [ForeignKey(nameof(OrgId))]
    public virtual Org Org { get; set; } = null!;

    public int PurchaseGroupId { get; set; }

    public PPStatusEnum ContractStatus { get; set; }

    public bool Active { get; set; }

    /// <summary>
    /// The contract runs from ContracteFromDate to ContractToDate as date-only values.
    /// </summary>
    public DateOnly ContracteFromDate { get; set; }

    public DateOnly ContractToDate { get; set; }

    /// <summary>
    /// Time-of-day values with no date; null when no time is set.
    /// </summary>
    public TimeOnly? SubmitTime { get; set; }

    public TimeOnly? ResponseTime { get; set; }

    public int ForceNominationDays { get; set; }

    public int? MaxNominations { get; set; }

    public int? MaxVolumePerNomination { get; set; }

    public int? VolumeIncrement { get; set; }

    [StringLength(100)]
    public string? ContractNumber { get; set; }

    [StringLength(100)]
    public string? Region { get; set; }

    [StringLength(10)]
    public string? DatePeriod { get; set; }

    public int CreatedByLoginId { get; set; }

    public DateTime CreatedDateTimeUtc { get; set; }

    public int? ModifiedByLoginId { get; set; }

    public DateTime? ModifiedTimeStampUtc { get; set; }

    /// <summary>
    /// Margins and price are decimal(10, 4), with four decimal places. RiskPercentage and
    /// MandatoryPercentage are ints, so they can hold 15 but not 15.5.
    /// </summary>
    [Column(TypeName = "decimal(10, 4)")]
    public decimal? RetailMargin { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal? PricePerCertificate { get; set; }

    [Column(TypeName = "decimal(10, 4)")]
    public decimal? RiskMargin { get; set; }

    public int? RiskPercentage { get; set; }

    public int? MandatoryPercentage { get; set; }

    /// <summary>
    /// Nullable status row resolved from ContractStatus and paired with PPStatus.PurchaseContracts.
    /// </summary>
    [ForeignKey(nameof(ContractStatus))]
    [InverseProperty(nameof(PPStatus.PurchaseContracts))]
    public virtual PPStatus? ContractStatusNavigation { get; set; }

    [ForeignKey(nameof(PurchaseGroupId))]
    [InverseProperty(nameof(PurchaseGroup.PurchaseContracts))]
    public virtual PurchaseGroup PurchaseGroup { get; set; } = null!;

    /// <summary>
    /// Both login navigations target Login, so InverseProperty ties each to its own collection on
    /// Login: the creator to CreatedPurchaseContracts and the modifier to UpdatedPurchaseContracts.
    /// </summary>
    [ForeignKey(nameof(CreatedByLoginId))]
    [InverseProperty(nameof(Login.CreatedPurchaseContracts))]
    public virtual Login CreatedByLogin { get; set; } = null!;

    /// <summary>
    /// ModifiedByLoginId is nullable, so this navigation can be absent even though it is declared
    /// non-null.
    /// </summary>
    [ForeignKey(nameof(ModifiedByLoginId))]
    [InverseProperty(nameof(Login.UpdatedPurchaseContracts))]
    public virtual Login UpdatedByLogin { get; set; } = null!;

    /// <summary>
    /// Pairs with Product.PurchaseContracts; neither class declares a join entity.
    /// </summary>
    public List<Product> Products { get; set; } = [];

    [InverseProperty(nameof(PurchaseContractPeriod.PurchaseContract))]
    public virtual ICollection<PurchaseContractPeriod> PurchaseContractPeriods { get; set; } = new List<PurchaseContractPeriod>();
}
