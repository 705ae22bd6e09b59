/*
 * Holds one calendar week's settlement schedule for a participant: the week's date range, the
 * statement and payment dates, the current run, case and check flags, and summary totals, with the
 * participant's cases in Cases. It has no behaviour, and every member is an auto-property set by
 * whoever fills it.
 */
using System;
using System.Collections.Generic;

namespace BraroLio.Settlements.FrontEnd.SharedModel
{
    public class CalendarItem
    {
        public int CalendarId { get; set; }

        public int ParticipantId { get; set; }

        /// <summary>
        /// Defaults to an empty string, so reads see null only if a caller assigns null.
        /// </summary>
        public string ParticipantCode { get; set; } = string.Empty;

        public int ContractYear { get; set; }

        public int Weekno { get; set; }

        public DateTime Startdate { get; set; }

        public DateTime Enddate { get; set; }

        public DateTime PreliminaryStatementDate { get; set; }

        public DateTime FinalStatementDate { get; set; }

        public DateTime Revision1StatementDate { get; set; }

        public DateTime Revision2StatementDate { get; set; }

        public DateTime PaymentDate { get; set; }

        public int CurrenRunStatusCode { get; set; }

        public int CurrentBillRunNumber { get; set; }

        public int CurrentSettlementCase { get; set; }

        /// <summary>
        /// Starts as an empty list, so items can be added without a null check; each CaseDataDto in
        /// it can point back here through its Calendar property.
        /// </summary>
        public virtual ICollection<CaseDataDto> Cases { get; set; } = new List<CaseDataDto>();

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
        /// Nullable, so a missing difference stays distinct from a zero one.
        /// </summary>
        public decimal? DiffMwh { get; set; }

        public decimal? PercentageDiff { get; set; }

        public decimal TransferDraveDorst { get; set; }

        public decimal OverallSettlementInvoiceAmount { get; set; }

        public string? SystemComment { get; set; }

        public string? UserComment { get; set; }
    }
}
