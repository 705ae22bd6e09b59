/*
 * Shows a list of transactions in a grid. Above the grid sit a search box, one removable chip per
 * active filter, an "Add Filter" menu and a download button, all built in code with
 * RenderTreeBuilder. The parent supplies Items. Each of the five filter dialogs (amount,
 * outstanding, date, due date, type) stores its bounds in private fields and sets a flag;
 * ApplyFilter then rebuilds FilteredItems from Items, and StateHasChanged re-renders. Closing a
 * chip clears its flag and recomputes the same way, and OnParametersSet recomputes whenever the
 * parent passes new parameters. The rows selected in the grid drive the download button, which
 * opens a dialog listing the selected rows that are not journals.
 */
using System.Globalization;
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using MudBlazor;
using BraroLio.Portal.ClientSecurityService;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Controls.Finance;
using BraroLio.Portal.Controls.ViewModels.Filter;
using BraroLio.Portal.Controls.ViewModels.Finance;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Controls
{
    /// <summary>
    /// All markup comes from BuildRenderTree and its helper methods. The component keeps its filter
    /// state in private fields, so the state lasts as long as the component instance.
    /// </summary>
    public class AlsalioTransactionGrid : AlsalioControlComponentBase
    {
        #region Parameters
        /// <summary>
        /// The full list from the parent. ApplyFilter never changes it: filters produce new lists
        /// through Where and ToList. When no flag is set, ApplyFilter returns this same list
        /// reference.
        /// </summary>
        [Parameter]
        public List<TransactionViewModel> Items { get; set; }

        /// <summary>
        /// Passed straight through to the grid's Loading parameter.
        /// </summary>
        [Parameter]
        public bool Loading { get; set; }


        [Parameter]
        public bool ShowToolbar { get; set; } = false;
        [Parameter]
        public bool ShowChildRowContent { get; set; }

        [Parameter]
        public string AccountNumber { get; set; } = string.Empty;

        /// <summary>
        /// Called by the PDF icon in each row, through OnViewClick. If it is left null, clicking
        /// the icon does nothing.
        /// </summary>
        [Parameter]
        public Action<TransactionViewModel> OpenTransactionDialog { get; set; }

        /// <summary>
        /// Opens every dialog here. Each caller awaits ShowAsync and then dialog.Result, and reads
        /// a return value only when the dialog was not cancelled.
        /// </summary>
        [Inject] IDialogService DialogService { get; set; }
        /// <summary>
        /// The latest full selection reported by the grid, including journal rows.
        /// </summary>
        private List<TransactionViewModel> _itemSelected = [];
        /// <summary>
        /// The selected rows whose Type is not JOURNAL. Its count decides whether the download
        /// button is shown and sets the number in its label.
        /// </summary>
        private List<TransactionViewModel> _downloadItemSelected = [];
        /// <summary>
        /// The culture for the "c" format in the Amount, Outstanding and aging columns, so amounts
        /// show in that culture's currency style, e.g. 1234.5 as $1,234.50.
        /// </summary>
        private CultureInfo _cultureInfo = new CultureInfo("en-AU");
        /// <summary>
        /// One options instance shared by every filter dialog and by the download dialog.
        /// </summary>
        private DialogOptions _filterDialogOptions = new DialogOptions()
        {
            CloseButton = true,
            FullWidth = true,
            MaxWidth = MaxWidth.Large,
            Position = DialogPosition.Center,
            NoHeader = false
        };
        /// <summary>
        /// Bound to the search box and read by QuickFilter each time the grid evaluates a row.
        /// </summary>
        private string _searchString;

        /// <summary>
        /// Amount bounds are inclusive. They default to 0 and 9999999, and they seed the dialog, so
        /// reopening it shows the last values.
        /// </summary>
        private bool _amountFilterApplied;
        private decimal _fromAmount;
        private decimal _toAmount = 9999999;

        /// <summary>
        /// Outstanding bounds follow the same inclusive rule and defaults as the amount bounds.
        /// </summary>
        private bool _outStandingFilterApplied;
        private decimal _outstandingFrom;
        private decimal _outstandingTo = 9999999;

        private bool _typeFilterApplied;
        /// <summary>
        /// The options are the enum member names. The type filter compares item.Type.ToString()
        /// against the chosen names, so a match needs the exact name, e.g. JOURNAL.
        /// </summary>
        private List<string> _typeOptions = Enum.GetNames(typeof(AccountFinanceType)).ToList();
        private List<string> _typeSelected = new List<string>();

        /// <summary>
        /// The date bounds start one year back from now and end now, taken when the component is
        /// created. Comparisons use only the date part.
        /// </summary>
        private bool _dateFilterApplied;
        private DateTime _fromDate = DateTime.Now.AddYears(-1);
        private DateTime _toDate = DateTime.Now;

        /// <summary>
        /// Due-date bounds, separate from the transaction date bounds but with the same defaults.
        /// </summary>
        private bool _dueDateFilterApplied;
        private DateTime _dueFromDate = DateTime.Now.AddYears(-1);
        private DateTime _dueToDate = DateTime.Now;

        /// <summary>
        /// The result of the last ApplyFilter call. The grid shows it only while at least one
        /// filter flag is set.
        /// </summary>
        private List<TransactionViewModel> FilteredItems { get; set; } = new List<TransactionViewModel>();

        /// <summary>
        /// Reapplies the active filters to whatever Items the parent just passed. Without this, the
        /// chips would still show but the grid would keep a list built from the old Items.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            FilteredItems = ApplyFilter();
        }

        /// <summary>
        /// Renders the data grid and hands it the toolbar and column fragments. Sequence numbers
        /// are fixed literals so Blazor's diffing can match the frames across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioDataGrid<TransactionViewModel>>(0);
            builder.AddComponentParameter(1, "Loading", Loading);
            // The grid gets FilteredItems only while at least one flag is set, and gets Items
            // otherwise. FilteredItems is recomputed when a filter is set or cleared and when
            // parameters change. Any new filter flag must be added to this condition and to
            // ApplyFilter.
            builder.AddComponentParameter(2, "Items",
                _dateFilterApplied || _amountFilterApplied || _dueDateFilterApplied || _outStandingFilterApplied || _typeFilterApplied
                    ? FilteredItems
                    : Items);
            // The callback is created with this component as its receiver, so the component
            // re-renders after a selection change. That re-render is what shows or hides the
            // download button.
            builder.AddComponentParameter(3, "OnSelectedItemsChanged",
                EventCallback.Factory.Create<IEnumerable<TransactionViewModel>>(this, OnSelectedItemsChanged));
            builder.AddComponentParameter(4, "Hover", false);
            // Passed as a delegate rather than a list: the grid calls it for each row, so changes
            // to _searchString take effect on the next render.
            builder.AddComponentParameter(5, "QuickFilter", QuickFilter);
            builder.AddComponentParameter(6, "ShowColumnOptions", true);
            builder.AddAttribute(7, "ToolBarContentTemplate", (RenderFragment)BuildToolBar);
            builder.AddAttribute(8, "AlsalioDataGridColumnTemplate", (RenderFragment)BuildColumns);
            builder.CloseComponent();
        }

        private void BuildToolBar(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "Row", true);
            builder.AddComponentParameter(2, "AlignItems", (AlignItems?)AlignItems.Center);
            builder.AddComponentParameter(3, "Justify", (Justify?)Justify.FlexStart);
            builder.AddComponentParameter(4, "Spacing", 2);
            // The children render left to right: the search box, the chips for active filters, the
            // filter menu, then the download button when it applies.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(stackBuilder =>
            {
                stackBuilder.OpenComponent<MudElement>(0);
                stackBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(searchBuilder =>
                {
                    searchBuilder.OpenComponent<MudTextField<string>>(0);
                    searchBuilder.AddComponentParameter(1, "Variant", Variant.Outlined);
                    searchBuilder.AddComponentParameter(2, "Margin", Margin.Dense);
                    searchBuilder.AddComponentParameter(3, "AdornmentIcon", Icons.Material.Filled.Search);
                    searchBuilder.AddComponentParameter(4, "Adornment", Adornment.Start);
                    searchBuilder.AddComponentParameter(5, "Style", "height:37px;margin-top:-1px");
                    searchBuilder.AddComponentParameter(6, "Value", _searchString);
                    // Writes the typed text into _searchString. Because the callback targets this
                    // component, the component re-renders and the grid re-runs QuickFilter.
                    searchBuilder.AddComponentParameter(7, "ValueChanged",
                        EventCallback.Factory.Create<string>(this, (string value) => _searchString = value));
                    searchBuilder.CloseComponent();
                }));
                stackBuilder.CloseComponent();

                // Each chip has its own sequence number because it is conditional. The label shows
                // the raw decimals, e.g. "Amount: 0 to 9999999" with the defaults.
                if (_amountFilterApplied)
                {
                    stackBuilder.AddContent(2, FilterButton($"Amount: {_fromAmount} to {_toAmount}",
                        ShowAmountDialog, () => _amountFilterApplied = false));
                }

                if (_outStandingFilterApplied)
                {
                    stackBuilder.AddContent(3, FilterButton($"Outstanding: {_outstandingFrom} to {_outstandingTo}",
                        ShowOutStandingDialog, () => _outStandingFilterApplied = false));
                }

                if (_dateFilterApplied)
                {
                    // A short date format, so 5 March 2024 shows as "05-Mar-24".
                    stackBuilder.AddContent(4, FilterButton($"Date: {_fromDate.ToString("dd-MMM-yy")} to {_toDate.ToString("dd-MMM-yy")}",
                        ShowDateDialog, () => _dateFilterApplied = false));
                }

                if (_dueDateFilterApplied)
                {
                    stackBuilder.AddContent(5, FilterButton($"Due: {_dueFromDate.ToString("dd-MMM-yy")} to {_dueToDate.ToString("dd-MMM-yy")}",
                        ShowDueDateDialog, () => _dueDateFilterApplied = false));
                }

                if (_typeFilterApplied)
                {
                    // The chip lists the chosen type names joined by a comma and a space.
                    stackBuilder.AddContent(6, FilterButton($"Type: {string.Join(", ", _typeSelected)}",
                        ShowTypeDialog, () => _typeFilterApplied = false));
                }

                stackBuilder.OpenComponent<MudMenu>(7);
                stackBuilder.AddComponentParameter(8, "AnchorOrigin", Origin.BottomLeft);
                stackBuilder.AddComponentParameter(9, "TransformOrigin", Origin.TopLeft);
                stackBuilder.AddComponentParameter(10, "FullWidth", true);
                stackBuilder.AddAttribute(11, "ActivatorContent", (RenderFragment)(activatorBuilder =>
                {
                    activatorBuilder.OpenComponent<MudButton>(0);
                    activatorBuilder.AddComponentParameter(1, "Variant", Variant.Outlined);
                    activatorBuilder.AddComponentParameter(2, "StartIcon", Icons.Material.Filled.FilterList);
                    activatorBuilder.AddComponentParameter(3, "Color", Color.Primary);
                    activatorBuilder.AddAttribute(4, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, "Add Filter")));
                    activatorBuilder.CloseComponent();
                }));
                // The menu items open the same dialogs as the chip labels, so adding a filter and
                // editing one follow the same path.
                stackBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(menuBuilder =>
                {
                    menuBuilder.AddContent(0, FilterMenuItem("Amount", ShowAmountDialog));
                    menuBuilder.AddContent(1, FilterMenuItem("Date", ShowDateDialog));
                    menuBuilder.AddContent(2, FilterMenuItem("Due", ShowDueDateDialog));
                    menuBuilder.AddContent(3, FilterMenuItem("Outstanding", ShowOutStandingDialog));
                    menuBuilder.AddContent(4, FilterMenuItem("Type", ShowTypeDialog));
                }));
                stackBuilder.CloseComponent();

                // Shown only when at least one selected row is not a journal. With three such rows
                // the label reads "Download 3 files".
                if (_downloadItemSelected.Count > 0)
                {
                    stackBuilder.OpenComponent<MudButton>(13);
                    stackBuilder.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ShowFileDownloadDialog));
                    stackBuilder.AddComponentParameter(15, "Variant", Variant.Filled);
                    stackBuilder.AddComponentParameter(16, "StartIcon", Icons.Material.Filled.FileDownload);
                    stackBuilder.AddComponentParameter(17, "Color", Color.Primary);
                    stackBuilder.AddAttribute(18, "ChildContent", (RenderFragment)(buttonBuilder =>
                    {
                        buttonBuilder.OpenComponent<AlsalioText>(0);
                        buttonBuilder.AddAttribute(1, "ChildContent", (RenderFragment)(textBuilder =>
                        {
                            textBuilder.AddContent(0, "Download ");
                            textBuilder.AddContent(1, _downloadItemSelected.Count);
                            textBuilder.AddContent(2, " files");
                        }));
                        buttonBuilder.CloseComponent();
                    }));
                    stackBuilder.CloseComponent();
                }
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Builds one chip. The label button reopens the filter's dialog. The close icon runs
        /// onClear, which resets that filter's flag, then rebuilds FilteredItems and re-renders.
        /// onClear has to run first, or ApplyFilter would still include the cleared filter.
        /// </summary>
        private RenderFragment FilterButton(string label, Func<EventArgs, Task> onEdit, Action onClear) => builder =>
        {
            builder.OpenComponent<MudElement>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(groupBuilder =>
            {
                groupBuilder.OpenComponent<MudButtonGroup>(0);
                groupBuilder.AddComponentParameter(1, "Color", Color.Primary);
                groupBuilder.AddComponentParameter(2, "Variant", Variant.Outlined);
                groupBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(buttonBuilder =>
                {
                    buttonBuilder.OpenComponent<MudButton>(0);
                    buttonBuilder.AddComponentParameter(1, "Variant", Variant.Outlined);
                    buttonBuilder.AddComponentParameter(2, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onEdit));
                    buttonBuilder.AddAttribute(3, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, label)));
                    buttonBuilder.CloseComponent();
                    buttonBuilder.OpenComponent<MudIconButton>(4);
                    buttonBuilder.AddComponentParameter(5, "Icon", Icons.Material.Filled.Close);
                    buttonBuilder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
                    {
                        onClear();
                        FilteredItems = ApplyFilter();
                        StateHasChanged();
                    }));
                    buttonBuilder.CloseComponent();
                }));
                groupBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        };

        /// <summary>
        /// Builds one "Add Filter" menu entry that runs the given dialog method when clicked.
        /// </summary>
        private RenderFragment FilterMenuItem(string text, Func<EventArgs, Task> onAction) => builder =>
        {
            builder.OpenComponent<MudMenuItem>(0);
            builder.AddComponentParameter(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, onAction));
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(0, text)));
            builder.CloseComponent();
        };

        /// <summary>
        /// Declares the visible columns, the hidden columns that users can show, and the preview
        /// column. Every sequence number in this method has to stay unique.
        /// </summary>
        private void BuildColumns(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PropertyColumn<TransactionViewModel, DateTime>>(0);
            // This column's value is the date itself, so sorting and filtering work on dates,
            // while Format shows text such as "05-Mar-2024".
            builder.AddComponentParameter(1, "Property", (Expression<Func<TransactionViewModel, DateTime>>)(x => x.Date));
            builder.AddComponentParameter(2, "Title", "Date");
            builder.AddComponentParameter(33, "Format", "dd-MMM-yyyy");
            builder.CloseComponent();

            // Sorts by Description and renders it as a link to the transaction's page.
            builder.OpenComponent<TemplateColumn<TransactionViewModel>>(3);
            builder.AddComponentParameter(4, "SortBy", new Func<TransactionViewModel, object>(x => x.Description));
            builder.AddComponentParameter(5, "Title", "Description");
            builder.AddAttribute(6, "CellTemplate", (RenderFragment<CellContext<TransactionViewModel>>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudLink>(0);
                // When Type is null, Nullable.ToString gives an empty string, and the link path
                // then has an empty type segment.
                cellBuilder.AddComponentParameter(1, "Href", GetTransactionUrl(context.Item.TransactionRef, context.Item.Type.ToString()));
                cellBuilder.AddAttribute(2, "ChildContent", (RenderFragment)(linkBuilder => linkBuilder.AddContent(0, context.Item.Description)));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<TransactionViewModel, decimal?>>(7);
            builder.AddComponentParameter(8, "Property", (Expression<Func<TransactionViewModel, decimal?>>)(x => x.Amount));
            builder.AddComponentParameter(9, "Title", "Amount");
            builder.AddComponentParameter(10, "Format", "c");
            builder.AddComponentParameter(11, "Culture", _cultureInfo);
            builder.CloseComponent();

            // Hidden at first. Hideable lets the user show it through the grid's column options.
            builder.OpenComponent<PropertyColumn<TransactionViewModel, decimal?>>(12);
            builder.AddComponentParameter(13, "Hidden", true);
            builder.AddComponentParameter(14, "Hideable", (bool?)true);
            builder.AddComponentParameter(15, "Property", (Expression<Func<TransactionViewModel, decimal?>>)(x => x.Balance));
            builder.AddComponentParameter(16, "Title", "Balance");
            builder.CloseComponent();

            // Shows DueDate in the same day-month-year format as Date. A null DueDate leaves the
            // cell blank.
            builder.OpenComponent<PropertyColumn<TransactionViewModel, DateTime?>>(17);
            builder.AddComponentParameter(18, "Property", (Expression<Func<TransactionViewModel, DateTime?>>)(x => x.DueDate));
            builder.AddComponentParameter(19, "Title", "Due");
            builder.AddComponentParameter(20, "Format", "dd-MMM-yyyy");
            builder.CloseComponent();

            builder.OpenComponent<PropertyColumn<TransactionViewModel, decimal>>(21);
            builder.AddComponentParameter(22, "Property", (Expression<Func<TransactionViewModel, decimal>>)(x => x.Outstanding));
            builder.AddComponentParameter(23, "Title", "Outstanding");
            builder.AddComponentParameter(24, "Format", "c");
            builder.AddComponentParameter(25, "Culture", _cultureInfo);
            builder.CloseComponent();

            // Each aging bucket is a hidden, hideable currency column with a footer total of its
            // values.
            builder.AddContent(26, AgingColumn(x => x.Overdue, "Overdue", x => x.Overdue));
            builder.AddContent(27, AgingColumn(x => x.Over15, "15 Days", x => x.Over15));
            builder.AddContent(28, AgingColumn(x => x.Over30, "30 Days", x => x.Over30));
            builder.AddContent(29, AgingColumn(x => x.Over60, "60 Days", x => x.Over60));
            builder.AddContent(30, AgingColumn(x => x.Over90, "90 Days", x => x.Over90));

            // A column with no title that holds the preview button for each row.
            builder.OpenComponent<TemplateColumn<TransactionViewModel>>(31);
            builder.AddAttribute(32, "CellTemplate", (RenderFragment<CellContext<TransactionViewModel>>)(context => cellBuilder =>
            {
                cellBuilder.OpenComponent<MudIconButton>(0);
                // Journal rows keep the button in the layout but hide it with CSS. A null Type is
                // compared as the enum's zero value.
                cellBuilder.AddComponentParameter(1, "Style", context.Item.Type.GetValueOrDefault() == AccountFinanceType.JOURNAL ? "display:none" : "");
                cellBuilder.AddComponentParameter(2, "Icon", Icons.Material.Filled.PictureAsPdf);
                cellBuilder.AddComponentParameter(3, "Color", Color.Primary);
                cellBuilder.AddComponentParameter(4, "aria-label", "Preview");
                cellBuilder.AddComponentParameter(5, "Size", Size.Medium);
                cellBuilder.AddComponentParameter(6, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => OnViewClick(context.Item)));
                cellBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Takes the same property twice: the expression binds the column, and the compiled
        /// selector feeds the footer sum in GetSum.
        /// </summary>
        private RenderFragment AgingColumn(Expression<Func<TransactionViewModel, decimal>> property, string title, Func<TransactionViewModel, decimal> selector) => builder =>
        {
            builder.OpenComponent<PropertyColumn<TransactionViewModel, decimal>>(0);
            builder.AddComponentParameter(1, "Property", property);
            builder.AddComponentParameter(2, "Title", title);
            builder.AddComponentParameter(3, "Format", "c");
            builder.AddComponentParameter(4, "Culture", _cultureInfo);
            builder.AddComponentParameter(5, "Hidden", true);
            builder.AddComponentParameter(6, "Hideable", (bool?)true);
            builder.AddComponentParameter(7, "AggregateDefinition", GetSum(selector));
            builder.CloseComponent();
        };

        /// <summary>
        /// Builds a site path under the current organisation code, e.g. siteCode "S1" gives
        /// /Org/{OrgCode}/Site/S1.
        /// </summary>
        private string GetSiteUrl(string siteCode)
        {
            return $"/Org/{OrgCode}/Site/{siteCode}";
        }

        /// <summary>
        /// An empty or whitespace search lets every row through. Otherwise a row passes if
        /// SiteCode, Description or the Type name contains the text, ignoring case, and null fields
        /// are skipped. For example, "jour" matches a row whose Type is JOURNAL.
        /// </summary>
        private Func<TransactionViewModel, bool> QuickFilter => x =>
        {
            if (string.IsNullOrWhiteSpace(_searchString))
            {
                return true;
            }

            if (x.SiteCode != null && x.SiteCode.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (x.Description != null && x.Description.Contains(_searchString, StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            if (x.Type.HasValue)
            {
                if (x.Type.ToString().Contains(_searchString, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        };


        /// <summary>
        /// Builds a footer aggregate that sums the selector over the rows the grid hands it. The
        /// "C" format here takes no culture argument, so totals use the current culture and not the
        /// en-AU culture of the cells.
        /// </summary>
        private AggregateDefinition<TransactionViewModel> GetSum(Func<TransactionViewModel, decimal> selector)
        {
            return new AggregateDefinition<TransactionViewModel>
            {
                Type = AggregateType.Custom,
                CustomAggregate = items => items.Sum(selector).ToString("C"),
            };
        }

        /// <summary>
        /// Opens the amount dialog seeded with the current bounds. Cancelling leaves the flag and
        /// bounds as they were. Confirming turns the filter on, stores the returned range, rebuilds
        /// FilteredItems and re-renders.
        /// </summary>
        private async Task ShowAmountDialog(EventArgs args)
        {
            var options = new DialogParameters<DecimalDialog>
            {
                { x => x.FromValue, _fromAmount },
                { x => x.ToValue, _toAmount }
            };

            var dialog = await DialogService.ShowAsync<Finance.DecimalDialog>("Amount",
                options, _filterDialogOptions);

            var result = await dialog.Result;
            if (!result.Canceled)
            {
                _amountFilterApplied = true;
                var filterResult = await dialog.GetReturnValueAsync<DecimalFilterResult>();
                _fromAmount = filterResult.From;
                _toAmount = filterResult.To;
                // Runs after both bounds are updated, so the new range is used at once.
                FilteredItems = ApplyFilter();

                StateHasChanged();
            }
        }

        /// <summary>
        /// Works like the amount dialog but reads and writes the outstanding bounds and flag.
        /// </summary>
        private async Task ShowOutStandingDialog(EventArgs args)
        {
            var options = new DialogParameters<DecimalDialog>
            {
                { x => x.FromValue, _outstandingFrom },
                { x => x.ToValue, _outstandingTo }
            };

            var dialog = await DialogService.ShowAsync<DecimalDialog>("Outstanding",
                options, _filterDialogOptions);

            var result = await dialog.Result;
            if (!result.Canceled)
            {
                _outStandingFilterApplied = true;
                var filterResult = await dialog.GetReturnValueAsync<DecimalFilterResult>();
                _outstandingFrom = filterResult.From;
                _outstandingTo = filterResult.To;
                FilteredItems = ApplyFilter();

                StateHasChanged();
            }
        }

        /// <summary>
        /// The dialog receives only the option list. Its result replaces _typeSelected completely.
        /// If the confirmed selection is empty while the flag is on, no row matches and the grid is
        /// empty.
        /// </summary>
        private async Task ShowTypeDialog(EventArgs args)
        {
            var options = new DialogParameters<MultiSelectDialog>
            {
                { x => x.Options, _typeOptions }
            };

            var dialog = await DialogService.ShowAsync<Finance.MultiSelectDialog>("Type",
                options, _filterDialogOptions);

            var result = await dialog.Result;
            if (!result.Canceled)
            {
                _typeFilterApplied = true;
                var filterResult = await dialog.GetReturnValueAsync<MultiSelectFilterResult>();
                _typeSelected = filterResult.Selected;
                FilteredItems = ApplyFilter();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Passes parameters by name with untyped DialogParameters, so "FromDate" and "ToDate" must
        /// match the parameter names DateDialog declares.
        /// </summary>
        private async Task ShowDateDialog(EventArgs args)
        {
            var options = _filterDialogOptions;

            var parameters = new DialogParameters
            {
                { "FromDate", _fromDate },
                { "ToDate", _toDate }
            };

            var dialog = await DialogService.ShowAsync<Finance.DateDialog>("Date",
                parameters, options);

            var result = await dialog.Result;
            if (!result.Canceled)
            {
                _dateFilterApplied = true;
                var filterResult = await dialog.GetReturnValueAsync<DateFilterResult>();
                _fromDate = filterResult.FromDate;
                _toDate = filterResult.ToDate;
                FilteredItems = ApplyFilter();
                StateHasChanged();
            }
        }

        /// <summary>
        /// Uses the same DateDialog as the date filter, but under its own title and with the
        /// separate due-date fields.
        /// </summary>
        private async Task ShowDueDateDialog(EventArgs args)
        {
            var options = _filterDialogOptions;

            var parameters = new DialogParameters
            {
                { "FromDate", _dueFromDate },
                { "ToDate", _dueToDate }
            };

            var dialog = await DialogService.ShowAsync<Finance.DateDialog>("Due date",
                parameters, options);

            var result = await dialog.Result;
            if (!result.Canceled)
            {
                _dueDateFilterApplied = true;
                var filterResult = await dialog.GetReturnValueAsync<DateFilterResult>();
                _dueFromDate = filterResult.FromDate;
                _dueToDate = filterResult.ToDate;
                FilteredItems = ApplyFilter();
                StateHasChanged();
            }
        }
        /// <summary>
        /// Builds a transaction page path, e.g. type "INVOICE" and ref "123" give
        /// /Org/{OrgCode}/Finance/INVOICE/123.
        /// </summary>
        private string GetTransactionUrl(string transactionRef, string type)
        {
            return $"/Org/{OrgCode}/Finance/{type}/{transactionRef}";
        }

        /// <summary>
        /// Null Items gives an empty list. Otherwise each active filter narrows the result in turn,
        /// so the filters combine with AND. All bounds are inclusive at both ends.
        /// </summary>
        private List<TransactionViewModel> ApplyFilter()
        {
            var result = new List<TransactionViewModel>();

            if (Items == null)
            {
                return result;
            }

            result = Items;

            if (_amountFilterApplied)
            {
                // Amount is nullable, and a lifted comparison with null is false, so rows without
                // an Amount drop out while this filter is on.
                result = result.Where(item => item.Amount >= _fromAmount && item.Amount <= _toAmount).ToList();
            }

            if (_outStandingFilterApplied)
            {
                result = result.Where(item => item.Outstanding >= _outstandingFrom && item.Outstanding <= _outstandingTo).ToList();
            }

            if (_dateFilterApplied)
            {
                // Only the date parts are compared. A transaction at 23:59 on the end date is
                // kept, and one at 00:00 on the start date is kept too.
                result = result.Where(item => item.Date.Date >= _fromDate.Date && item.Date.Date <= _toDate.Date).ToList();
            }

            if (_dueDateFilterApplied)
            {
                // Rows whose DueDate is null compare as false and are excluded while this filter
                // is on.
                result = result.Where(item => item.DueDate?.Date >= _dueFromDate.Date && item.DueDate?.Date <= _dueToDate.Date).ToList();
            }

            if (_typeFilterApplied)
            {
                // A null Type becomes an empty string, which is never among the enum names, so
                // such rows are excluded.
                result = result.Where(item => _typeSelected.Contains(item.Type.ToString())).ToList();
            }

            return result;
        }

        private void OnViewClick(TransactionViewModel transaction)
        {
            if (OpenTransactionDialog != null)
            {
                OpenTransactionDialog(transaction);
            }
        }

        /// <summary>
        /// Receives the grid's full selection each time it changes. Rows with a null Type stay in
        /// the download list, since null is not equal to JOURNAL.
        /// </summary>
        private void OnSelectedItemsChanged(IEnumerable<TransactionViewModel> items)
        {
            _itemSelected = items.ToList();
            _downloadItemSelected = _itemSelected.Where(item => item.Type != AccountFinanceType.JOURNAL).ToList();
        }

        /// <summary>
        /// Turns selected rows into download request items. A null TransactionRef becomes an empty
        /// string, and a null Type becomes the enum's default value. An empty input gives an empty
        /// list.
        /// </summary>
        private List<TransactionDownloadRequestItemDto> MapToDownloadRequestItems(List<TransactionViewModel> transactionViewModels)
        {
            var downloadRequestItems = new List<TransactionDownloadRequestItemDto>();

            if (transactionViewModels.Count > 0)
            {
                downloadRequestItems = transactionViewModels.Select(transactionViewModel => new TransactionDownloadRequestItemDto
                {
                    TransactionNumber = transactionViewModel.TransactionRef ?? string.Empty,
                    TransactionType = transactionViewModel.Type.GetValueOrDefault()
                }).ToList();
            }

            return downloadRequestItems;
        }

        /// <summary>
        /// Builds the request items from the current non-journal selection each time it opens,
        /// under an empty title. On confirmation it only re-renders and leaves the selection
        /// unchanged.
        /// </summary>
        private async Task ShowFileDownloadDialog(EventArgs args)
        {
            var options = _filterDialogOptions;

            var parameters = new DialogParameters<FileDownloadDialog>
            {
                { x => x.TransactionDownloadRequestItem, MapToDownloadRequestItems(_downloadItemSelected) }
            };

            var dialog = await DialogService.ShowAsync<FileDownloadDialog>("", parameters, options);

            var result = await dialog.Result;
            if (!result.Canceled)
            {
                var filterResult = await dialog.GetReturnValueAsync<DateFilterResult>();
                StateHasChanged();
            }
        }
        #endregion Parameters
    }
}
