/*
 * Carries one participant's settlement case for display, with its period, run status, stage check
 * flags, volume and amount totals, and authorisation details. The explicit cast from a Case entity
 * seeds only the identifiers, so whoever builds the DTO must assign the remaining fields.
 */
using System;
using System.Security.AccessControl;
using BraroLio.Portal.Model;
using BraroLio.Settlements.Model.Entities;
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Interfaces.Services
{
    public partial class CaseDataDto
    {
        /// <summary>
        /// Copies only CaseId, ParticipantId and SettlementCase. Strings stay empty, flags false,
        /// amounts zero, dates at DateTime.MinValue, AuthorisedDate null and RunStatusCode at the
        /// enum's zero value.
        /// </summary>
        public static explicit operator CaseDataDto(Case v)
        {
            return new CaseDataDto()
            {
                CaseId = v.CaseId,
                ParticipantId = v.ParticipantId,
                SettlementCase = v.SettlementCase,
            };
        }


        public int CaseId { get; set; }
        public int ParticipantId { get; set; }
        public string ParticipantCode { get; set; } = string.Empty;
        public int SettlementCase { get; set; }
        public int ContractYear { get; set; }
        public int WeekNo { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
        public SettlementRunStatus RunStatusCode { get; set; }
        public string SettlementStatus { get; set; } = string.Empty;
        public int BillRunNumber { get; set; }
        public bool LatestCase { get; set; }
        public string SystemComment { get; set; } = string.Empty;
        public string UserComment { get; set; } = string.Empty;
        public bool CheckTniDataLoaded { get; set; }
        public bool CheckLevel1DataLoaded { get; set; }
        public bool CheckLevel2DataLoaded { get; set; }
        public bool CheckMeterDataLoaded { get; set; }
        public bool CheckDataReconciled { get; set; }
        public bool CheckInvoiceDataLoaded { get; set; }
        public bool CheckTransferPriceCalculated { get; set; }
        public bool CheckAuthorised { get; set; }

        public decimal TotalSettlementDraveDorst { get; set; }
        public decimal TotalSettlementMWh { get; set; }
        public decimal TotalMeterDataMWh { get; set; }
        /// <summary>
        /// Stored rather than computed, unlike the differences on the area DTOs, so it stays zero
        /// unless assigned and is not kept in step with the totals above.
        /// </summary>
        public decimal DiffMWh { get; set; }
        public decimal PercentageDiff { get; set; }
        public decimal TransferDraveDorst { get; set; }
        public decimal OverallSettlementInvoiceAmount { get; set; }
        public DateTime? AuthorisedDate { get; set; }
        public string? AuthorisedUserName { get; set; }
        public string? AuthorisedNote { get; set; }



    }
}
