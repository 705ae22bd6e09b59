/*
 * Admin-only page that lists organisations in a server-paged MudBlazor grid. On initialization it
 * builds a single parameter object that connects the grid's data, create, detail, delete, export
 * and two custom-button callbacks to this page's methods. The grid calls GetTableDataAsync with
 * its table state and filter items, which queries the org service and maps the results to view
 * models. Create and detail navigate to org routes, and after each render other than the first the
 * breadcrumb is reset and hidden.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.JSInterop;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.Pages.Admin.Orgs;

[Layout(typeof(MainLayout))]
[Route("/Orgs/Orgs")]
[Authorize]
[Authorize(Roles = "AlsalioAdmin")]
public partial class Orgs : MenuPageComponentBase
{
    /// <summary>
    /// Set once in OnInitializedAsync; the null-forgiving initializer relies on that running before
    /// anything reads the field.
    /// </summary>
    private AlsalioGridPageParameters<OrgViewModel> _gridPageParameters = null!;

    protected override Task OnInitializedAsync()
    {
        _gridPageParameters = new AlsalioGridPageParameters<OrgViewModel>()
        {
            ServerDataApiAsync = GetTableDataAsync,
            CreateAsync = GoToCreate,
            DetailAsync = GoToDetails,
            DeleteAsync = GoToDelete,
            ExportAsync = GoToExport,

            CustomButton01Text = "Custom 01",
            CustomButton01Async = CustomButton01Async,

            CustomButton02Text = "Custom 02",
            CustomButton02Async = CustomButton02Async
        };

        return base.OnInitializedAsync();
    }

    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        // Runs on every render except the first, so the breadcrumb trail is rebuilt on each
        // re-render, with the Home link pointing at the notifier's current org code.
        if (firstRender is false)
        {
            AppNotifier?.UpdateBreadcrumb(new List<BreadcrumbItem>
            {
                new("Home", $"/Org/{AppNotifier?.CurrentOrgCode}/Home", disabled: false),
                new("Admin", null, disabled: true),
                new("Orgs", null, disabled: true)
            });

            AppNotifier?.SetBreadcrumbVisibility(false);
        }
        return base.OnAfterRenderAsync(firstRender);
    }
    
    private async Task<TableData<OrgViewModel>> GetTableDataAsync(TableState state, List<AlsalioGridPageFilterItemViewModel> filterItems)
    {
        // Filter items and table state (paging and sorting) are turned into one query DTO, and the
        // null-forgiving operator assumes that conversion returns a value.
        var response = await PortalService!
            .Org.ListAsync(ClientOrgDtoExtension.ToOrgQueryDto(filterItems, state)!);

        var orgs = response.Items.Select(o => o.ToOrgViewModel()).ToList();
        
        // A re-render is requested only when the returned page holds at least one org; an empty
        // result skips it.
        if (orgs.Any())
            StateHasChanged();

        // TotalItems is the server's full count, not the page size, so the grid can work out
        // paging: 45 total at 10 per page gives 5 pages.
        return new TableData<OrgViewModel>
        {
            Items = orgs,
            TotalItems = response.TotalCount
        };
    }

    private Task GoToCreate(OrgViewModel org)
    {
        NavManager?.NavigateTo("/Orgs/Org/Create", false);
        return Task.CompletedTask;
    }

    private Task GoToDetails(OrgViewModel org)
    {
        // The details route is keyed by the row's OrgId, and passing false for forceLoad keeps
        // navigation client-side instead of reloading the page.
        NavManager?.NavigateTo($"/Orgs/Org/{org.OrgId}", false);
        return Task.CompletedTask;
    }

    private Task GoToDelete(OrgViewModel org)
    {
        return Task.CompletedTask;
    }

    private Task GoToExport(List<AlsalioGridPageFilterItemViewModel> filterItems)
    {
        return Task.CompletedTask;
    }

    private Task CustomButton01Async(OrgViewModel org)
    {
        return Task.CompletedTask;
    }

    private Task CustomButton02Async(OrgViewModel org)
    {
        return Task.CompletedTask;
    }
}
