/*
 * A hand-built Blazor dialog, with no markup file, in which a user marks each counter offer of a
 * nomination as Accept or Reject and then submits the choices. On initialization it awaits the
 * cascaded OrgService and copies each incoming NominationOfferItemDto into a local
 * ProcessOfferItem row, and the data grid edits those rows. The Submit button stays disabled while
 * any row is still Unset. Submit copies the row statuses back onto OfferItems by OfferId, sends
 * them to the nomination API, hands the returned DTO to NominationDtoChanged, and then takes the
 * returned offer items as OfferItems.
 */
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Trader.Nominations;
[Authorize]
public class
    ActionOfferNomination : ComponentBase
{
    /// <summary>
    /// These strings serve both as the select values and as the values compared in AllowSubmit and
    /// Submit, so renaming one changes which rows count as accepted or unset.
    /// </summary>
    private const string Reject = "Reject";
    private const string Accept = "Accept";
    private const string Unset = "Unset";

    /// <summary>
    /// Resolved once in OnInitializedAsync by awaiting OrgServiceProvider; Submit uses it to reach
    /// the nomination API.
    /// </summary>
    private OrgService _orgService = null!;

    private AlsalioProcessButton _saveButtonRef = null!;

    [Inject] protected IDialogService Dialog { get; set; } = null!;

    [CascadingParameter] public Task<OrgService> OrgServiceProvider { get; set; } = default!;

    [Parameter] public string NominationNumber { get; set; } = string.Empty;

    [Parameter] public List<NominationOfferItemDto> OfferItems { get; set; } = new();

    /// <summary>
    /// Called after a successful submit with the DTO the API returned, so the parent can take up
    /// the new nomination state.
    /// </summary>
    [Parameter] public Action<ContractNominationDataDto>? NominationDtoChanged { get; set; }

    /// <summary>
    /// True when no row is Unset. On an empty list All returns true, so the button is enabled when
    /// there are no rows.
    /// </summary>
    private bool AllowSubmit => _counterOfferItems.All(it => it.Status != Unset);

    /// <summary>
    /// Sequence numbers are fixed constants so the renderer's diff can match frames between
    /// renders. The style block is emitted after the dialog and shrinks the labels of MudBlazor
    /// input controls.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddComponentParameter(1, "Style", "min-width:900px; min-height: 480px;");
        builder.AddComponentParameter(2, "DialogContent", (RenderFragment)BuildDialogContent);
        builder.AddComponentParameter(3, "DialogActions", (RenderFragment)BuildDialogActions);
        builder.CloseComponent();
        builder.AddMarkupContent(4,
            "<style>\r\n    .mud-input-control > .mud-input-control-input-container > .mud-input-label-inputcontrol {\r\n        font-size: 0.8rem;\r\n    }\r\n</style>");
    }

    /// <summary>
    /// The content is two stacked grids: the title row first, then the offer table.
    /// </summary>
    private void BuildDialogContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Class", "pa-5");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(paperBuilder =>
        {
            paperBuilder.OpenComponent<MudGrid>(0);
            paperBuilder.AddComponentParameter(1, "Spacing", 3);
            paperBuilder.AddComponentParameter(2, "Class", "gap-0");
            paperBuilder.AddComponentParameter(3, "ChildContent", (RenderFragment)BuildTitle);
            paperBuilder.CloseComponent();

            paperBuilder.OpenComponent<MudGrid>(4);
            paperBuilder.AddComponentParameter(5, "Class", "pa-5");
            paperBuilder.AddComponentParameter(6, "ChildContent", (RenderFragment)BuildOfferGrid);
            paperBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildTitle(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Style", "width:100%");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(titleBuilder =>
        {
            titleBuilder.OpenElement(0, "div");
            titleBuilder.AddAttribute(1, "style", "display: flex; align-items: center");
            titleBuilder.OpenComponent<AlsalioText>(2);
            titleBuilder.AddComponentParameter(3, "Class", "pa-0");
            titleBuilder.AddComponentParameter(4, "Typo", Typo.h6);
            titleBuilder.AddComponentParameter(5, "FontWeight", TextFontWeight.Bold);
            titleBuilder.AddComponentParameter(6, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(0, "Process Counter Offer Nomination - " + NominationNumber)));
            titleBuilder.CloseComponent();
            titleBuilder.CloseElement();

            titleBuilder.OpenComponent<MudDivider>(7);
            titleBuilder.AddComponentParameter(8, "Vertical", false);
            titleBuilder.AddComponentParameter(9, "Class", "mb-4");
            titleBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The grid is bound to the local _counterOfferItems rows rather than OfferItems, so status
    /// edits stay local until Submit copies them back.
    /// </summary>
    private void BuildOfferGrid(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudStack>(0);
        builder.AddComponentParameter(1, "Style", "width:100%");
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(stackBuilder =>
        {
            stackBuilder.OpenComponent<AlsalioDataGrid<ProcessOfferItem>>(0);
            stackBuilder.AddComponentParameter(1, "RowsPerPage", 5);
            stackBuilder.AddComponentParameter(2, "Selection", false);
            stackBuilder.AddComponentParameter(3, "ReadOnly", false);
            stackBuilder.AddComponentParameter(4, "EditMode", DataGridEditMode.Form);
            stackBuilder.AddComponentParameter(5, "Items", _counterOfferItems);
            stackBuilder.AddComponentParameter(6, "AlsalioDataGridColumnTemplate", (RenderFragment)BuildColumns);
            stackBuilder.CloseComponent();

            stackBuilder.OpenComponent<AlsalioText>(7);
            stackBuilder.AddComponentParameter(8, "ChildContent", (RenderFragment)(textBuilder =>
                textBuilder.AddContent(0, "Please set all statuses before submitting!")));
            stackBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Volume, price and creator are shown read-only; Status is the only editable column and uses
    /// the custom select from BuildStatusEditor.
    /// </summary>
    private void BuildColumns(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PropertyColumn<ProcessOfferItem, int>>(0);
        builder.AddComponentParameter(1, "Property", (Expression<Func<ProcessOfferItem, int>>)(x => x.OfferVolume));
        builder.AddComponentParameter(2, "Title", "Counter Offer Volume");
        builder.AddComponentParameter(3, "Editable", false);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<ProcessOfferItem, decimal>>(4);
        builder.AddComponentParameter(5, "Property", (Expression<Func<ProcessOfferItem, decimal>>)(x => x.OfferPrice));
        builder.AddComponentParameter(6, "Title", "Counter Offer Price");
        builder.AddComponentParameter(7, "Editable", false);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<ProcessOfferItem, string>>(8);
        builder.AddComponentParameter(9, "Property", (Expression<Func<ProcessOfferItem, string>>)(x => x.CreatedName));
        builder.AddComponentParameter(10, "Title", "Created Name");
        builder.AddComponentParameter(11, "Editable", false);
        builder.CloseComponent();

        builder.OpenComponent<PropertyColumn<ProcessOfferItem, string>>(12);
        builder.AddComponentParameter(13, "Property", (Expression<Func<ProcessOfferItem, string>>)(x => x.Status!));
        builder.AddComponentParameter(14, "Title", "Status");
        builder.AddComponentParameter(15, "Editable", true);
        builder.AddComponentParameter(16, "EditTemplate", (RenderFragment<CellContext<ProcessOfferItem>>)BuildStatusEditor);
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds one select per edited cell. The ValueChanged callback writes the choice straight into
    /// the row's Status, and because the callback is created with this as receiver the dialog
    /// re-renders afterwards. AllowSubmit is then re-evaluated, so setting the last Unset row to
    /// Accept enables Submit.
    /// </summary>
    private RenderFragment BuildStatusEditor(CellContext<ProcessOfferItem> context) => builder =>
    {
        builder.OpenComponent<MudSelect<string>>(0);
        builder.AddComponentParameter(1, "Value", context.Item.Status);
        builder.AddComponentParameter(2, "ValueChanged",
            EventCallback.Factory.Create<string>(this, value => context.Item.Status = value));
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(selectBuilder =>
        {
            // Unset is a selectable option labelled "Please Select", so a row can be put back into
            // the state that blocks submitting.
            AddStatusOption(selectBuilder, 0, Unset, "Please Select");
            AddStatusOption(selectBuilder, 1, Accept, Accept);
            AddStatusOption(selectBuilder, 2, Reject, Reject);
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// OpenRegion gives each option its own sequence scope, so every option can use sequences 0 to
    /// 2 inside without clashing with its siblings.
    /// </summary>
    private static void AddStatusOption(RenderTreeBuilder builder, int sequence, string value, string text)
    {
        builder.OpenRegion(sequence);
        builder.OpenComponent<MudSelectItem<string>>(0);
        builder.AddComponentParameter(1, "Value", value);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(0, text)));
        builder.CloseComponent();
        builder.CloseRegion();
    }

    /// <summary>
    /// Disabled is computed from AllowSubmit at render time, which is why each status change must
    /// trigger a re-render.
    /// </summary>
    private void BuildDialogActions(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Class", "pa-5");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(actionBuilder =>
        {
            actionBuilder.OpenComponent<AlsalioProcessButton>(0);
            actionBuilder.AddComponentParameter(1, "ExceptionDetail", false);
            actionBuilder.AddComponentParameter(2, "Disabled", !AllowSubmit);
            actionBuilder.AddComponentParameter(3, "Text", "Submit");
            actionBuilder.AddComponentParameter(4, "Color", Color.Primary);
            actionBuilder.AddComponentParameter(5, "OnClick", new Func<Task<bool>>(Submit));
            actionBuilder.AddComponentParameter(6, "Success", "Saved successfully");
            // Keeps a reference to the rendered button instance, updated whenever the component is
            // rendered.
            actionBuilder.AddComponentReferenceCapture(7, value => _saveButtonRef = (AlsalioProcessButton)value);
            actionBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await base.OnInitializedAsync();
        // With no cascaded provider the method stops early, so no rows are built and _orgService
        // is never assigned.
        if (OrgServiceProvider == null)
        {
            return;
        }

        _orgService = await OrgServiceProvider;

        // A null or empty OfferItems list leaves the grid with no rows.
        if (OfferItems is { Count: > 0 })
        {
            foreach (var item in OfferItems)
            {
                // Missing volume or price becomes 0 through GetValueOrDefault. Accepted maps null
                // to Unset, true to Accept and false to Reject.
                var statusItem = new ProcessOfferItem()
                {
                    OfferVolume = item.OfferVolume.GetValueOrDefault(), OfferPrice = item.OfferPrice.GetValueOrDefault(),
                    OfferId = item.OfferId, CreatedName = item.CreatedName,
                    Status = !item.Accepted.HasValue ? Unset : item.Accepted.Value ? Accept : Reject
                };
                _counterOfferItems.Add(statusItem);
            }
        }
    }

    /// <summary>
    /// One row per offer item. OfferId is the key that Submit uses to find a row's chosen status.
    /// </summary>
    private readonly List<ProcessOfferItem> _counterOfferItems = new();

    private async Task<bool> Submit()
    {
        // Each offer takes the status of the first row with the same OfferId, and First throws if
        // no row matches. Only Accept gives true, so Reject and Unset both give false; for
        // example, rows Accept and Reject give Accepted true and false.
        OfferItems.ForEach(it =>
        {
            it.Accepted = _counterOfferItems.First(item => item.OfferId == it.OfferId).Status == Accept;
        });
        // The Accepted values were just set on the OfferItems objects themselves, and that same
        // list is what is sent to the API.
        var nominationDto = await _orgService.Api.ContractNomination[NominationNumber].AcceptNominationOfferAsync(OfferItems);
        NominationDtoChanged?.Invoke(nominationDto);
        // OfferItems now holds the returned items, but _counterOfferItems is not rebuilt, so the
        // grid keeps showing the local rows.
        OfferItems = nominationDto.NominationOfferItems;
        StateHasChanged();
        // Returning true tells the process button that the action completed.
        return true;
    }

    /// <summary>
    /// Row model for the grid. Status holds one of the three status constants, set from Accepted
    /// when the row is built and changed by the select editor.
    /// </summary>
    public class ProcessOfferItem
    {
        public int OfferVolume { get; set; }
        public decimal OfferPrice { get; set; }
        public string CreatedName { get; set; } = null!;
        public string? Status { get; set; }
        public int OfferId { get; set; }
    }
}
