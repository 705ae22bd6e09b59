/*
 * Renders an authorized account tab with a statements grid on the left and an invoice preview on
 * the right, all inside a secure page that receives the org code, the "/org/finance" resource and
 * Read permission. OnInitializedAsync wires GetTableDataAsync as the grid's data source and
 * OnRowClick as its row handler, and seeds the search with InvoiceNumber. The preview shows a
 * spinner until a grid data request gets past the null check and clears _isLoading. After that it
 * shows a placeholder image or an iframe of _pdfUrl, which row clicks switch between two relative
 * PDF paths. The render tree is built by hand with fixed sequence numbers.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Globalization;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Controls.ViewModels.Finance;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Portal.Client.Pages.Accounts.Tabs
{
    [Authorize]
    public class AccountStatements : ComponentBase
    {
        #region Parameters

        [Parameter]
        public Model.Interface.IService PortalService { get; set; } = default!;

        [Parameter]
        public string OrgCode { get; set; } = string.Empty;

        [Parameter]
        public string AccountNumber { get; set; } = string.Empty;

        /// <summary>
        /// Read once in OnInitializedAsync as the grid's initial search, so a later change to this
        /// parameter does not update the search.
        /// </summary>
        [Parameter]
        public string InvoiceNumber { get; set; } = string.Empty;
        #endregion

        #region Fields
        #region Grid Page
        /// <summary>
        /// Built in OnInitializedAsync before the first render, so BuildStatementGrid can pass it
        /// on without a null check.
        /// </summary>
        private AlsalioGridPageParameters<InvoiceViewModel> _gridPageParameters = default!;
        /// <summary>
        /// Set by the reference capture in BuildStatementGrid once the grid has rendered, and
        /// default until then.
        /// </summary>
        private AlsalioGridPage<InvoiceViewModel> _alsalioGridPage = default!;
        #endregion
        #region Loading
        /// <summary>
        /// Starts true so the preview opens with a spinner; only GetTableDataAsync changes it, and
        /// only to false.
        /// </summary>
        private bool _isLoading = true;
        #endregion
        #region State
        /// <summary>
        /// Used as the iframe src in BuildPreviewContent; an empty or whitespace value makes the
        /// preview show the placeholder image instead.
        /// </summary>
        private string _pdfUrl = "./PATest2-invoice-1.pdf";
        #endregion
        #endregion

        #region Overrides
        /// <summary>
        /// Initializes the component.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // Create and configure the AlsalioGridPageParameters for the statements grid.
            _gridPageParameters = new AlsalioGridPageParameters<InvoiceViewModel>()
            {
                ServerDataApiAsync = GetTableDataAsync,
                OnRowClick = OnRowClick,
                InitialSearchString = InvoiceNumber

            };
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Renders the secured page with the statements grid on the left and the invoice preview on the right.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The whole tab is wrapped in AlsalioSecurePage, which receives the org code, the
            // "/org/finance" resource and Read permission.
            builder.OpenComponent<AlsalioSecurePage>(0);
            builder.AddComponentParameter(1, "Org", OrgCode);
            builder.AddComponentParameter(2, "Resource", "/org/finance");
            builder.AddComponentParameter(3, "Permission", Model.Permission.Read);
            // BuildLayout runs only if AlsalioSecurePage invokes this fragment.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildLayout);
            builder.CloseComponent();
        }
        #endregion

        #region Rendering
        private void BuildLayout(RenderTreeBuilder builder)
        {
            // Sequence numbers 5 to 8 and 55 here sit around the 9 to 54 block used by the grid
            // fragment, so no number repeats.
            builder.OpenComponent<AlsalioLRLayout>(5);
            // Equal widths of 6 give both panes the same share.
            builder.AddComponentParameter(6, "LeftWidth", 6);
            builder.AddComponentParameter(7, "RightWidth", 6);
            builder.AddAttribute(8, "ContentLeft", (RenderFragment)BuildStatementGrid);
            builder.AddAttribute(55, "ContentRight", (RenderFragment)BuildInvoicePreview);
            builder.CloseComponent();
        }

        private void BuildStatementGrid(RenderTreeBuilder builder)
        {
            builder.OpenElement(9, "div");
            builder.OpenComponent<AlsalioGridPage<InvoiceViewModel>>(10);
            builder.AddComponentParameter(11, "Elevation", 0);
            builder.AddComponentParameter(12, "GridPageParameters", _gridPageParameters);
            builder.AddComponentParameter(14, "AlsalioGridPageHeaderContentTemplate", (RenderFragment)BuildGridHeader);
            // The grid invokes this fragment once per item, and the lambda hands that item to
            // BuildGridRow, whose cells use 35 to 53.
            builder.AddComponentParameter(34, "AlsalioGridPageRowContentTemplate",
                (RenderFragment<InvoiceViewModel>)(invoiceViewModel => rowBuilder => BuildGridRow(rowBuilder, invoiceViewModel)));
            // The callback receives the component as object, so the cast is needed to store it in
            // the typed field.
            builder.AddComponentReferenceCapture(54, component => _alsalioGridPage = (AlsalioGridPage<InvoiceViewModel>)component);
            builder.CloseComponent();
            builder.CloseElement();
        }

        private static void BuildGridHeader(RenderTreeBuilder builder)
        {
            // Each header uses its base number and the next two, so bases step by 4, e.g. 31 uses
            // 31, 32 and 33, staying below the row template's 34.
            AddColumnHeader(builder, 15, "Statement Number", "InvoiceNumber");
            AddColumnHeader(builder, 19, "Due Date", "DueDate");
            AddColumnHeader(builder, 23, "Start Date", "StartDate");
            AddColumnHeader(builder, 27, "End Date", "EndDate");
            AddColumnHeader(builder, 31, "Total(Inc Tax)", "Total");
        }

        private static void AddColumnHeader(RenderTreeBuilder builder, int sequence, string columnTitle, string sortLabel)
        {
            builder.OpenComponent<AlsalioGridTh<InvoiceViewModel>>(sequence);
            builder.AddComponentParameter(sequence + 1, "ColumnTitle", columnTitle);
            builder.AddComponentParameter(sequence + 2, "SortLabel", sortLabel);
            builder.CloseComponent();
        }

        private static void BuildGridRow(RenderTreeBuilder builder, InvoiceViewModel invoiceViewModel)
        {
            // Cell bases also step by 4 from 35, so the last cell uses 51 to 53, just below the
            // reference capture at 54.
            AddColumnCell(builder, 35, "StatementNumber", invoiceViewModel.InvoiceNumber);
            AddColumnCell(builder, 39, "DueDate", FormatDate(invoiceViewModel.DueDate));
            AddColumnCell(builder, 43, "StartDate", FormatDate(invoiceViewModel.PeriodFromDate));
            AddColumnCell(builder, 47, "EndDate", FormatDate(invoiceViewModel.PeriodToDate));
            // Formats as currency in the en-AU culture, e.g. 1234.5 gives "$1,234.50"; a null
            // Total passes null through as the cell value.
            AddColumnCell(builder, 51, "Total", invoiceViewModel.Total?.ToString("C", CultureInfo.CreateSpecificCulture("en-au")));
        }

        private static void AddColumnCell(RenderTreeBuilder builder, int sequence, string dataLabel, string? dataValue)
        {
            builder.OpenComponent<AlsalioGridTd>(sequence);
            builder.AddComponentParameter(sequence + 1, "DataLabel", dataLabel);
            // dataValue is null whenever the source value is null, and the cell receives that null
            // as is.
            builder.AddComponentParameter(sequence + 2, "DataValue", dataValue);
            builder.CloseComponent();
        }

        private static string? FormatDate(DateTime? value)
        {
            // The "/" in a custom format is replaced by the current culture's date separator, so
            // output can differ by culture; a null date stays null.
            return value?.ToString("dd/MM/yyyy");
        }

        private void BuildInvoicePreview(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioDashboardCard>(56);
            builder.AddComponentParameter(57, "Height", "900px");
            builder.AddComponentParameter(58, "Title", "Invoice Preview");
            builder.AddComponentParameter(59, "Subtitle", "Exploring Your Invoice");
            builder.AddComponentParameter(60, "Style", "margin: 0 0 10px 0");
            builder.AddComponentParameter(61, "Elevation", 0);
            builder.AddAttribute(62, "ChildContent", (RenderFragment)BuildPreviewContent);
            builder.CloseComponent();
        }

        private void BuildPreviewContent(RenderTreeBuilder builder)
        {
            // The early return keeps the placeholder and iframe branches from rendering while
            // loading.
            if (_isLoading)
            {
                builder.OpenComponent<AlsalioProgressCircular>(63);
                builder.CloseComponent();
                return;
            }

            // With no PDF path, a centred placeholder graphic fills the card instead of an empty
            // iframe.
            if (string.IsNullOrWhiteSpace(_pdfUrl))
            {
                builder.OpenElement(64, "div");
                builder.AddAttribute(65, "style", "text-align: center;");
                builder.OpenComponent<MudImage>(66);
                builder.AddComponentParameter(67, "Src", "img/site/graphic_dashboard.svg");
                builder.AddComponentParameter(68, "Elevation", 0);
                builder.AddComponentParameter(69, "Class", "rounded-lg mr-3");
                builder.AddComponentParameter(70, "Style", "height: 300px;width: auto; margin-top: 50px;");
                builder.CloseComponent();
                builder.CloseElement();
                return;
            }

            builder.OpenElement(71, "div");
            builder.AddAttribute(72, "style", "height: 880px; width: 100%; padding: 20px 0");
            // The iframe fills the 880px container, and its src is resolved relative to the page's
            // base address.
            builder.OpenElement(73, "iframe");
            builder.AddAttribute(74, "style", "height: 100%; width: 100%");
            builder.AddAttribute(75, "src", _pdfUrl);
            builder.CloseElement();
            builder.CloseElement();
        }
        #endregion

        #region Events
        private Task OnRowClick(InvoiceViewModel item)
        {
            // Any value other than the first path, empty included, switches back to the first
            // path; the clicked item plays no part in the choice.
            if(_pdfUrl == "./PATest2-invoice-1.pdf")
            {
                _pdfUrl = "./PATest2-invoice-2.pdf";
            }
            else
            {
                _pdfUrl = "./PATest2-invoice-1.pdf";
            }
            Console.WriteLine("OnRowClick");
            // Re-renders so BuildPreviewContent emits the iframe with the new src.
            StateHasChanged();

            return Task.CompletedTask;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Asynchronously retrieves table data based on the provided table state and filter items.
        /// </summary>
        /// <param name="state">The state of the table.</param>
        /// <param name="filterItems">The list of filter items.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the table data.</returns>
        private Task<TableData<InvoiceViewModel>> GetTableDataAsync(TableState state, List<AlsalioGridPageFilterItemViewModel> filterItems)
        {
            // Only null stops this; the parameters default to empty strings, which pass. This
            // branch leaves _isLoading unchanged, so the spinner stays.
            if (OrgCode == null || AccountNumber == null)
            {
                return Task.FromResult(new TableData<InvoiceViewModel>());
            }

            // Clearing the flag and re-rendering swaps the preview spinner for the placeholder or
            // iframe; the data returned has no items and a total of 0, whatever state and
            // filterItems hold.
            _isLoading = false;
            StateHasChanged();

            return  Task.FromResult(new TableData<InvoiceViewModel>()
            {
                Items = [],
                TotalItems = 0,
            });
        }
        #endregion
    }
}
