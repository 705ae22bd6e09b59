/*
 * Maps one role assignment row of the market schema's StandingDataRoles table for Entity
 * Framework. It pairs a Party with a Role for an NMI and carries the shared IStandingData
 * validity, audit and parent Site fields.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.MarketIntegration.Interfaces;

namespace BraroLio.MarketIntegration.Domain
{
    [Table("StandingDataRoles", Schema = "market")]
    public class StandingDataRoles : IStandingData
    {
        
        public string RecordName => "StandingDataRoles";

        /// <summary>
        /// Keyed by the upper-cased Role alone, so "abc" gives "ABC" whichever Party holds it. Rows
        /// for different parties in the same role therefore share one key.
        /// </summary>
        public string Key => Role.ToUpper();

        [Key]
        public Guid Id { get; set; }

        public string Nmi { get; set; } = string.Empty;

        public string Party { get; set; } = string.Empty;

        public string Role { get; set; } = string.Empty;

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

        public override string ToString()
        {
            return $"{Key} {(Active ? "active" : "inactive")} {FromDate:dd-MMM-yyyy} {ToDate:dd-MMM-yyyy}";
        }
    }
}
