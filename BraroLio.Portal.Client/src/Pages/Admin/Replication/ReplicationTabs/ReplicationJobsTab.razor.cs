/*
 * Lists replication job instances in a grouped MudBlazor data grid, building its render tree by
 * hand and fetching rows page by page from the core replication API. OnInitializedAsync waits for
 * the cascaded OrgService, resets the shared query to page 1 and replaces the row list. LoadMore
 * asks for the following page and appends those rows. Both go through GetJobInstanceItems, which
 * also sets the paging fields that BuildRenderTree reads to decide whether the Load more button is
 * shown. Clicking an instance id opens a detail dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.ViewModels.Replication;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.Replication.ReplicationTabs;

[Authorize]
public class ReplicationJobsTab: ComponentBase
{
    [Inject]
    private AlsalioPortalService PortalService { get; set; }

    [Inject]
    private IDialogService  DialogService { get; set; }
    
    [CascadingParameter]
    public Task<OrgService> OrgServiceProvider { get; set; }


    private bool _loading;
    private OrgService _orgService;
    
    /// <summary>
    /// One query object is reused for every request. PageSize is set once, and PageNum is
    /// overwritten before each fetch, by OnInitializedAsync for the first page and by LoadMore for
    /// later ones.
    /// </summary>
    private ReplicationJobInstanceDataQueryDto _jobInstancesQuery = new ReplicationJobInstanceDataQueryDto()
    {
        PageSize = Options.MaxPageSize,
    };
    private List<ReplicationJobInstancesViewModel> jobInstances = new();
    /// <summary>
    /// These three fields describe the most recent successful response. They keep their earlier
    /// values if a fetch throws before they are assigned.
    /// </summary>
    private int _totalPage;
    private int _currentPage;
    private bool _showLoadMore = false;
    
    [Inject]
    protected AlsalioPortalService AlsalioPortalService { get; set; }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // With no cascaded OrgService the method returns before any fetch, so the grid stays empty
        // and no Load more button appears.
        if (OrgServiceProvider == null) return;
        _orgService = await OrgServiceProvider;
        Console.WriteLine("button Clicked");
        _loading = true;

        // Resetting to page 1 makes the first request start from the beginning even if PageNum was
        // changed before.
        _jobInstancesQuery.PageNum = 1;
        jobInstances.Clear();

        Console.WriteLine("Mrthod hit");

        // The first load replaces the list; later pages are appended by Load more.
        jobInstances = await GetJobInstanceItems();
        // _loading is cleared here as well, because GetJobInstanceItems leaves it true when its
        // call throws.
        _loading = false;
        StateHasChanged();
    }
    
    /// <summary>
    /// Fetches one page for the current _jobInstancesQuery and returns it as a new list without
    /// touching jobInstances, so each caller decides whether to replace or append. On an exception
    /// it writes the message to the console and returns whatever rows were collected, which may be
    /// none.
    /// </summary>
    private async Task<List<ReplicationJobInstancesViewModel>> GetJobInstanceItems()
    {
        List<ReplicationJobInstancesViewModel> jobInstanceList = new List<ReplicationJobInstancesViewModel>();
        
        try
        {
            Console.WriteLine("Mrthod start");
            _loading = true;
            var queryResult = await AlsalioPortalService.Api.Core.ReplicationJobNode.GetReplicationJobInstances(_jobInstancesQuery);
            _totalPage = queryResult.TotalPages;
            _currentPage = queryResult.PageNum;
            // Example: TotalPages 3 and PageNum 1 gives true. After page 3 is loaded, 3 > 3 is
            // false and the button is hidden.
            _showLoadMore = _totalPage > _currentPage;
            foreach (var item in queryResult.Items)
            {
                // Each item is cast on its own. If a cast throws, control moves to the catch and
                // the rest of that page is dropped.
                jobInstanceList.Add((ReplicationJobInstancesViewModel)item);
            }

            _loading = false;
            // Re-rendering here hides the progress bar as soon as the data arrives, before the
            // caller assigns the rows.
            StateHasChanged();
            Console.WriteLine("Mrthod end");
            
        }
        catch (Exception exception)
        {

            Console.WriteLine("Method Exception");
            Console.WriteLine(exception.Message);
            
        }

        return jobInstanceList;
    }
    /// <summary>
    /// Builds inline CSS for each Status cell. Checks run in the order success, failed, running,
    /// and the first flag that is true wins; a row with none of them set gets a white background.
    /// Example: IsSuccess false and IsFailed true gives the error-lighten background.
    /// </summary>
    private Func<ReplicationJobInstancesViewModel, string> StatusCellStyleFunction
    {
        get
        {
            return x =>
            {
                string style = "";
                if (x.IsSuccess)
                {
                    style += "background-color:var(--mud-palette-success-lighten);color:white";
                }
                else if (x.IsFailed)
                {
                    style += "background-color:var(--mud-palette-error-lighten);color:white";
                }
                else if (x.IsRunning)
                {
                    style += "background-color:var(--mud-palette-info-lighten);color:white";
                }
                else
                {
                    style += "background-color:White";
                }

                return style;
            };
        }
    }
    
    /// <summary>
    /// Passes the clicked id as the dialog's InstanceId parameter. The dialog is shown without
    /// awaiting its result, so nothing here reacts when it closes.
    /// </summary>
    private void OpenDialog(string instance)
    {
        var parameters = new DialogParameters<ReplicationJobDetail>
        {
            { x => x.InstanceId, instance }
        };
        var options = new DialogOptions()
        {
            MaxWidth = MaxWidth.Medium,
            FullWidth = true,
            Position = DialogPosition.TopCenter,
            CloseButton = true
        };
        DialogService.Show<ReplicationJobDetail>("Job Details", parameters, options);
    }

    /// <summary>
    /// Sequence numbers are fixed literals so Blazor can match frames between renders. The wrapper
    /// div is always 4px high whether or not the progress bar is inside, so the grid does not move
    /// when loading starts or stops.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "height: 4px");
        if (_loading)
        {
            builder.OpenComponent<MudProgressLinear>(2);
            builder.AddComponentParameter(3, "Color", Color.Primary);
            builder.AddComponentParameter(4, "Indeterminate", true);
            builder.CloseComponent();
        }
        builder.CloseElement();

        builder.OpenComponent<AlsalioDataGrid<ReplicationJobInstancesViewModel>>(5);
        builder.AddComponentParameter(6, "Items", jobInstances);
        builder.AddComponentParameter(7, "Selection", false);
        builder.AddComponentParameter(8, "Groupable", true);
        builder.AddComponentParameter(9, "FixedHeader", true);
        builder.AddComponentParameter(10, "Height", "650px");
        builder.AddComponentParameter(11, "RowsPerPage", 100);
        // The columns are passed as a RenderFragment with their own builder, and their sequence
        // numbers only need to stay stable within that fragment.
        builder.AddAttribute(12, "AlsalioDataGridColumnTemplate", (RenderFragment)(columns =>
        {
            columns.OpenComponent<PropertyColumn<ReplicationJobInstancesViewModel, string>>(13);
            columns.AddComponentParameter(14, "Property",
                (Expression<Func<ReplicationJobInstancesViewModel, string>>)(x => x.JobName.ToString()));
            columns.AddComponentParameter(15, "Title", "Job Name");
            columns.AddComponentParameter(16, "Groupable", true);
            columns.AddComponentParameter(17, "Grouping", true);
            // The group header shows the JobName key followed by one chip per status count.
            // Example: a group of 5 rows with 3 successes and 2 failures shows "Ok 3" and "Failed
            // 2", and no Running chip, because AddStatusChip skips zero counts.
            columns.AddAttribute(18, "GroupTemplate", (RenderFragment<GroupDefinition<ReplicationJobInstancesViewModel>>)(context => group =>
            {
                group.OpenElement(19, "span");
                group.AddAttribute(20, "style", "font-weight:bold");
                group.AddMarkupContent(21, "Group: ");
                group.AddContent(22, context.Grouping.Key);
                AddStatusChip(group, 23, context.Grouping.Count(x => x.IsSuccess), Color.Success, "Ok ");
                AddStatusChip(group, 24, context.Grouping.Count(x => x.IsFailed), Color.Error, "Failed ");
                AddStatusChip(group, 25, context.Grouping.Count(x => x.IsRunning), Color.Info, "Running ");
                group.CloseElement();
            }));
            columns.CloseComponent();

            columns.OpenComponent<TemplateColumn<ReplicationJobInstancesViewModel>>(26);
            columns.AddComponentParameter(27, "Title", "Job InstanceId");
            columns.AddAttribute(28, "CellTemplate", (RenderFragment<CellContext<ReplicationJobInstancesViewModel>>)(context => cell =>
            {
                cell.OpenComponent<MudLink>(29);
                // The lambda captures this cell's context.Item, so each link opens the dialog for
                // its own row.
                cell.AddComponentParameter(30, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OpenDialog(context.Item.JobInstanceId)));
                cell.AddAttribute(31, "ChildContent", (RenderFragment)(link =>
                {
                    link.AddContent(32, context.Item.JobInstanceId);
                }));
                cell.CloseComponent();
            }));
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<ReplicationJobInstancesViewModel, DateTime?>>(33);
            columns.AddComponentParameter(34, "Property",
                (Expression<Func<ReplicationJobInstancesViewModel, DateTime?>>)(x => x.Created));
            columns.AddComponentParameter(35, "Title", "Created(AEST)");
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<ReplicationJobInstancesViewModel, DateTime?>>(36);
            columns.AddComponentParameter(37, "Property",
                (Expression<Func<ReplicationJobInstancesViewModel, DateTime?>>)(x => x.LastUpdated));
            columns.AddComponentParameter(38, "Title", "LastUpdated(AEST)");
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<ReplicationJobInstancesViewModel, string>>(39);
            columns.AddComponentParameter(40, "Property",
                (Expression<Func<ReplicationJobInstancesViewModel, string>>)(x => x.Status));
            columns.AddComponentParameter(41, "Title", "Status");
            // Colours each Status cell with the per-row style from StatusCellStyleFunction.
            columns.AddComponentParameter(42, "CellStyleFunc", StatusCellStyleFunction);
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<ReplicationJobInstancesViewModel, double>>(43);
            columns.AddComponentParameter(44, "Property",
                (Expression<Func<ReplicationJobInstancesViewModel, double>>)(x => x.Duration));
            columns.AddComponentParameter(45, "Title", "Duration(In seconds)");
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<ReplicationJobInstancesViewModel, string>>(46);
            columns.AddComponentParameter(47, "Property",
                (Expression<Func<ReplicationJobInstancesViewModel, string>>)(x => x.ParentName.ToString()));
            columns.AddComponentParameter(48, "Title", "ParentName");
            columns.CloseComponent();

            columns.OpenComponent<PropertyColumn<ReplicationJobInstancesViewModel, string>>(49);
            columns.AddComponentParameter(50, "Property",
                (Expression<Func<ReplicationJobInstancesViewModel, string>>)(x => x.ParentInstanceId.ToString()));
            columns.AddComponentParameter(51, "Title", "Parent InstanceId");
            columns.CloseComponent();
        }));
        builder.CloseComponent();

        // Rendered only while the last response reported more pages than the one just loaded.
        if (_showLoadMore)
        {
            builder.OpenComponent<MudButton>(52);
            builder.AddComponentParameter(53, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadMore));
            builder.AddAttribute(54, "ChildContent", (RenderFragment)(b => b.AddContent(55, "Load more")));
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// The next page number comes from the page the server last returned, not from the stored
    /// query. Example: _currentPage 2 requests page 3. The new rows are then appended to the rows
    /// already shown.
    /// </summary>
    private async Task LoadMore()
    {
        _jobInstancesQuery.PageNum = _currentPage + 1;
        var more = await GetJobInstanceItems();
        // Concat followed by ToList creates a new list, so the grid's Items parameter receives a
        // new reference that includes the appended rows.
        jobInstances = jobInstances.Concat(more).ToList();
        _loading = false;
        StateHasChanged();
    }

    /// <summary>
    /// Adds a small filled chip showing label and count, or nothing when count is zero. The region
    /// is opened even for a zero count, so the three callers keep a consistent frame structure and
    /// can reuse sequence numbers 0 to 6 inside it.
    /// </summary>
    private static void AddStatusChip(RenderTreeBuilder builder, int sequence, int count, Color color, string label)
    {
        builder.OpenRegion(sequence);
        if (count > 0)
        {
            builder.OpenComponent<MudChip<string>>(0);
            builder.AddComponentParameter(1, "Variant", Variant.Filled);
            builder.AddComponentParameter(2, "Color", color);
            builder.AddComponentParameter(3, "Size", Size.Small);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(chip =>
            {
                chip.AddContent(5, label);
                // The label and the count render next to each other, for example "Running " and 4
                // display as "Running 4".
                chip.AddContent(6, count);
            }));
            builder.CloseComponent();
        }
        builder.CloseRegion();
    }
}
