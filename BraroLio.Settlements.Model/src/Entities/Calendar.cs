/*
 * Holds one settlement calendar row for a participant, contract year and week. It carries the
 * period's start and end, the dates of the preliminary, final, two revision statements and
 * payment, and the current run status, bill run and case numbers. It also holds a set of progress
 * check flags, volume and money totals, a validity range and two comments.
 */
using System;

namespace BraroLio.Settlements.Model.Entities;

public class Calendar
{
    public int CalendarId { get; set; }

    public int ParticipantId { get; set; }

    public int ContractYear { get; set; }

    public int WeekNo { get; set; }

    public DateTime StartDate { get; set; }

    public DateTime EndDate { get; set; }

    public DateTime PreliminaryStatementDate { get; set; }

    public DateTime FinalStatementDate { get; set; }

    public DateTime Revision1StatementDate { get; set; }

    public DateTime Revision2StatementDate { get; set; }

    public DateTime PaymentDate { get; set; }

    public int CurrentRunStatusCode { get; set; }

    public int CurrentBillRunNumber { get; set; }

    public int CurrentSettlementCase { get; set; }

    /// <summary>
    /// The check flags are independent booleans, and nothing in this class enforces an order
    /// between them.
    /// </summary>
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
    /// DiffMWh and PercentageDiff are stored values; this class does not compute them from the
    /// totals above.
    /// </summary>
    public decimal DiffMWh { get; set; }

    public decimal PercentageDiff { get; set; }

    public decimal TransferDraveDorst { get; set; }

    public decimal OverallSettlementInvoiceAmount { get; set; }

    public DateTime ValidFrom { get; set; }

    public DateTime ValidTo { get; set; }

    /// <summary>
    /// Both comments start empty rather than null.
    /// </summary>
    public string SystemComment { get; set; } = string.Empty;

    public string UserComment { get; set; } = string.Empty;
}
