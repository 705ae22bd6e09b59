/*
 * Two read models for settlement calendar weeks. ViewCalendar describes one participant's week:
 * its current settlement case and run status, statement and payment dates, authorisation details,
 * and paired market and billing totals. ViewCalendarHistory is visible only inside this assembly
 * and holds a slimmer row per settlement case, whose case, status and authorisation fields may all
 * be absent.
 */
using BraroLio.Settlements.Model.Enums;

namespace BraroLio.Settlements.Model.ViewModels;

public class ViewCalendar
{
    public int CalendarId { get; set; }
    public int ContractYear { get; set; }
    public int WeekNo { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int CurrentSettlementCase { get; set; }
    /// <summary>
    /// The enum code and CurrentRunStatusName are set separately. Nothing in this class keeps them
    /// in step, so both must be filled from the same source.
    /// </summary>
    public SettlementRunStatus CurrenRunStatusCode { get; set; }
    public string CurrentRunStatusName { get; set; } = string.Empty;
    public int ParticipantId { get; set; }
    public string ParticipantCode { get; set; } = string.Empty;
    public string OrgCode { get; set; } = string.Empty;
    public bool IsDemo { get; set; }
    public bool ISGenerator { get; set; }
    public DateTime PreliminaryStatementDate { get; set; }
    public DateTime FinalStatementDate { get; set; }
    public DateTime Revision1StatementDate { get; set; }
    public DateTime Revision2StatementDate { get; set; }
    public DateTime PaymentDate { get; set; }
    public bool CheckAuthorised { get; set; }
    public string AuthorisedUserName { get; set; } = string.Empty;
    public string AuthorisedNote { get; set; } = string.Empty;
    public DateTime? AuthorisedDate { get; set; }
    /// <summary>
    /// These counts and totals are nullable, so a missing figure stays null and is not read as
    /// zero. A value of 0 is a real figure.
    /// </summary>
    public int? MarketSites { get; set; }
    public int? BillingSites { get; set; }
    public decimal? MarketGrossMwh { get; set; }
    public decimal? Level1GrossMwh { get; set; }
    public decimal? Level2GrossMwh { get; set; }
    public decimal? BillingGrossMwh { get; set; }
    public decimal? MarkerGrossCost { get; set; }
    public decimal? BillingGrossCost { get; set; }
    public decimal? MarketExportedMwh { get; set; }
    public decimal? BillingExportedMwh { get; set; }
    public decimal? MarketUfeExportedMwh { get; set; }
    public decimal? BillingUfeExportedMwh { get; set; }
    public decimal? MarketUfeCost { get; set; }
    public decimal? BillingUfeCost { get; set; }
    public decimal? MarketNetMwh { get; set; }
    public decimal? BillingNetMwh { get; set; }
    public decimal? MarketNetCost { get; set; }
    public decimal? BillingNetCost { get; set; }

}
internal class ViewCalendarHistory
{
    public int CalendarId { get; set; }

    public int ContractYear { get; set; }

    public int WeekNo { get; set; }

    public DateTime StartDate { get; set; }

    public int ParticipantId { get; set; }

    public string ParticipantCode { get; set; } = string.Empty;

    public string OrgCode { get; set; } = string.Empty;

    public bool IsDemo { get; set; }

    public bool ISGenerator { get; set; }

    /// <summary>
    /// LatestCase, SettlementCase and RunStatusCode are nullable here, unlike the required values
    /// on ViewCalendar. A week row can therefore exist with no case attached.
    /// </summary>
    public bool? LatestCase { get; set; }

    public int? SettlementCase { get; set; }

    public SettlementRunStatus? RunStatusCode { get; set; }

    public string RunStatusName { get; set; } = string.Empty;



    public decimal? TotalSettlementMWh { get; set; }

    public decimal? TotalSettlementDraveDorst { get; set; }

    public decimal? TotalMeterDataMWh { get; set; }

    /// <summary>
    /// DiffMWh is stored as given. This class does not derive it from TotalSettlementMWh and
    /// TotalMeterDataMWh.
    /// </summary>
    public decimal? DiffMWh { get; set; }

    public bool? CheckAuthorised { get; set; }
    public DateTime? AuthorisedDate { get; set; }

}
