/*
 * Maps one master standing-data record to the StandingDataMasters table in the market schema and
 * implements IStandingData through a fixed RecordName and an upper-cased Nmi as Key. It carries
 * the same address component fields that Address composes, apart from a country, along with
 * network, customer and exemption fields. It also holds a validity window with an Active flag and
 * a nullable link to its parent Site.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.MarketIntegration.Interfaces;

namespace BraroLio.MarketIntegration.Domain;

#nullable disable
[Table("StandingDataMasters", Schema = "market")]
public class StandingDataMaster : IStandingData
{
    [Key]
        public Guid Id { get; set; }

        public string RecordName => "StandingDataMaster";

        /// <summary>
        /// Nmi starts as an empty string, so a new instance yields an empty key; keys compare
        /// upper-cased, so "abc" and "ABC" match.
        /// </summary>
        public string Key => Nmi.ToUpper();

        public string Nmi { get; set; } = string.Empty;
        public string JurisdictionCode { get; set; }
        public string NmiClassificationCode { get; set; }
        public string TransmissionNodeIdentifier { get; set; }
        public string DistributionLossFactorCode { get; set; }
        public string ParentEmbeddedNetworkIdentifier { get; set; }
        public string ChildEmbeddedNetworkIdentifier { get; set; }
        public string AddressLine { get; set; }
        public string AddressLine2 { get; set; }
        public string AddressLine3 { get; set; }
        public string FlatOrUnitType { get; set; }
        public string FlatOrUnitNumber { get; set; }
        public string FloorOrLevelType { get; set; }
        public string FloorOrLevelNumber { get; set; }
        public string BuildingOrPropertyName { get; set; }
        public string BuildingOrPropertyName2 { get; set; }
        public string LocationDescriptor { get; set; }
        public int? HouseNumber { get; set; }
        public string HouseNumberSuffix { get; set; }
        public int? HouseNumber2 { get; set; }
        public string HouseNumberSuffix2 { get; set; }
        public string LotNumber { get; set; }
        public string StreetName { get; set; }
        public string StreetType { get; set; }
        public string StreetSuffix { get; set; }
        public string StreetName2 { get; set; }
        public string StreetType2 { get; set; }
        public string StreetSuffix2 { get; set; }
        public string SuburbOrPlaceOrLocality { get; set; }
        public string StateOrTerritory { get; set; }
        public string PostCode { get; set; }
        public int? DeliveryPointIdentifier { get; set; }
        public string Aggregate { get; set; }

        [Column(TypeName = "numeric(18, 2)")]
        public decimal? DistanceFromSubstation { get; set; }

        public string VoltageType { get; set; }
        public string PoleNumber { get; set; }
        public string AccessDetails { get; set; }
        public string FeederClass { get; set; }
        public string CustomerClassificationCode { get; set; }
        public string CustomerThresholdCode { get; set; }
        public int? SequenceNumber { get; set; }
        /// <summary>
        /// Status defaults to empty, whereas the other strings here start as null under the
        /// disabled nullable context.
        /// </summary>
        public string Status { get; set; } = string.Empty;
        public DateTime CreationDate { get; set; }
        public DateTime MaintenanceDate { get; set; }

        public bool Active { get; set; }
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }

        public Guid? ParentSite_Id { get; set; }
        /// <summary>
        /// A nullable foreign key, so a master record can exist without a parent Site row.
        /// </summary>
        [ForeignKey("ParentSite_Id")]
        public Site ParentSite { get; set; }

        /// <summary>
        /// The transaction references are nullable Guids with no navigation properties on this
        /// class.
        /// </summary>
        public Guid? CreatedByTransaction_Id { get; set; }
        public Guid? ModifiedByTransaction_Id { get; set; }
        public string SharedIsolationPointFlag { get; set; }
        public string MeterMalfunctionExemptionNumber { get; set; }
        public DateTime? MeterMalfunctionExemptionExpiryDate { get; set; }
        public string ConnectionConfiguration { get; set; }
        public string GNAFPID { get; set; }
        public string SectionNumber { get; set; }
        public string DPNumber { get; set; }
        public int? HouseNumberTo { get; set; }
        public string HouseNumberToSuffix { get; set; }
        public int? HouseNumberTo2 { get; set; }
        public string HouseNumberToSuffix2 { get; set; }

        public override string ToString()
        {
            // Comparing the bool to true is the same as testing Active; the output format matches
            // the data-stream record's, for example key, "active", then both dates as dd-MMM-yyyy.
            var status = Active == true ? "active" : "inactive";
            return $"{Key} {status} {FromDate:dd-MMM-yyyy} {ToDate:dd-MMM-yyyy}";
        }
}
