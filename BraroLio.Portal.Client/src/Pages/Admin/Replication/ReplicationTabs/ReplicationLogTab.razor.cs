#nullable disable
using System.Linq.Expressions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.ViewModels.Replication;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Admin.Replication.ReplicationTabs;

[Authorize]
[Layout(typeof(MainLayout))]
public class ReplicationLogTab : MenuPageComponentBase, IDisposable
{
    [Inject] private IDialogService DialogService { get; set; } = null!;
    private LogDataQueryDto query = new();
    List<LogViewModel> logItems = new();
    string lastTimeLogUpdated = string.Empty;
    private System.Threading.Timer timer;
    private int lastLogEntry = 0;
    // 1 while a load or a tick is asking for the log.
    private int fetching = 0;

    protected override async Task OnParametersSetAsync()
    {
        await base.OnInitializedAsync();
        await GetLogs();
        EnableLogAutoRefresh();
        StateHasChanged();
    }

    private async Task GetLogs()
    {
        // A load or tick still running keeps the list whole, so this one is skipped rather than
        // adding the same entries beside it.
        if (Interlocked.Exchange(ref fetching, 1) == 1) return;
        try
        {
            // Loads the whole log again, so the id a tick left on the query is dropped and the
            // entries already shown are replaced.
            query.LastRequestedId = 0;
            var res = await AlsalioPortalService.Api.Core.ReplicationLog
                .ListAsync(query);

            // Day-month-two-digit-year with a 24-hour clock, in local time.
            lastTimeLogUpdated = DateTime.Now.ToString("dd-MM-yy HH:mm:ss");

            logItems.Clear();
            foreach (var log in res.Items)
            {
                logItems.Add((LogViewModel)log);
            }
            lastLogEntry = logItems.Count > 0 ? logItems.Max(x => x.Id) : 0;
        }
        finally
        {
            Interlocked.Exchange(ref fetching, 0);
        }
    }

    private async Task FireTimer(object stateInfo)
    {
        // A tick that comes while a load or an earlier tick is still running returns at once, so
        // two never ask after the same id and add the same entries twice.
        if (logItems == null || Interlocked.Exchange(ref fetching, 1) == 1) return;
        try
        {
            // Asks only for entries newer than the highest id already shown.
            query.LastRequestedId = lastLogEntry;
            var res = await AlsalioPortalService.Api.Core.ReplicationLog
                .ListAsync(query);
            lastTimeLogUpdated = DateTime.Now.ToString("dd-MM-yy HH:mm:ss");
            if (res.Items.Count > 0)
            {
                // Sorting ascending and then inserting each item at index 0 leaves the newest entry on
                // top. For example, ids 5, 6, 7 end up in the list as 7, 6, 5 ahead of the older rows.
                foreach (var item in res.Items.OrderBy(x => x.ReplicationLogId))
                {
                    // The timer callback runs outside the renderer's context, so the list is changed
                    // through InvokeAsync to keep it from being altered while a render reads it.
                    await InvokeAsync(() => logItems.Insert(0, (LogViewModel)item));
                }
                // Recomputed after the inserts so the next tick starts after the newest entry just
                // added.
                lastLogEntry = logItems.Count > 0 ? logItems.Max(x => x.Id) : 0;
            }
            await InvokeAsync(StateHasChanged);
        }
        finally
        {
            Interlocked.Exchange(ref fetching, 0);
        }
    }

    private void EnableLogAutoRefresh()
    {
        // The first tick comes 1000 ms after creation and then every 1000 ms. The async lambda
        // returns at its first await, so the timer does not wait for the call to finish. A later
        // parameter set keeps the running timer, so Dispose stops the only one.
        timer ??= new System.Threading.Timer(async (stateInfo) => await FireTimer(stateInfo), new System.Threading.AutoResetEvent(false), 1000, 1000);
    }

    public void Dispose()
    {
        // Stops further callbacks once the component is removed. The null check covers disposal
        // before parameters were ever set.
        timer?.Dispose();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals so the diff can match frames between renders. The
        // header uses 10–12 and the grid 20–25 because both write into the same builder.
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Class", "pa-2 ma-3");
        builder.AddComponentParameter(2, "Elevation", 25);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(content =>
        {
            RenderHeader(content);
            RenderGrid(content);
        }));
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(10);
        builder.AddComponentParameter(11, "Row", true);
        builder.AddComponentParameter(12, "ChildContent", (RenderFragment)(row =>
        {
            row.OpenComponent<MudText>(0);
            row.AddComponentParameter(1, "Typo", Typo.h6);
            row.AddComponentParameter(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, "Log")));
            row.CloseComponent();

            row.OpenComponent<MudText>(3);
            row.AddComponentParameter(4, "Typo", Typo.h6);
            row.AddComponentParameter(5, "Class", "blink ml-1");
            row.AddComponentParameter(6, "ChildContent", (RenderFragment)(text => text.AddContent(0, lastTimeLogUpdated)));
            row.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioVirtualizeDataGrid<LogViewModel>>(20);
        // The grid gets this same list instance, so inserts appear on the next render without
        // reassigning it.
        builder.AddComponentParameter(21, "Items", logItems);
        builder.AddComponentParameter(22, "Selection", false);
        builder.AddComponentParameter(23, "Virtualize", true);
        builder.AddComponentParameter(24, "GridHeight", "70vh");
        builder.AddComponentParameter(25, "AlsalioDataGridColumnTemplate", (RenderFragment)(columns =>
        {
            columns.OpenComponent<PropertyColumn<LogViewModel, DateTime>>(0);
            columns.AddComponentParameter(1, "Property", (Expression<Func<LogViewModel, DateTime>>)(x => x.LogTime));
            columns.AddComponentParameter(2, "Title", "Time");
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<LogViewModel, string>>(3);
            // Shows the level enum as its name.
            columns.AddComponentParameter(4, "Property", (Expression<Func<LogViewModel, string>>)(x => x.LogLevel.ToString()));
            columns.AddComponentParameter(5, "Title", "Status");
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<LogViewModel, string>>(6);
            columns.AddComponentParameter(7, "Property", (Expression<Func<LogViewModel, string>>)(x => x.Message));
            columns.AddComponentParameter(8, "Title", "Message");
            columns.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
