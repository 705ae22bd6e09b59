/*
 * Describes one settlement case for a participant: its week and dates, run status and bill run, a
 * set of check flags, volume and dollar totals split into PreUfe, Ufe and WithUfe groups,
 * authorisation and invoice details, and links to its calendar item, participant and two revision
 * cases. Revision cases are the same type, so Rev1SettlementCase and Rev2SettlementCase each point
 * at another CaseDataDto, while the Inverse collections hold the cases that point at this one.
 * Together with CalendarItem.Cases and Calendar, the object graph can contain cycles, which
 * matters to any code that walks it recursively.
 */
using System;
using System.Collections.Generic;

namespace BraroLio.Settlements.FrontEnd.SharedModel
{
    public class CaseDataDto
    {
        public int CaseId { get; set; }
        public int ParticipantId { get; set; }
        public int SettlementCase { get; set; }
        public int ContractYear { get; set; }
        public int Weekno { get; set; }
        public DateTime Startdate { get; set; }
        public DateTime Enddate { get; set; }
        public string? SettlementStatus { get; set; }
        public int RunStatusCode { get; set; }
        public int BillRunNumber { get; set; }
        public bool LatestCase { get; set; }
        public bool CheckTniDataLoaded { get; set; }
        public bool CheckLevel1DataLoaded { get; set; }
        public bool CheckLevel2DataLoaded { get; set; }
        public bool CheckMeterDataLoaded { get; set; }
        public bool CheckDataReconciled { get; set; }
        public bool CheckInvoiceDataLoaded { get; set; }
        public bool CheckTransferPriceCalculated { get; set; }
        public bool CheckAuthorised { get; set; }
        public decimal TotalSettlementDraveDorst { get; set; }
        public decimal TotalSettlementMwh { get; set; }
        public decimal TotalMeterDataMwh { get; set; }
        /// <summary>
        /// The difference totals are nullable, so a value that has not been computed stays distinct
        /// from zero; the matching non-nullable totals default to 0.
        /// </summary>
        public decimal? DiffMwh { get; set; }
        public decimal TransferDraveDorst { get; set; }
        public decimal OverallSettmenetInvoiceAmount { get; set; }
        public string? SystemComment { get; set; }
        public string? UserComment { get; set; }
        public bool CheckRrp { get; set; }
        public bool CheckSystemStart { get; set; }
        public bool CheckProfile { get; set; }
        public bool CheckUfe { get; set; }
        public decimal? PercentageDiff { get; set; }
        public DateTime? AuthorisedDate { get; set; }
        public string? AuthorisedUserName { get; set; }
        public string? AuthorisedNote { get; set; }
        public DateTime CreatedUtc { get; set; }
        public DateTime? LastModifiedUtc { get; set; }
        public DateTime? ExportCompletedUtc { get; set; }
        public bool CheckCaseDataExported { get; set; }
        public bool CheckAemoConfiguration { get; set; }
        public bool CheckBillingConfiguration { get; set; }
        public int? ProcessingStatus { get; set; }
        public decimal ReallocationAmount { get; set; }
        public decimal PreUfeAemoTotalDollars { get; set; }
        public decimal PreUfeBillingTotalDollars { get; set; }
        public decimal? PreUfeDifferenceDollars { get; set; }
        public decimal? PreUfeDifferenceAbsDollars { get; set; }
        public decimal UfeAemoTotalMwh { get; set; }
        public decimal UfeBillingTotalMwh { get; set; }
        public decimal? UfeDifferenceMwh { get; set; }
        public decimal? UfeDifferenceAbsMwh { get; set; }
        public decimal UfeAemoTotalDollars { get; set; }
        public decimal UfeBillingTotalDollars { get; set; }
        public decimal? UfeDifferenceDollars { get; set; }
        public decimal? UfeDifferenceAbsDollars { get; set; }
        public decimal AemoTotalMwhWithUfe { get; set; }
        public decimal BillingTotalMwhWithUfe { get; set; }
        public decimal? DifferenceMwhWithUfe { get; set; }
        public decimal? DifferenceAbsMwhWithUfe { get; set; }
        public decimal DollarBillingTotal { get; set; }
        public decimal? DollarDifference { get; set; }
        public decimal? DollarDifferenceAbs { get; set; }
        public bool WithInTolerance { get; set; }
        public bool MeterDataStageCompleted { get; set; }
        public bool InitialMeterDataLoaded { get; set; }
        /// <summary>
        /// These hold the keys of the revision cases. Nothing here keeps them in step with
        /// Rev1SettlementCase and Rev2SettlementCase, so a caller that changes one must change the
        /// other.
        /// </summary>
        public int? Rev1SettlementCaseId { get; set; }
        public int? Rev2SettlementCaseId { get; set; }
        public DateTime? AemoInvoiceReceived { get; set; }
        public decimal? AemoInvoiceExGst { get; set; }
        public decimal? AemoInvoiceGst { get; set; }
        public decimal? AemoInvoiceIncGst { get; set; }
        public decimal? AemoInvoiceReallocation { get; set; }
        public decimal? AemoInvoicePayableAmt { get; set; }
        public bool InternalApproval { get; set; }
        public bool ExternalApprovalEmailSent { get; set; }
        /// <summary>
        /// The null! initialisers only silence nullable warnings. On a new instance, Calendar and
        /// Participant stay null until assigned, so any member access before then throws
        /// NullReferenceException.
        /// </summary>
        public CalendarItem Calendar { get; set; } = null!;
        public ParticipantDto Participant { get; set; } = null!;
        public virtual CaseDataDto? Rev1SettlementCase { get; set; }
        /// <summary>
        /// These start as empty lists, so callers can iterate or add without null checks.
        /// </summary>
        public virtual ICollection<CaseDataDto> InverseRev1SettlementCase { get; set; } = new List<CaseDataDto>();
        public virtual CaseDataDto? Rev2SettlementCase { get; set; }
        public virtual ICollection<CaseDataDto> InverseRev2SettlementCase { get; set; } = new List<CaseDataDto>();
        /// <summary>
        /// Casts the stored int directly, with no range check. A code with no matching enum member
        /// yields an unnamed enum value rather than an exception; for example, 99 gives
        /// (EnumCaseRunstatusCode)99.
        /// </summary>
        public EnumCaseRunstatusCode RunStatusCodeEnum { get { return (EnumCaseRunstatusCode)RunStatusCode; } }
    }
}
