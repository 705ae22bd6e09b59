/*
 * Renders a printable remittance financial summary for one payment reference within an
 * organisation. On initialization it builds an organisation-scoped service from the injected
 * factory and fetches the summary DTO; a failed fetch sets an error flag and message instead of
 * throwing. The render tree is built by hand: a toolbar marked no-print, holding an error alert
 * and a Print button that calls a JavaScript function, and then the summary itself. The summary is
 * assembled from small static helpers that wrap MudBlazor grid, item and text components, each
 * opening its own region so child sequence numbers restart at zero.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.Helpers;

namespace BraroLio.Taldaza.FrontEnd.Pages.RemittancePage
{
    /// <summary>
    /// Both route segments bind to the OrgCode and PaymentReference parameters below.
    /// </summary>
    [Route("/Org/{OrgCode}/Taldaza/RemittanceSummaryPrint/{PaymentReference}")]
    public class RemittanceSummary : ComponentBase
    {
        [Inject]
        private ITaldazaServiceFactory ServiceFactory { get; set; }

        /// <summary>
        /// Created in OnInitializedAsync from OrgCode and used only for the fetch there.
        /// </summary>
        ITaldazaService _taldazaService;
        /// <summary>
        /// Starts as an empty instance so the page can render before the fetch completes, when the
        /// reference is empty, or after a failed fetch.
        /// </summary>
        RemittanceDetailSummaryPrintDto _remittanceDetailSummary = new();

        /// <summary>
        /// Set by both a failed fetch and a failed print call; they share one message, so a later
        /// failure overwrites an earlier one.
        /// </summary>
        bool _isError;
        string _errorMessage = string.Empty;

        /// <summary>
        /// RenderSummary reads PrintHeaderLogoUrl from this, so an ancestor must cascade a
        /// ClientConfig.
        /// </summary>
        [CascadingParameter]
        public ClientConfig ClientConfig { get; set; }

        [Parameter]
        public string OrgCode { get; set; }

        [Parameter]
        public string PaymentReference { get; set; }

        protected override async Task OnInitializedAsync()
        {
            // The service is chosen per organisation, so each OrgCode can reach a different
            // backend.
            _taldazaService = ServiceFactory.CreateService(OrgCode);

            // An empty or null reference skips the fetch and leaves the default DTO in place.
            if (!String.IsNullOrEmpty(PaymentReference))
            {
                try
                {
                    _remittanceDetailSummary = await _taldazaService.RemittanceDetailSummary.PrintAsync(PaymentReference!);
                }
                catch (Exception)
                {
                    // Any exception is caught here; the toolbar shows this message in an error
                    // alert.
                    _isError = true;
                    _errorMessage = "An error occured fetching the data. Please refresh the page and try again";
                }
            }

            await base.OnInitializedAsync();
        }

        [Inject]
        private Microsoft.JSInterop.IJSRuntime Js { get; set; }
        
        /// <summary>
        /// Calls a global JavaScript function named printInvoke, which must be loaded on the page;
        /// if the call fails, the user is told to print with Ctrl + P instead.
        /// </summary>
        private async Task Print()
        {
            try
            {
                // Because this runs through an EventCallback, the component re-renders afterwards,
                // so a set error flag shows up at once.
                await Js.InvokeVoidAsync("printInvoke");
            }
            catch (Exception)
            {
                _isError = true;
                _errorMessage = "An Error occured trying to open Print view. Please press Ctrl + P to print the page";
            }
        }

        /// <summary>
        /// Emits the page title and then two containers: the first holds the toolbar and carries
        /// the no-print class so print styles can leave it off paper, and the second holds the
        /// printable summary.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The tab title is "Financial Summary " followed by the payment reference.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(0, "Financial Summary ");
                title.AddContent(1, PaymentReference);
            }));
            builder.CloseComponent();

            builder.OpenComponent<AlsalioContainer>(2);
            builder.AddComponentParameter(3, "MaxWidth", MaxWidth.ExtraLarge);
            builder.AddComponentParameter(4, "Class", "no-print");
            // RenderToolbar is passed as a method group, which converts to a RenderFragment that
            // RenderPaper places inside a flat paper.
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(container => RenderPaper(container, RenderToolbar)));
            builder.CloseComponent();

            builder.OpenComponent<AlsalioContainer>(6);
            builder.AddComponentParameter(7, "MaxWidth", MaxWidth.ExtraLarge);
            builder.AddAttribute(8, "ChildContent", (RenderFragment)(container => RenderPaper(container, RenderSummary)));
            builder.CloseComponent();
        }

        private void RenderToolbar(RenderTreeBuilder builder)
        {
            // The alert sits above the Print button and appears only after a fetch or print
            // failure.
            if (_isError)
            {
                builder.OpenComponent<AlsalioAlert>(0);
                builder.AddComponentParameter(1, "Severity", Severity.Error);
                builder.AddComponentParameter(2, "Dense", true);
                builder.AddAttribute(3, "ChildContent", (RenderFragment)(alert => alert.AddContent(0, _errorMessage)));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudButton>(4);
            builder.AddComponentParameter(5, "Variant", Variant.Filled);
            builder.AddComponentParameter(6, "EndIcon", Icons.Material.Filled.Print);
            builder.AddComponentParameter(7, "Color", Color.Primary);
            // Passing this as the receiver makes the component re-render once Print finishes.
            builder.AddComponentParameter(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Print));
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(button => button.AddContent(0, "Print")));
            builder.CloseComponent();
        }

        private void RenderSummary(RenderTreeBuilder builder)
        {
            // A right-justified grid holding one half-width, centred item for the header logo.
            RenderGrid(builder, 0, Justify.FlexEnd, logo =>
                RenderItem(logo, 0, 6, null, null, "text-align: center;", image =>
                {
                    image.OpenComponent<MudImage>(0);
                    image.AddComponentParameter(1, "Src", ClientConfig.PrintHeaderLogoUrl);
                    image.AddComponentParameter(2, "Alt", "Page Header Logo");
                    image.AddComponentParameter(3, "ObjectFit", ObjectFit.ScaleDown);
                    image.AddComponentParameter(4, "Height", (int?)100);
                    image.CloseComponent();
                }));

            // Fixed markup is inserted unescaped; dynamic values below use AddContent, which
            // HTML-encodes them.
            RenderText(builder, 1, Typo.h4, "py-3", text => text.AddMarkupContent(0, "<b>Network Invoice Financial Summary</b>"));
            RenderText(builder, 2, Typo.h5, "pt-3 pb-6", text =>
            {
                text.OpenElement(0, "b");
                // AddContent encodes the distributor name, so markup in the data shows as text.
                text.AddContent(1, _remittanceDetailSummary.DistributorName);
                text.CloseElement();
            });

            RenderGrid(builder, 3, null, details =>
            {
                // The five details fill a two-column layout at md width; the entries with
                // alignLabelRight true (reference number, ABN) sit in the right column. Dates
                // print as yyyy-MM-dd.
                RenderDetail(details, 0, "Date", _remittanceDetailSummary.CreatedOnUtc.ToString("yyyy-MM-dd"), false);
                RenderDetail(details, 1, "Reference number", _remittanceDetailSummary.PaymentReference, true);
                RenderDetail(details, 2, "LNSP", _remittanceDetailSummary.DistributorCode, false);
                RenderDetail(details, 3, "ABN", _remittanceDetailSummary.DistributorAbn, true);
                RenderDetail(details, 4, "Due date", _remittanceDetailSummary.PaymentDate.ToString("yyyy-MM-dd"), false);
            });

            // Top-level sequence numbers run 0 to 10 in fixed order; the helpers wrap their output
            // in regions, so nested numbers cannot collide with these.
            builder.AddMarkupContent(4, "<br>\r\n<br>\r\n<br>");

            RenderGrid(builder, 5, null, totals =>
            {
                // Each totals row shows the amount excluding GST, the GST, and the amount
                // including GST, in that order.
                RenderTotals(totals, 0, "Invoice total:",
                    _remittanceDetailSummary.InvoiceAmountExclGst,
                    _remittanceDetailSummary.InvoiceAmountGst,
                    _remittanceDetailSummary.InvoiceAmountIclGst);
                RenderTotals(totals, 1, "Dispute total:",
                    _remittanceDetailSummary.DisputeAmountExclGst,
                    _remittanceDetailSummary.DisputeAmountGst,
                    _remittanceDetailSummary.DisputeAmountIclGst);
                RenderTotals(totals, 2, "Remittance amount:",
                    _remittanceDetailSummary.TotalAmountPaidExclGst,
                    _remittanceDetailSummary.TotalAmountPaidGst,
                    _remittanceDetailSummary.TotalAmountPaidIclGst);
            });

            builder.AddMarkupContent(6, "<br>\r\n<br>");

            RenderText(builder, 7, Typo.h6, null, text => text.AddMarkupContent(0, "<b>Brightwater Power journals (to be posted by Accounts Payable)</b>"));

            // The journal table takes a full-width item (xs 12).
            RenderGrid(builder, 8, null, journals => RenderItem(journals, 0, 12, null, null, null, RenderJournals));

            builder.AddMarkupContent(9, "<br>\r\n<br>");

            // Each signature cell is half width, so the third one wraps onto a second row.
            RenderGrid(builder, 10, null, signatures =>
            {
                RenderSignature(signatures, 0, "Prepared by");
                RenderSignature(signatures, 1, "Verified by");
                RenderSignature(signatures, 2, "Authorised signatory");
            });
        }

        /// <summary>
        /// Builds a dense bordered table with a fixed header and one body row per GL item. The same
        /// sequence numbers are reused on each loop pass, which the diffing expects because they
        /// mark source positions, not instances.
        /// </summary>
        private void RenderJournals(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudSimpleTable>(0);
            builder.AddComponentParameter(1, "Dense", true);
            builder.AddComponentParameter(2, "Bordered", true);
            builder.AddComponentParameter(3, "Elevation", 0);
            builder.AddComponentParameter(4, "Outlined", true);
            builder.AddComponentParameter(5, "Square", true);
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(table =>
            {
                table.AddMarkupContent(0, "<thead><tr><th>Account</th>\r\n                <th>Account description</th>\r\n                <th>Amount (excl. GST)</th>\r\n                <th>GST</th>\r\n                <th>Amount (incl. GST)</th></tr></thead>");
                table.OpenElement(1, "tbody");
                foreach (var gl in _remittanceDetailSummary.GlItems)
                {
                    table.OpenElement(2, "tr");

                    table.OpenElement(3, "td");
                    table.AddContent(4, gl.AccountCode);
                    table.CloseElement();

                    table.OpenElement(5, "td");
                    table.AddContent(6, gl.Description);
                    // When a GL item still has line item ids, an info icon with a tooltip is added
                    // beside the description; its span is no-print, so the warning stays off
                    // paper.
                    if (gl.LineItemIds.Count > 0)
                    {
                        table.OpenElement(7, "span");
                        table.AddAttribute(8, "class", "no-print");
                        table.OpenComponent<MudTooltip>(9);
                        table.AddComponentParameter(10, "Text", "There are unmapped line items. Check the API response.");
                        table.AddAttribute(11, "ChildContent", (RenderFragment)(tooltip =>
                        {
                            tooltip.OpenComponent<MudIconButton>(0);
                            tooltip.AddComponentParameter(1, "Size", Size.Small);
                            tooltip.AddComponentParameter(2, "Icon", Icons.Material.Filled.Info);
                            tooltip.CloseComponent();
                        }));
                        table.CloseComponent();
                        table.CloseElement();
                    }
                    table.CloseElement();

                    table.OpenElement(12, "td");
                    // All three amount columns go through CurrencyHelper.FormatCurrency, the same
                    // formatter used for the totals.
                    table.AddContent(13, CurrencyHelper.FormatCurrency(gl.Amount));
                    table.CloseElement();

                    table.OpenElement(14, "td");
                    table.AddContent(15, CurrencyHelper.FormatCurrency(gl.AmountGst));
                    table.CloseElement();

                    table.OpenElement(16, "td");
                    table.AddContent(17, CurrencyHelper.FormatCurrency(gl.AmountInclGst));
                    table.CloseElement();

                    table.CloseElement();
                }
                table.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps content in a flat MudPaper (elevation 0) with small padding and no margin; used
        /// for both the toolbar and the summary.
        /// </summary>
        private static void RenderPaper(RenderTreeBuilder builder, RenderFragment content)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Elevation", 0);
            builder.AddComponentParameter(2, "Class", "pa-2 ma-0");
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
        }

        /// <summary>
        /// The region lets the caller pass any sequence number while the inner frames always use 0
        /// to 2. Justify is set only when given, otherwise MudGrid keeps its default.
        /// </summary>
        private static void RenderGrid(RenderTreeBuilder builder, int sequence, Justify? justify, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudGrid>(0);
            if (justify.HasValue)
            {
                builder.AddComponentParameter(1, "Justify", justify.Value);
            }
            builder.AddAttribute(2, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// xs is always set; md, Class and Style are added only when non-null. For example,
        /// RenderDetail passes xs 6 and md 6 for half-width cells.
        /// </summary>
        private static void RenderItem(RenderTreeBuilder builder, int sequence, int xs, int? md, string cssClass, string style, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudItem>(0);
            builder.AddComponentParameter(1, "xs", xs);
            if (md.HasValue)
            {
                builder.AddComponentParameter(2, "md", md.Value);
            }
            if (cssClass != null)
            {
                builder.AddComponentParameter(3, "Class", cssClass);
            }
            if (style != null)
            {
                builder.AddComponentParameter(4, "Style", style);
            }
            builder.AddAttribute(5, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Class is added only when cssClass is non-null, as for the headings that need vertical
        /// padding.
        /// </summary>
        private static void RenderText(RenderTreeBuilder builder, int sequence, Typo typo, string cssClass, RenderFragment content)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<MudText>(0);
            builder.AddComponentParameter(1, "Typo", typo);
            if (cssClass != null)
            {
                builder.AddComponentParameter(2, "Class", cssClass);
            }
            builder.AddAttribute(3, "ChildContent", content);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Emits a half-width cell holding a nested grid that splits it into a bold label half and
        /// a value half. The label is inserted as markup, so callers pass fixed text; the value
        /// goes through AddContent and is shown as its string form.
        /// </summary>
        private static void RenderDetail(RenderTreeBuilder builder, int sequence, string label, object value, bool alignLabelRight)
        {
            RenderItem(builder, sequence, 6, 6, "py-1", null, row =>
                RenderGrid(row, 0, null, cells =>
                {
                    // alignLabelRight pushes the label text to the right edge of its half, next to
                    // the value.
                    RenderItem(cells, 0, 6, null, null, alignLabelRight ? "text-align: right;" : null, labelCell =>
                        RenderText(labelCell, 0, Typo.body1, null, text => text.AddMarkupContent(0, $"<b>{label}</b>")));
                    RenderItem(cells, 1, 6, null, null, null, valueCell =>
                        RenderText(valueCell, 0, Typo.body1, null, text => text.AddContent(0, value)));
                }));
        }

        /// <summary>
        /// One full-width row: the label takes 3 of 12 columns and each of the three amounts takes
        /// 3, filling 3 + 3 + 3 + 3 = 12.
        /// </summary>
        private static void RenderTotals(RenderTreeBuilder builder, int sequence, string label, decimal amountExclGst, decimal amountGst, decimal amountInclGst)
        {
            RenderItem(builder, sequence, 12, null, "py-1", null, row =>
                RenderGrid(row, 0, null, cells =>
                {
                    RenderItem(cells, 0, 3, null, null, null, labelCell =>
                        RenderText(labelCell, 0, Typo.body1, null, text => text.AddMarkupContent(0, $"<b>{label}</b>")));
                    RenderAmount(cells, 1, "GST excl.", amountExclGst);
                    RenderAmount(cells, 2, "GST", amountGst);
                    RenderAmount(cells, 3, "GST incl.", amountInclGst);
                }));
        }

        /// <summary>
        /// Shows a bold label, a space, then the formatted amount, all inside one body text block.
        /// </summary>
        private static void RenderAmount(RenderTreeBuilder builder, int sequence, string label, decimal amount)
        {
            RenderItem(builder, sequence, 3, null, null, null, cell =>
                RenderText(cell, 0, Typo.body1, null, text =>
                {
                    text.AddMarkupContent(0, $"<b>{label}</b> ");
                    text.AddContent(1, CurrencyHelper.FormatCurrency(amount));
                }));
        }

        /// <summary>
        /// Two line breaks leave room for a handwritten signature above the divider, and the
        /// caption prints below it.
        /// </summary>
        private static void RenderSignature(RenderTreeBuilder builder, int sequence, string caption)
        {
            RenderItem(builder, sequence, 6, null, null, null, cell =>
            {
                cell.AddMarkupContent(0, "<br>\r\n        <br>");
                cell.OpenComponent<MudDivider>(1);
                cell.CloseComponent();
                RenderText(cell, 2, Typo.body2, null, text => text.AddContent(0, caption));
            });
        }
    }
}
