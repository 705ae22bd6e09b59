/*
 * Gathers one participant's settlement week: contract year, week and bill run, the statement and
 * payment dates, readiness check flags, billing-side and market-side totals, authorisation details
 * and case history. The class holds data only, and no property is derived from another, so totals,
 * differences and flags hold whatever callers assign.
 */
using System;
using System.Collections.Generic;
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.Entities
{
    public class SettlementCalendar
    {
        public int CalendarId { get; set; }
        public int ContractYear { get; set; }
        public int CurrentBillRunNumber { get; set; }
        public int CurrentSettlementCase { get; set; }
        public int WeekNo { get; set; }
        /// <summary>
        /// The billing totals are nullable, so null is kept apart from zero; the Market group
        /// further down has a counterpart for each of them.
        /// </summary>
        public int? BillingSites { get; set; }
        public decimal? BillingExportedMwh { get; set; }
        public decimal? BillingGrossCost { get; set; }
        public decimal? BillingGrossMwh { get; set; }
        public decimal? BillingNetCost { get; set; }
        public decimal? BillingNetMwh { get; set; }
        public decimal? BillingUfeCost { get; set; }
        public decimal? BillingUfeExportedMwh { get; set; }
        public DateTime? AuthorisedDate { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime FinalStatementDate { get; set; }
        /// <summary>
        /// The check flags are nullable bools, so each can be true, false or null, and null is not
        /// the same as false.
        /// </summary>
        public bool? CheckAuthorised { get; set; }
        public bool? CheckDataReconciled { get; set; }
        public bool? CheckInvoiceDataLoaded { get; set; }
        public bool? CheckLevel1DataLoaded { get; set; }
        public bool? CheckLevel2DataLoaded { get; set; }
        public bool? CheckMeterDataLoaded { get; set; }
        public bool? CheckTniDataLoaded { get; set; }
        public bool? CheckTransferPriceCalculated { get; set; }
        public int ParticipantId { get; set; }
        public string ParticipantCode { get; set; } = string.Empty;
        public SettlementRunStatus CurrenRunStatusCode { get; set; }
        public DateTime PaymentDate { get; set; }
        public DateTime PreliminaryStatementDate { get; set; }
        public DateTime Revision1StatementDate { get; set; }
        public DateTime Revision2StatementDate { get; set; }
        public DateTime StartDate { get; set; }
        public int? MarketSites { get; set; }
        public decimal? MarketExportedMwh { get; set; }
        public decimal? MarketGrossMwh { get; set; }
        public decimal? MarketNetCost { get; set; }
        public decimal? MarketNetMwh { get; set; }
        public decimal? MarketUfeCost { get; set; }
        public decimal? MarketUfeExportedMwh { get; set; }
        public decimal? MarkerGrossCost { get; set; }
        /// <summary>
        /// DiffMWh, PercentageDiff and the amounts that follow are non-nullable, so an unassigned
        /// one reads as 0 rather than null.
        /// </summary>
        public decimal DiffMWh { get; set; }
        public decimal OverallSettlementInvoiceAmount { get; set; }
        public decimal PercentageDiff { get; set; }
        public decimal TransferDraveDorst { get; set; }
        /// <summary>
        /// Like the other non-nullable dates, ValidFrom and ValidTo hold DateTime.MinValue until
        /// they are assigned.
        /// </summary>
        public DateTime ValidFrom { get; set; }
        public DateTime ValidTo { get; set; }
        public bool IsDemo { get; set; }
        public bool IsGenerator { get; set; }
        /// <summary>
        /// The string fields start empty rather than null, so reading them needs no null check
        /// unless a caller assigns null.
        /// </summary>
        public string OrgCode { get; set; } = string.Empty;
        public string AuthorisedNote { get; set; } = string.Empty;
        public string AuthorisedUserName { get; set; } = string.Empty;
        public string SystemComment { get; set; } = string.Empty;
        public string UserComment { get; set; } = string.Empty;
        /// <summary>
        /// Starts as an empty list, so cases can be added without a null check unless a caller
        /// assigns null.
        /// </summary>
        public List<Case> CaseHistory { get; set; } = new List<Case>();
        public decimal? Level1GrossMwh { get; set; }
        public decimal? Level2GrossMwh { get; set; }

        public SettlementCalendar(){}
    }
}
