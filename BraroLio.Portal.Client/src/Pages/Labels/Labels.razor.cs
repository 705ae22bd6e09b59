/*
 * Lists, creates, edits and deletes the labels of one entity type within an organisation, in a
 * server-paged grid. Initialisation awaits the cascaded org service, builds breadcrumbs, hands the
 * grid GetTableDataAsync as its data callback and reads the create, update and delete permissions.
 * Create, update and delete each ask for confirmation first. They then call the label API keyed by
 * EntityType, and by label name for update and delete. On success they show a snackbar and reload
 * the grid. Editing opens a dialog whose submit handler is UpdateLabel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Logging;
using MudBlazor;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Models.Label;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.Extensions;
namespace BraroLio.Portal.Client.Pages.Labels;

[Authorize]
[Layout(typeof(MainLayout))]
[Route("/Org/{OrgCode}/Labels/{EntityType}")]
public partial class Labels : ComponentBase
{
    /// <summary>
    /// Toggle button caption; _toggleNewLabelForm swaps it between "New Label" and "Back".
    /// </summary>
    private string _newButtonText = "New Label";
    private bool _newLabel;
    private bool _canEditLabel;
    private bool _canDeleteLabel;
    private bool _canCreateLabel;
    /// <summary>
    /// Stays null until OnInitializedAsync gets an org service, so the grid has no data callback
    /// before then.
    /// </summary>
    private AlsalioGridPageParameters<LabelViewModel>? _gridPageParameters;
    /// <summary>
    /// Grid reference used to reload after a change; the null-conditional calls skip the reload if
    /// it was never bound.
    /// </summary>
    private AlsalioGridPage<LabelViewModel>? _alsalioGridPage;

    private List<BreadcrumbItem> _breadcrumbs { get; set; } = [];
    [Inject] protected NavigationManager NavManager { get; set; } = null!;
    [Inject] private AlsalioPortalService PortalService { get; set; } = null!;
     [CascadingParameter] public Task<OrgService> OrgServiceProvider { get; set; } = null!;
    [CascadingParameter] public ClientConfig ClientConfig { get; set; } = null!;
    [Inject] public ISnackbar SnackBar { get; set; } = null!;
    [Inject] public IDialogService? Dialog { get; set; }
    [Parameter] public string? EntityType { get; set; }
    [Parameter] public required string OrgCode { get; set; }
    /// <summary>
    /// Passed to the edit dialog as its ColorOptions.
    /// </summary>
    protected string[] _colorArray => ClientConfig.ComponentColorPalette;

    private OrgService? _orgService;

    protected override async Task OnInitializedAsync()
    {
        // If the provider is missing or resolves to null, initialisation stops here: no
        // breadcrumbs, no grid parameters, and all three permission flags stay false.
        if(OrgServiceProvider == null)
        {
            return;
        }

        _orgService = await OrgServiceProvider;
        if (_orgService == null)
        {
            return;
        }

        // The middle crumb pluralises by appending "s", so EntityType "Account" gives text
        // "Accounts" linking to "/Org/ABC/Accounts"; a blank EntityType gives empty text but the
        // link is still built.
        _breadcrumbs = [
            new BreadcrumbItem("Home", $"/Org/{OrgCode}/Home"),
            new BreadcrumbItem(string.IsNullOrWhiteSpace(EntityType)?string.Empty:EntityType+"s", $"/Org/{OrgCode}/{EntityType}s"),
            new BreadcrumbItem("Labels", null, disabled:true)
        ];

        _gridPageParameters = new AlsalioGridPageParameters<LabelViewModel>
        {
            ServerDataApiAsync = GetTableDataAsync
        };

        // The three checks use the same resource path and run one after another.
        _canEditLabel =  await _orgService.AllowedAccess("/org/label", Permission.Update);
        _canDeleteLabel = await _orgService.AllowedAccess("/org/label", Permission.Delete);
        _canCreateLabel = await _orgService.AllowedAccess("/org/label", Permission.Create);

        await base.OnInitializedAsync();
    }

    private async Task<TableData<LabelViewModel>> GetTableDataAsync(TableState state, List<AlsalioGridPageFilterItemViewModel> filterItems)
    {
        // This function is called by the data grid to retrieve data.
        // We need to pass this to the API so it can retrieve the correct
        // page of data from the server.

        if (OrgCode == null || _orgService == null)
        {
            return new TableData<LabelViewModel>();
        }


        // Combines the grid's paging and sorting state with the filter items into one query
        // object.
        var query = filterItems.ToLabelQueryDto(state);

        // A null EntityType is sent as an empty key.
        var list = await _orgService.Api.Label[EntityType??""].ListAsync(query);
        var result = list.Items.Select(r => r.ToLabelViewModel()).ToList();
        if (result.Any())
        {
            // Triggers a re-render only when the page returned rows.
            StateHasChanged();
        }

        // TotalItems is the server's total count, not this page's size, so the grid can work out
        // the page count.
        return new TableData<LabelViewModel>
        {
            Items = result,
            TotalItems = list.TotalCount
        };
    }

    private void _toggleNewLabelForm()
    {
        _newLabel = !_newLabel;
        if (_newLabel)
        {
            _newButtonText = "Back";
        }
        else
        {
            _newButtonText = "New Label";
        }

        StateHasChanged();
    }


    private void SetDialog(LabelViewModel labelViewModel)
    {
        var parameters = new DialogParameters();
        parameters.Add("SelectedLabel", labelViewModel);
        // The dialog calls back into UpdateLabel with the edited DTO and the label name, and the
        // returned bool reports whether the save succeeded.
        parameters.Add("HandleSubmit", new Func<LabelUpdateDto, string, Task<bool>>(UpdateLabel));
        parameters.Add("ColorOptions", _colorArray);
        OpenDialog(parameters);
    }

    private void OpenDialog(DialogParameters parameters)
    {
        DialogOptions options = new DialogOptions { CloseOnEscapeKey = true };
        // Does nothing if no dialog service was injected.
        Dialog?.Show<EditLabelDialog>("Edit Label", parameters, options);
    }

    private async Task<bool> CreateLabel(LabelCreateDto createDto)
    {
        try
        {
            // Declining returns false without calling the API.
            var confirmed = await Dialog.ConfirmCreate();

            if (confirmed)
            {
                if (_orgService == null)
                {
                    return false;
                }

                var label = await _orgService.Api.Label[EntityType??string.Empty].CreateAsync(createDto);
                
                // A positive LabelID counts as success. Otherwise the throw lands in the catch
                // below, which shows the message in an error snackbar and returns false.
                if (label.LabelID > 0)
                {
                    SnackBar?.ShowSnackBarSuccess("Label Created Successfully!");
                    _alsalioGridPage?.ReloadGrid();
                    return true;
                }
                else
                {
                    throw new InvalidOperationException("Failed to create the label");
                }
            }
        }
        catch (Exception ex)
        {
            // API failures end up here too, with their own message shown.
            SnackBar?.ShowSnackBarError(ex.Message);
        }

        return false;
    }

    private async Task<bool> UpdateLabel(LabelUpdateDto updateDto, string labelName)
    {
        try
        {
            var confirmed = await Dialog.ConfirmUpdate();

            if (confirmed)
            {
                if (_orgService == null)
                {
                    return false;
                }
                // The label is addressed by its name in the route, separately from the update DTO.
                LabelDataDto label = await _orgService.Api.Label[EntityType??""][labelName].UpdateAsync(updateDto);

                // Same success rule as creation: a positive LabelID; anything else is reported
                // through the catch.
                if (label.LabelID > 0)
                {
                    SnackBar?.ShowSnackBarSuccess("Label updated successfully!");
                    _alsalioGridPage?.ReloadGrid();
                    return true;
                }
                else
                {
                    throw new InvalidOperationException("Failed to update the label");
                }
            }
        }
        catch (Exception ex)
        {
            SnackBar?.ShowSnackBarError(ex.Message);
        }

        return false;
    }

    private async Task DeleteLabel(LabelViewModel labelToDelete)
    {
        try
        {
            var confirmed = await Dialog.ConfirmDelete();

            if (confirmed)
            {
                if (_orgService == null)
                {
                    return;
                }

                // The grid reloads before the success message appears.
                await _orgService.Api.Label[EntityType??""][labelToDelete.LabelName].DeleteAsync();
                _alsalioGridPage?.ReloadGrid();
                SnackBar?.ShowSnackBarSuccess("Label deleted Successfully!");
            }
        }
        catch (Exception)
        {
            // Any failure, including from the confirmation step, is shown with this fixed message
            // rather than the exception text.
            SnackBar?.ShowSnackBarError("Failed to delete the label");
        }
    }

    private Task GoToEntityWithLabelQuery(string labelName)
    {
        // Opens the entity list filtered by this label, e.g. "/Org/ABC/Account?Labels=Urgent"; the
        // name is escaped as a query string value.
        NavManager?.NavigateTo($"/Org/{OrgCode}/{EntityType}?Labels={Uri.EscapeDataString(labelName)}");
        // Navigation is synchronous, so the method returns an already completed task.
        return Task.CompletedTask;
    }
}
