/*
 * Shows one invoice's disputes in a card and lets the user approve, reject or cancel the dispute
 * lines they select. Each time parameters are set, the component reloads the invoice's dispute
 * details through the service created from OrgCode in OnInitializedAsync, and writes them back
 * into the DisputeSummary parameter object. Checkbox clicks in the grid update a private selection
 * list and recompute two flags that decide which action buttons the header renders. Each action
 * sends the selected ids to the service and then reloads, which clears the selection; failures are
 * caught and shown as an error message at the top of the card.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using System.Linq.Expressions;
using BraroLio.Common;
using BraroLio.Taldaza.SharedModel.Common;
using BraroLio.Taldaza.SharedModel.Dto;
using MudBlazor;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Enums;
using BraroLio.Taldaza.FrontEnd.Helpers;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Taldaza.FrontEnd.Pages.DisputePage
{
    /// <summary>
    /// Builds its markup in code through BuildRenderTree. The parent supplies OrgCode and a
    /// non-null DisputeSummary whose DisputeDetails is already non-null, because
    /// OnParametersSetAsync counts that list before the first load.
    /// </summary>
    public class DisputeSummaryItem : ComponentBase
    {
        [Inject] private ISnackbar Snackbar { get; set; } = default!;
        [Inject] private ITaldazaServiceFactory TaldazaServiceFactory { get; set; } = default!;
        [Inject] private IDialogService Dialog { get; set; } = default!; // Inject the dialog service

        /// <summary>
        /// Every load and action call goes through this service, so it must exist before
        /// OnParametersSetAsync runs; the Blazor lifecycle ensures that by running
        /// OnInitializedAsync first.
        /// </summary>
        ITaldazaService _taldazaService;
        [Parameter]
        public string OrgCode { get; set; }
       [Parameter]
        public DisputeSummaryDto DisputeSummary { get; set; }

        private MudDataGrid<DisputeDetailItemDto> _dataGrid;
        /// <summary>
        /// Starts true so the first render shows the spinner, not the no-disputes alert, before any
        /// load has finished.
        /// </summary>
        private bool _isLoading { get; set; } = true;
        /// <summary>
        /// _isActionEnabled gates the Approve and Reject buttons and _isCancelEnabled gates Cancel.
        /// Both are recomputed only on checkbox changes and are reset by each load.
        /// </summary>
        private bool _isActionEnabled = false;
        private bool _isCancelEnabled = false;
        private string _errorMessage = string.Empty;
        /// <summary>
        /// Holds the rows the user has ticked, kept here rather than in the grid's own selection.
        /// Checkbox values are read back from it with Contains, so matching depends on the DTO's
        /// equality.
        /// </summary>
        private List<DisputeDetailItemDto> _selectedLineItems = new();

        /// <summary>
        /// SVG markup strings, each passed to a button as its StartIcon.
        /// </summary>
        private const string ApproveIcon = "<path d=\"M0 0h24v24H0V0zm0 0h24v24H0V0z\" fill=\"none\"/><path d=\"M16.59 7.58L10 14.17l-3.59-3.58L5 12l5 5 8-8zM12 2C6.48 2 2 6.48 2 12s4.48 10 10 10 10-4.48 10-10S17.52 2 12 2zm0 18c-4.42 0-8-3.58-8-8s3.58-8 8-8 8 3.58 8 8-3.58 8-8 8z\"/>";
        private const string RejectIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\" x=\"0\"/></g><g><g><rect height=\"20\" transform=\"matrix(0.7075 -0.7067 0.7067 0.7075 -5.6854 13.7194)\" width=\"4\" x=\"11.73\" y=\"3.73\"/><rect height=\"8\" transform=\"matrix(0.707 -0.7072 0.7072 0.707 0.3157 11.246)\" width=\"4\" x=\"11.73\" y=\"1.24\"/><rect height=\"8\" transform=\"matrix(0.7071 -0.7071 0.7071 0.7071 -8.1722 7.7256)\" width=\"4\" x=\"3.24\" y=\"9.73\"/><rect height=\"2\" width=\"12\" x=\"1\" y=\"21\"/></g></g>";
        private const string CancelIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2C6.47 2 2 6.47 2 12s4.47 10 10 10 10-4.47 10-10S17.53 2 12 2zm5 13.59L15.59 17 12 13.41 8.41 17 7 15.59 10.59 12 7 8.41 8.41 7 12 10.59 15.59 7 17 8.41 13.41 12 17 15.59z\"/>";

        protected override Task OnInitializedAsync()
        {
            // Built once, so later changes to OrgCode don't switch the service this instance uses.
            _taldazaService = TaldazaServiceFactory.CreateService(OrgCode);
            return base.OnInitializedAsync();
        }
        protected override async Task OnParametersSetAsync()
        {
            // Counting DisputeDetails here throws if DisputeSummary or its list is null.
            Console.WriteLine($"DisputeSummaryItem: OnParametersSetAsync {DisputeSummary.DisputeDetails.Count()}");
            _isLoading = true;
            // Renders before the await so the spinner shows while the list loads. The second
            // StateHasChanged after the await replaces it with the grid or the empty alert.
            StateHasChanged();
            await LoadDisputes();
            _isLoading = false;
            StateHasChanged();
            await base.OnParametersSetAsync();
        }
        private async Task LoadDisputes()
        {
            // The reloaded rows are new objects that the selection would no longer match, so the
            // selection is cleared and both button flags reset before each load.
            _selectedLineItems.Clear();
            _isActionEnabled = _isCancelEnabled = false;
            try
            {
                // Replaces the list on the shared DTO object the parent passed in. A null Items
                // becomes an empty list, so BuildDisputeList's Any() check shows the no-disputes
                // alert instead of throwing.
                var result = await _taldazaService.Dispute.ListAsync(new DisputeDetailQueryDto() { InvoiceId = DisputeSummary.InvoiceSummaryId });
                DisputeSummary.DisputeDetails = result.Items ?? new List<DisputeDetailItemDto>();
            }
            catch (Exception ex)
            {
                // On failure the previous DisputeDetails stay in place, and the card's error alert
                // shows the message on the next render.
                _errorMessage = ex.Message;
            }
        }

        private bool GetSelectedStatus(DisputeDetailItemDto item)
        {
            // Supplies each checkbox's Value on every render, so a cleared selection unticks every
            // row after a reload.
            return _selectedLineItems.Contains(item);
        }
        private void OnSelectedItemsChanged(DisputeDetailItemDto item, bool isSelected)
        {
            if (isSelected)
            {
                _selectedLineItems.Add(item);
            }
            else
            {
                _selectedLineItems.Remove(item);
            }
            Console.WriteLine($"Selected {_selectedLineItems.Count} items");
            // Approve and Reject need at least one selected row and no selected row that is
            // Approved, Cancelled or Rejected. Cancel needs every selected row to be Cancelled or
            // Raised. For example, two Raised rows enable both flags; one Raised row plus one
            // Approved row enables neither; an empty selection enables neither.
            _isActionEnabled = _selectedLineItems.Any() && !_selectedLineItems.Any(x => (int)x.StatusCode == ((int)eDisputeDetailStatus.Approved) || (int)x.StatusCode == ((int)eDisputeDetailStatus.Cancelled) || (int)x.StatusCode ==  ((int)eDisputeDetailStatus.Rejected));
            _isCancelEnabled = _selectedLineItems.Any() && _selectedLineItems.All(x => (int)x.StatusCode == ((int)eDisputeDetailStatus.Cancelled) || x.StatusCode == eDisputeDetailStatus.Raised);
            // Re-renders so BuildHeader shows or hides the buttons for the new flags.
            StateHasChanged();
        }

        /// <summary>
        /// Deletes the selected dispute lines through the service and then reloads. Because
        /// exceptions are caught, the loading flag is reset and the card re-rendered afterwards on
        /// every path.
        /// </summary>
        private async Task OnCancel()
        {
            _isLoading = true;
            StateHasChanged();
            try
            {
                if (!_selectedLineItems.Any())
                {
                    Snackbar.Add("Please select at least one dispute to cancel", Severity.Error);
                }
                // Only the ids are sent; an empty selection yields an empty list.
                var disputeDetailIds = _selectedLineItems.Select(x => x.DisputeDetailId).ToList() ?? new List<int>();

                await _taldazaService.Dispute.DeleteDisputes(disputeDetailIds);
                // Reloading also clears the selection and both button flags, so the buttons
                // disappear after a successful action.
                await LoadDisputes();
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message ?? "Failed to cancel disputes";
            }
            _isLoading = false;
            StateHasChanged();
        }
        /// <summary>
        /// Follows the same flow as OnCancel, but sets every selected line's status to Approved
        /// through UpdateDisputeDetailStatus.
        /// </summary>
        private async Task OnApprove()
        {
            _isLoading = true;
            StateHasChanged();
            try
            {
                if (!_selectedLineItems.Any())
                {
                    Snackbar.Add("Please select at least one dispute to approve", Severity.Error);
                }
                // Maps each selected id to Approved. Two selected rows with the same
                // DisputeDetailId would make ToDictionary throw, and the catch would turn that
                // into the error message.
                var disputeDetailIds = _selectedLineItems.ToDictionary(x => x.DisputeDetailId, x=>eDisputeDetailStatus.Approved) ?? new Dictionary<int, eDisputeDetailStatus>();

                await _taldazaService.Dispute.UpdateDisputeDetailStatus(disputeDetailIds);
                await LoadDisputes();
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message ?? "Failed to update the status";
            }
            _isLoading = false;
            StateHasChanged();
        }
        /// <summary>
        /// Mirrors OnApprove, sending Rejected for each selected id.
        /// </summary>
        private async Task OnReject()
        {
            _isLoading = true;
            StateHasChanged();
            try
            {
                if (!_selectedLineItems.Any())
                {
                    Snackbar.Add("Please select at least one dispute to approve", Severity.Error);
                }
                // The same duplicate-id rule as in OnApprove applies here.
                var disputeDetailIds = _selectedLineItems.ToDictionary(x => x.DisputeDetailId, x => eDisputeDetailStatus.Rejected) ?? new Dictionary<int, eDisputeDetailStatus>();

                await _taldazaService.Dispute.UpdateDisputeDetailStatus(disputeDetailIds);
                await LoadDisputes();
            }
            catch (Exception ex)
            {
                _errorMessage = ex.Message ?? "Failed to update the status";
            }
            _isLoading = false;
            StateHasChanged();
        }

        /// <summary>
        /// Sequence numbers are fixed literals tied to each source position, so Blazor's diff can
        /// match frames across renders. The conditional error alert has its own numbers, so its
        /// appearing or vanishing doesn't shift the grid's frames.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudCard>(0);
            builder.AddAttribute(1, "Elevation", 1);
            builder.AddAttribute(2, "Class", "pa-2 ma-2");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(card =>
            {
                // The alert stays visible for as long as _errorMessage is non-blank.
                if (!string.IsNullOrWhiteSpace(_errorMessage))
                {
                    card.OpenComponent<AlsalioErrorMessage>(4);
                    card.AddAttribute(5, "Message", _errorMessage);
                    card.CloseComponent();
                }
                card.OpenComponent<MudGrid>(6);
                card.AddAttribute(7, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(8);
                    grid.AddAttribute(9, "xs", 12);
                    grid.AddAttribute(10, "sm", 12);
                    grid.AddAttribute(11, "Class", "pb-0");
                    // The header spans the full row at the xs and sm breakpoints; the list item
                    // below sets no size attributes.
                    grid.AddAttribute(12, "ChildContent", (RenderFragment)BuildHeader);
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(52);
                    grid.AddAttribute(53, "ChildContent", (RenderFragment)BuildDisputeList);
                    grid.CloseComponent();
                }));
                card.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Lays out the invoice link on the left and the action buttons right-aligned beside it.
        /// Each button appears only when its flag, set by OnSelectedItemsChanged, is true.
        /// </summary>
        private void BuildHeader(RenderTreeBuilder builder)
        {
            builder.OpenElement(13, "div");
            builder.AddAttribute(14, "style", "display:flex; flex-direction:row;");
            builder.OpenComponent<MudLink>(15);
            builder.AddAttribute(16, "Style", "min-width:300px;");
            // The link target is built from OrgCode and the invoice number by UrlHelpers.
            builder.AddAttribute(17, "Href", UrlHelpers.GetInvoiceSummaryUrl(OrgCode, DisputeSummary.InvoiceNumber));
            builder.AddAttribute(18, "Typo", Typo.h6);
            builder.AddAttribute(19, "ChildContent", (RenderFragment)(link => link.AddContent(20, "Invoice " + DisputeSummary.InvoiceNumber)));
            builder.CloseComponent();

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "style", "display:flex; flex-direction: row; justify-content:end; width:100%;");
            if (_isActionEnabled)
            {
                builder.OpenComponent<MudButton>(24);
                builder.AddAttribute(25, "Class", "mt-1");
                builder.AddAttribute(26, "Size", Size.Small);
                builder.AddAttribute(27, "Variant", Variant.Outlined);
                // Creating the callback with this as the receiver makes Blazor re-render this
                // component after the handler's task completes.
                builder.AddAttribute(28, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnApprove));
                builder.AddAttribute(29, "StartIcon", ApproveIcon);
                builder.AddAttribute(30, "Color", Color.Success);
                builder.AddAttribute(31, "ChildContent", (RenderFragment)(button => button.AddContent(32, "Approve Dispute(s)")));
                builder.CloseComponent();

                builder.OpenComponent<MudButton>(33);
                builder.AddAttribute(34, "Class", "mt-1 ms-3");
                builder.AddAttribute(35, "Size", Size.Small);
                builder.AddAttribute(36, "Variant", Variant.Outlined);
                builder.AddAttribute(37, "StartIcon", RejectIcon);
                builder.AddAttribute(38, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnReject));
                builder.AddAttribute(39, "Color", Color.Error);
                builder.AddAttribute(40, "ChildContent", (RenderFragment)(button => button.AddContent(41, "Reject Dispute(s)")));
                builder.CloseComponent();
            }
            if (_isCancelEnabled)
            {
                builder.OpenComponent<MudButton>(42);
                builder.AddAttribute(43, "Class", "mt-1 ms-3");
                builder.AddAttribute(44, "Size", Size.Small);
                builder.AddAttribute(45, "Variant", Variant.Outlined);
                builder.AddAttribute(46, "StartIcon", CancelIcon);
                builder.AddAttribute(47, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancel));
                builder.AddAttribute(48, "Color", Color.Error);
                builder.AddAttribute(49, "ChildContent", (RenderFragment)(button => button.AddContent(50, "Cancel Dispute(s)")));
                builder.CloseComponent();
            }
            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Chooses one of three states in order: spinner while loading, info alert when the list is
        /// empty, otherwise the grid. The early returns keep the three branches exclusive.
        /// </summary>
        private void BuildDisputeList(RenderTreeBuilder builder)
        {
            if (_isLoading)
            {
                builder.OpenElement(54, "div");
                builder.AddAttribute(55, "style", "display:flex; flex-direction:row;");
                builder.AddAttribute(56, "class", "pa-3");
                builder.OpenComponent<MudText>(57);
                builder.AddAttribute(58, "Typo", Typo.caption);
                builder.AddAttribute(59, "ChildContent", (RenderFragment)(text => text.AddContent(60, "Loading Disputes...")));
                builder.CloseComponent();
                builder.OpenComponent<MudProgressCircular>(62);
                builder.AddAttribute(63, "Indeterminate", true);
                builder.AddAttribute(64, "Size", Size.Small);
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }
            if (!DisputeSummary.DisputeDetails.Any())
            {
                builder.OpenComponent<MudAlert>(65);
                builder.AddAttribute(66, "Severity", Severity.Info);
                builder.AddAttribute(67, "ChildContent", (RenderFragment)(alert => alert.AddContent(68, "No disputes found for this invoice")));
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudDataGrid<DisputeDetailItemDto>>(69);
            // The cast matches the grid's Items parameter type.
            builder.AddAttribute(70, "Items", (IEnumerable<DisputeDetailItemDto>)DisputeSummary.DisputeDetails);
            builder.AddAttribute(71, "MultiSelection", true);
            builder.AddAttribute(72, "Elevation", 0);
            builder.AddAttribute(73, "Dense", true);
            // Shows up to 100 rows per page, virtualized inside a box capped at 30% of the
            // viewport height.
            builder.AddAttribute(74, "RowsPerPage", 100);
            builder.AddAttribute(75, "Virtualize", true);
            builder.AddAttribute(76, "Style", "max-height:30vh;");
            builder.AddAttribute(77, "Columns", (RenderFragment)(columns =>
            {
                columns.OpenComponent<TemplateColumn<DisputeDetailItemDto>>(78);
                columns.AddAttribute(79, "Sortable", (bool?)false);
                columns.AddAttribute(80, "Filterable", (bool?)false);
                columns.AddAttribute(81, "CellTemplate", (RenderFragment<CellContext<DisputeDetailItemDto>>)(context => cell =>
                {
                    cell.OpenComponent<MudCheckBox<bool>>(82);
                    // Lines that are Cancelled, Approved or Rejected can't be ticked, which
                    // matches the rule OnSelectedItemsChanged uses to enable Approve and Reject.
                    cell.AddAttribute(83, "Disabled", (int)context.Item.StatusCode == (int)eDisputeDetailStatus.Cancelled || (int)context.Item.StatusCode == (int)eDisputeDetailStatus.Approved || (int)context.Item.StatusCode == (int)eDisputeDetailStatus.Rejected);
                    cell.AddAttribute(84, "Value", GetSelectedStatus(context.Item));
                    // Each checkbox change goes to OnSelectedItemsChanged with its row, so the
                    // private selection list drives the buttons rather than the grid's
                    // MultiSelection.
                    cell.AddAttribute(85, "ValueChanged", EventCallback.Factory.Create<bool>(this, (bool val) => OnSelectedItemsChanged(context.Item, val)));
                    cell.CloseComponent();
                }));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<DisputeDetailItemDto, string>>(87);
                columns.AddAttribute(88, "Title", "Code");
                columns.AddAttribute(89, "Property", (Expression<Func<DisputeDetailItemDto, string>>)(x => x.ReasonCode));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<DisputeDetailItemDto, eDisputeDetailStatus>>(91);
                columns.AddAttribute(92, "Title", "Status");
                columns.AddAttribute(93, "Property", (Expression<Func<DisputeDetailItemDto, eDisputeDetailStatus>>)(x => x.StatusCode));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<DisputeDetailItemDto, decimal>>(95);
                columns.AddAttribute(96, "Title", "Amount Incl Gst");
                columns.AddAttribute(97, "Property", (Expression<Func<DisputeDetailItemDto, decimal>>)(x => x.AmountIncGst));
                columns.CloseComponent();

                columns.OpenComponent<PropertyColumn<DisputeDetailItemDto, string>>(99);
                columns.AddAttribute(100, "Title", "Comments");
                columns.AddAttribute(101, "Property", (Expression<Func<DisputeDetailItemDto, string>>)(x => x.ReasonComment));
                columns.CloseComponent();
            }));
            builder.AddAttribute(102, "PagerContent", (RenderFragment)(pager =>
            {
                pager.OpenComponent<MudDataGridPager<DisputeDetailItemDto>>(103);
                pager.CloseComponent();
            }));
            // Stores the rendered grid instance in _dataGrid each time the grid renders.
            builder.AddComponentReferenceCapture(104, value => _dataGrid = (MudDataGrid<DisputeDetailItemDto>)value);
            builder.CloseComponent();
        }
    }
}
