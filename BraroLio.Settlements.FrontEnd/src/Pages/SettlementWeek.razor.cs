/*
 * Builds a page for one participant's settlement week and lists that week's settlement runs with
 * their due dates. The synchronous parameter hook sets the page title. The async hook gets a
 * settlement service, loads the calendar entry for the participant, year and week, and rebuilds
 * CaseHistory. CaseHistory always holds five rows in a fixed order: Preliminary, Final, Payment
 * Date, Revision1 and Revision2. Each run row links to its case when a matching case exists, and
 * otherwise to the week page.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Settlements.FrontEnd.Models;
using BraroLio.Settlements.FrontEnd.SharedModel;

namespace BraroLio.Settlements.FrontEnd.Pages;

[Route("/Org/{OrgCode}/settlements/week/{participantCode}/{SettlementYear:int}/{Week:int}")]
[Authorize]
public partial class SettlementWeek
{
    private string _title;

    [Parameter]
    public string OrgCode { get; set; }

    [Parameter]
    public string ParticipantCode { get; set; }

    [Parameter]
    public int SettlementYear { get; set; }

    [Parameter]
    public int Week { get; set; }

    [Inject] private ISettlementOrgClientServiceProvider SettlementClient { get; set; }
    /// <summary>
    /// Initialised to an empty list so the markup can iterate it before the async load finishes.
    /// </summary>
    private List<CaseItem> CaseHistory { get; set; } = new List<CaseItem>();
    private string CaseHistoryTitle { get; set; }

    private ISettlementService SettlementService { get; set; }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // This runs before the async hook, so the title is ready on the first render.
        _title = $"{ParticipantCode} Wk: {Week}-{SettlementYear}";

    }

    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();

        // The service and calendar are fetched again each time the parameters change.
        SettlementService = await SettlementClient.GetSettlementService();
        var calendarItem = await SettlementService.GetCalendarAsync(ParticipantCode, SettlementYear, Week);
        CaseHistoryTitle = $"Case History Wk:{calendarItem.Weekno}-{calendarItem.ContractYear}  {calendarItem.Startdate:dd-MMM} to {calendarItem.Enddate:dd-MMM}" ;
        // Blazor can reuse this component instance when only the route values change, so without
        // clearing, each navigation would append another five rows.
        CaseHistory.Clear();
        // Cases stores the status as an int, so the enum is cast for the comparison, and only the
        // first match is used if several cases share a status.
        var caseItem = calendarItem.Cases.FirstOrDefault(x=>x.RunStatusCode== (int)SettlementRunStatus.Preliminary);
        CaseHistory.Add(new CaseItem()
        {
            SettlementCase = caseItem?.SettlementCase,
            DueDate = calendarItem.PreliminaryStatementDate,
            RunStatusCode = SettlementRunStatus.Preliminary,
            Description = SettlementRunStatus.Preliminary.GetDescription(),
            Href= caseItem==null? Case.CaseViewModel.GetWeekHref(OrgCode, ParticipantCode, SettlementYear, Week) : Case.CaseViewModel.GetCaseHref(OrgCode, ParticipantCode, caseItem.SettlementCase)
        });

        caseItem = calendarItem.Cases.FirstOrDefault(x => x.RunStatusCode == (int)SettlementRunStatus.Final);
        CaseHistory.Add(new CaseItem()
        {
            SettlementCase = caseItem?.SettlementCase,
            DueDate = calendarItem.FinalStatementDate,
            RunStatusCode = SettlementRunStatus.Final,
            Description = SettlementRunStatus.Final.GetDescription(),
            Href = caseItem == null ? Case.CaseViewModel.GetWeekHref(OrgCode, ParticipantCode, SettlementYear, Week) : Case.CaseViewModel.GetCaseHref(OrgCode, ParticipantCode, caseItem.SettlementCase)
        });
        // The payment row has no case and no RunStatusCode, so it keeps the enum default and
        // always links to the week page.
        CaseHistory.Add( new CaseItem()
        { 
            SettlementCase = null,
            DueDate = calendarItem.PaymentDate,
            Description = "Payment Date",
            Href = Case.CaseViewModel.GetWeekHref(OrgCode, ParticipantCode, SettlementYear, Week)
        });

        // The revision rows come after the payment row, so the list runs in calendar order rather
        // than in enum order.
        caseItem = calendarItem.Cases.FirstOrDefault(x => x.RunStatusCode == (int)SettlementRunStatus.Revision1);
        CaseHistory.Add(new CaseItem()
        {
            SettlementCase = caseItem?.SettlementCase,
            DueDate = calendarItem.Revision1StatementDate,
            RunStatusCode = SettlementRunStatus.Revision1,
            Description = SettlementRunStatus.Revision1.GetDescription(),
            Href = caseItem == null ? Case.CaseViewModel.GetWeekHref(OrgCode, ParticipantCode, SettlementYear, Week) : Case.CaseViewModel.GetCaseHref(OrgCode, ParticipantCode, caseItem.SettlementCase)
        });

        caseItem = calendarItem.Cases.FirstOrDefault(x => x.RunStatusCode == (int)SettlementRunStatus.Revision2);
        CaseHistory.Add(new CaseItem()
        {
            SettlementCase = caseItem?.SettlementCase,
            DueDate = calendarItem.Revision2StatementDate,
            RunStatusCode = SettlementRunStatus.Revision2,
            Description = SettlementRunStatus.Revision2.GetDescription(),
            Href = caseItem == null ? Case.CaseViewModel.GetWeekHref(OrgCode, ParticipantCode, SettlementYear, Week) : Case.CaseViewModel.GetCaseHref(OrgCode, ParticipantCode, caseItem.SettlementCase)
        });
    }
}
