/*
 * Maps one meter register row of the market schema's StandingDataMeterRegisters table for Entity
 * Framework and exposes it through IStandingData. Each row belongs to an NMI and may point to a
 * parent Site through ParentSite_Id. It carries a FromDate and ToDate span with an Active flag, so
 * several dated rows can share one Key and are told apart by Id.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.MarketIntegration.Interfaces;

namespace BraroLio.MarketIntegration.Domain
{
    [Table("StandingDataMeterRegisters", Schema = "market")]
    public class StandingDataMeterRegisters : IStandingData
    {
        
        public string RecordName => "StandingDataMeterRegisters";

        /// <summary>
        /// Upper-cases both parts and joins them with a hyphen, so serial "ab12" and register "e1"
        /// give "AB12-E1". With both left at their empty defaults the key is just "-".
        /// </summary>
        public string Key => SerialNumber.ToUpper() + "-" + RegisterId.ToUpper();

        [Key]
        public Guid Id { get; set; }

        public string Nmi { get; set; } = string.Empty;
        public string NetworkTariffCode { get; set; } = null!;

        public string? NetworkAdditionalInformation { get; set; } = null!;

        public string SerialNumber { get; set; } = string.Empty;

        public string RegisterId { get; set; } = string.Empty;

        public string? UnitOfMeasure { get; set; }

        public string? TimeOfDay { get; set; }

        /// <summary>
        /// Mapped to numeric(18, 2), so the database keeps two decimal places.
        /// </summary>
        [Column(TypeName = "numeric(18, 2)")]
        public decimal? Multiplier { get; set; }

        [Column(TypeName = "numeric(18, 2)")]
        public decimal? DialFormat { get; set; }

        public string? Suffix { get; set; }

        public string? ControlledLoad { get; set; }

        public string? ConsumptionType { get; set; }

        public int? Demand1 { get; set; }

        public int? Demand2 { get; set; }

        public string? Status { get; set; }

        public int? SequenceNumber { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime MaintenanceDate { get; set; }

        public bool Active { get; set; }

        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }
        public Guid? ParentSite_Id { get; set; }

        [ForeignKey("ParentSite_Id")]
        public Site? ParentSite { get; set; }

        public Guid? CreatedByTransaction_Id { get; set; }

        public Guid? ModifiedByTransaction_Id { get; set; }

        /// <summary>
        /// Gives the key, active or inactive, and both dates as dd-MMM-yyyy, with the month name
        /// taken from the current culture.
        /// </summary>
        public override string ToString()
        {
            return $"{Key} {(Active ? "active" : "inactive")} {FromDate:dd-MMM-yyyy} {ToDate:dd-MMM-yyyy}";
        }
    }
}
