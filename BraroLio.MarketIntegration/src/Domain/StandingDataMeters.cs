/*
 * Maps one meter row of the market schema's StandingDataMeters table for Entity Framework and
 * exposes it through IStandingData. Alongside the shared identity, validity and audit fields, it
 * holds the meter's descriptive, testing, communications and instrument-transformer details as
 * nullable columns, so any of them may be absent. Rows belong to an NMI and link to a parent Site
 * through ParentSite_Id. They are dated by FromDate, ToDate and Active, and Key names the meter
 * across those dated rows.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using BraroLio.MarketIntegration.Interfaces;

namespace BraroLio.MarketIntegration.Domain
{
    [Table("StandingDataMeters", Schema = "market")]
    public class StandingDataMeters : IStandingData
    {

        public string RecordName => "StandingDataMeterRegisters";

        /// <summary>
        /// Only the upper-cased serial number forms the key, so "ab12" gives "AB12". This matches
        /// the part before the hyphen in a meter register's key for the same serial. An empty
        /// serial gives an empty key.
        /// </summary>
        public string Key => SerialNumber.ToUpper();

        /// <summary>
        /// Primary key of the row, separate from the business Key, which several dated rows of one
        /// meter can share.
        /// </summary>
        [Key]
        public Guid Id { get; set; }

        public string Nmi { get; set; } = string.Empty;
        
        public DateTime? NextScheduledReadDate { get; set; }

        public string? Location { get; set; }

        public string? Hazard { get; set; }

        public string? InstallationTypeCode { get; set; }

        public string? Route { get; set; }

        public string? Use { get; set; }

        public string? Point { get; set; }

        public string? Manufacturer { get; set; }

        public string? Model { get; set; }

        public string? TransformerLocation { get; set; }

        public string? TransformerType { get; set; }

        public string? TransformerRatio { get; set; }

        public string? Constant { get; set; }

        public DateTime? LastTestDate { get; set; }

        public DateTime? NextTestDate { get; set; }

        public double? TestResultAccuracy { get; set; }

        public string? TestResultNotes { get; set; }

        public string? TestPerformedBy { get; set; }

        public string? MeasurementType { get; set; }

        public string? ReadTypeCode { get; set; }

        public string? RemotePhoneNumber { get; set; }

        public string? CommunicationsEquipmentType { get; set; }

        public string? CommunicationsProtocol { get; set; }

        public string? DataConversion { get; set; }

        public string? DataValidations { get; set; }

        public string? Status { get; set; }

        public string? Program { get; set; }

        public string? AdditionalSiteInformation { get; set; }

        public string? EstimationInstructions { get; set; }

        public string? AssetManagementPlan { get; set; }

        public string? CalibrationTables { get; set; }

        public string? UserAccessRights { get; set; }

        public string? Password { get; set; }

        public string? TestCalibrationProgram { get; set; }

        public string? KeyCode { get; set; }

        public string? CustomerFundedMeter { get; set; }

        public string SerialNumber { get; set; } = string.Empty;

        public int? SequenceNumber { get; set; }

        public DateTime CreationDate { get; set; }

        public DateTime MaintenanceDate { get; set; }

        public bool Active { get; set; }

        public DateTime FromDate { get; set; }

        public DateTime ToDate { get; set; }
        public Guid? ParentSite_Id { get; set; }

        /// <summary>
        /// Navigation property resolved from ParentSite_Id through the ForeignKey attribute.
        /// Because ParentSite_Id is nullable, a row can be stored with no site.
        /// </summary>
        [ForeignKey("ParentSite_Id")]
        public Site ParentSite { get; set; }

        public Guid? CreatedByTransaction_Id { get; set; }

        public Guid? ModifiedByTransaction_Id { get; set; }

        public string? CurrentTransformerLocation { get; set; }

        public string? CurrentTransformerType { get; set; }

        public string? CurrentTransformerRatioAvailable { get; set; }

        public string? CurrentTransformerRatioConnected { get; set; }

        public string? CurrentTransformerAccuracyClass { get; set; }

        public string? CurrentTransformerTest { get; set; }

        public DateTime? CurrentTransformerTestDate { get; set; }

        public decimal? GPSCoordinatesLat { get; set; }
        public decimal? GPSCoordinatesLong { get; set; }

        public string? VoltageTransformerLocation { get; set; }
        public string? VoltageTransformerType { get; set; }
        public string? VoltageTransformerRatio { get; set; }
        public string? VoltageTransformerAccuracyClass { get; set; }
        public string? VoltageTransformerTest { get; set; }
        public DateTime? VoltageTransformerTestDate { get; set; }
        public string? TestResult { get; set; }

        /// <summary>
        /// Gives the key, active or inactive, and both dates as dd-MMM-yyyy, so a row reads as
        /// "AB12 active" followed by the two dates. The month abbreviation follows the current
        /// culture.
        /// </summary>
        public override string ToString()
        {
            return $"{Key} {(Active ? "active" : "inactive")} {FromDate:dd-MMM-yyyy} {ToDate:dd-MMM-yyyy}";
        }
    }
}
