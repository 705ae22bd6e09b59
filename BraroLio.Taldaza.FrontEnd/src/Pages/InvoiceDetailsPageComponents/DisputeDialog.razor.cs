/*
 * Collects a reason code and an optional comment and submits a dispute for one invoice line item,
 * a list of line items, or a whole invoice summary, drawing the dialog by hand with
 * RenderTreeBuilder. Incoming parameters are copied into a private form model in
 * OnParametersSetAsync, which also builds the read-only line item text. The render methods read
 * that model, and RaiseDispute picks the request shape from it. On success the dialog closes and
 * OnDisputeRaised receives an id or a count. On failure the exception message is kept and shown in
 * an alert on the next render.
 */
using System.Linq.Expressions;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Portal.Controls.GeneralControls;

namespace BraroLio.Taldaza.FrontEnd.Pages.InvoiceDetailsPageComponents
{
    public class DisputeDialog : ComponentBase
    {
        [Inject] private ITaldazaServiceFactory TaldazaServiceFactory { get; set; } = default!;
        /// <summary>
        /// Created once from OrgCode in OnInitializedAsync, so a later change to OrgCode does not
        /// swap the service.
        /// </summary>
        private ITaldazaService _taldazaService;

        [Parameter] public List<int> InvoiceLineItemIdList { get; set; } = new List<int>();

        [Parameter] public Dictionary<int,string> LineItemDisplayIdMap { get; set; } = new Dictionary<int, string>();

        [Parameter] public string OrgCode { get; set; } = "";

        [Parameter] public List<DisputeCodeItemDto> DisputeCodes { get; set; } = new List<DisputeCodeItemDto>();

        /// <summary>
        /// When non-empty, this text is shown as given instead of text built from
        /// InvoiceLineItemIdList and LineItemDisplayIdMap.
        /// </summary>
        [Parameter]
        public string InvoiceLineItems { get; set; } = "";
        /// <summary>
        /// Overwritten by the component reference captured when RenderDialogContent renders the
        /// form.
        /// </summary>
        private MudForm _form = new MudForm();
        private DisputeFormModel _dispute = new DisputeFormModel();
        private string _invoiceLineItemsAsText= string.Empty;
        /// <summary>
        /// An empty value means no alert is rendered. The catch in RaiseDispute sets it.
        /// </summary>
        private string _errorMessage= string.Empty;
        [CascadingParameter] public MudDialogInstance MudDialog { get; set; }

        [Parameter]
        public EventCallback<DisputeDetailCreateDto> OnRaiseDispute { get; set; }
        /// <summary>
        /// Zero means unset. A non-zero value takes precedence over InvoiceLineItemIdList and
        /// InvoiceSummaryId both here and when submitting.
        /// </summary>
        [Parameter]
        public int InvoiceLineItemId { get; set; } =0;
        [Parameter]
        public int InvoiceSummaryId { get; set; } =0;
        [Parameter]
        public EventCallback<int> OnDisputeRaised { get; set; }

        /// <summary>
        /// Passes the content and the buttons to MudDialog as its two render fragments. The
        /// sequence numbers are fixed literals so that the renderer can diff frames across renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudBlazor.MudDialog>(0);
            builder.AddAttribute(1, "DialogContent", (RenderFragment)RenderDialogContent);
            builder.AddAttribute(2, "DialogActions", (RenderFragment)RenderDialogActions);
            builder.CloseComponent();
        }

        private void RenderDialogContent(RenderTreeBuilder builder)
        {
            // The alert shows a fixed sentence followed by the raw exception message.
            if (!string.IsNullOrEmpty(_errorMessage))
            {
                builder.OpenComponent<AlsalioAlert>(0);
                builder.AddAttribute(1, "Severity", Severity.Error);
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(alertBuilder =>
                {
                    alertBuilder.AddContent(0, "An error occurred while raising the dispute, please try again. ");
                    alertBuilder.AddContent(1, _errorMessage);
                }));
                builder.CloseComponent();
            }

            // Sequence numbers continue from 3 after the alert's 0 to 2, so the form keeps the
            // same frame identity whether or not the alert is present.
            builder.OpenComponent<MudForm>(3);
            builder.AddAttribute(4, "Model", _dispute);
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderFormFields);
            builder.AddComponentReferenceCapture(6, form => _form = (MudForm)form);
            builder.CloseComponent();
        }

        private void RenderFormFields(RenderTreeBuilder builder)
        {
            // Uses the same precedence as RaiseDispute. If the id is 0 and the list is empty, no
            // line item field is shown, which is the invoice summary case.
            if (_dispute.InvoiceLineItemId != 0)
            {
                builder.OpenComponent<MudTextField<string>>(0);
                // An id missing from the map shows as an empty field.
                builder.AddAttribute(1, "Value", LineItemDisplayIdMap.GetValueOrDefault(_dispute.InvoiceLineItemId, ""));
                builder.AddAttribute(2, "Label", "Invoice Line Item");
                builder.AddAttribute(3, "ReadOnly", true);
                builder.CloseComponent();
            }
            else if (_dispute.InvoiceLineItemIdList.Count > 0)
            {
                builder.OpenComponent<MudTextField<string>>(4);
                builder.AddAttribute(5, "Value", _invoiceLineItemsAsText);
                builder.AddAttribute(6, "Label", "Invoice Line Items");
                builder.AddAttribute(7, "ReadOnly", true);
                builder.AddAttribute(8, "AutoGrow", true);
                builder.CloseComponent();
            }

            builder.OpenComponent<MudSelect<string>>(9);
            // The For expression ties the select to the model property for MudForm. The value
            // changes only through the ValueChanged callback below.
            builder.AddAttribute(10, "For", (Expression<Func<string>>)(() => _dispute.ReasonCode));
            builder.AddAttribute(11, "Label", "Reason Code");
            builder.AddAttribute(12, "Dense", true);
            builder.AddAttribute(13, "AnchorOrigin", Origin.BottomCenter);
            builder.AddAttribute(14, "Value", _dispute.ReasonCode);
            // Creating the callback with this as receiver makes the component re-render after the
            // assignment.
            builder.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _dispute.ReasonCode = value; }));
            builder.AddAttribute(16, "ChildContent", (RenderFragment)RenderReasonCodeItems);
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(17);
            builder.AddAttribute(18, "For", (Expression<Func<string>>)(() => _dispute.ReasonComment));
            builder.AddAttribute(19, "Label", "Reason Comment");
            // The input stops at 240 characters.
            builder.AddAttribute(20, "MaxLength", 240);
            builder.AddAttribute(21, "Value", _dispute.ReasonComment);
            builder.AddAttribute(22, "ValueChanged", EventCallback.Factory.Create<string>(this, value => { _dispute.ReasonComment = value; }));
            builder.CloseComponent();
        }

        private void RenderReasonCodeItems(RenderTreeBuilder builder)
        {
            // Sorted by ascending Priority; OrderBy is stable, so ties keep their input order.
            // Each entry is labelled "Code - Description" and submits only Code.
            foreach (var code in DisputeCodes.OrderBy(x => x.Priority))
            {
                builder.OpenComponent<MudSelectItem<string>>(0);
                builder.AddAttribute(1, "Value", code.Code);
                builder.AddAttribute(2, "ChildContent", (RenderFragment)(itemBuilder => itemBuilder.AddContent(0, code.Code + " - " + code.Description)));
                builder.CloseComponent();
            }
        }

        private void RenderDialogActions(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudButton>(0);
            // Cancel only dismisses the cascading dialog instance and raises no callback.
            builder.AddAttribute(1, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "Cancel")));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(3);
            builder.AddAttribute(4, "Color", Color.Warning);
            builder.AddAttribute(5, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, RaiseDispute));
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(buttonBuilder => buttonBuilder.AddContent(0, "Raise Dispute")));
            builder.CloseComponent();
        }

        protected override async Task OnInitializedAsync()
        {
            // Runs before the first OnParametersSetAsync, so the service exists before any submit.
            _taldazaService = this.TaldazaServiceFactory.CreateService(OrgCode);
            await base.OnInitializedAsync();
        }
        protected override async Task OnParametersSetAsync()
        {
            // Runs on every parameter update and refreshes only the target fields, so a reason
            // code or comment already chosen is kept.
            _dispute.InvoiceLineItemId = InvoiceLineItemId;
            // Assigns the same list reference, so the model and the parameter share one list.
            _dispute.InvoiceLineItemIdList = InvoiceLineItemIdList;
            _dispute.InvoiceSummaryId = InvoiceSummaryId;

            // Example: ids [7, 9] with map {7:"A", 9:"B"} build "A, B, ", which is trimmed to "A,
            // B". Ids missing from the map are skipped.
            if (!string.IsNullOrEmpty(InvoiceLineItems))
            {
                _invoiceLineItemsAsText = InvoiceLineItems;
            }
            else if (InvoiceLineItemIdList.Count > 0)
            {
                _invoiceLineItemsAsText = string.Empty;
                foreach (var id in InvoiceLineItemIdList){
                    if (LineItemDisplayIdMap.TryGetValue(id, out var lineItem)){
                        _invoiceLineItemsAsText += lineItem + ", ";
                    }
                }
            }
            // Removes any trailing run of commas and spaces, including one at the end of supplied
            // InvoiceLineItems text.
            _invoiceLineItemsAsText = _invoiceLineItemsAsText.TrimEnd(',', ' ');

            await base.OnParametersSetAsync();
        }

        private void Cancel()
        {
            MudDialog.Cancel();
        }


        /// <summary>
        /// Chooses the single line item, then the list, then the invoice summary. If all three are
        /// empty, nothing is sent and the dialog stays open.
        /// </summary>
        private async Task RaiseDispute()
        {
            try
            {
                if (_dispute.InvoiceLineItemId != 0)
                {
                    DisputeDetailCreateDto dispute = new()
                    {
                        InvoiceLineItemId = _dispute.InvoiceLineItemId,
                        ReasonCode = _dispute.ReasonCode,
                        ReasonComment = _dispute.ReasonComment
                    };

                    // The overload of CreateAsync is chosen by the DTO type; each target kind has
                    // its own request shape.
                    var result = await _taldazaService.Dispute.CreateAsync(dispute);
                    // Closing comes only after CreateAsync returns, so a thrown exception leaves
                    // the dialog open with the error shown. The callback receives the new
                    // DisputeDetailId here.
                    MudDialog.Close();
                    await OnDisputeRaised.InvokeAsync(result.DisputeDetailId);
                }
                else if (_dispute.InvoiceLineItemIdList.Count > 0)
                {
                    DisputeDetailBulkCreateDto dispute = new()
                    {
                        InvoiceLineItemIds = _dispute.InvoiceLineItemIdList,
                        ReasonCode = _dispute.ReasonCode,
                        ReasonComment = _dispute.ReasonComment
                    };

                    var result = await _taldazaService.Dispute.CreateAsync(dispute);
                    MudDialog.Close();
                    // For bulk creation the callback receives the number of returned items rather
                    // than an id.
                    await OnDisputeRaised.InvokeAsync(result.Count  );
                }
                else if (_dispute.InvoiceSummaryId != 0)
                {
                    // The invoice-level DTO names its comment field Comments, not ReasonComment.
                    DisputeInvoiceDto dispute = new()
                    {
                        InvoiceSummaryId = _dispute.InvoiceSummaryId,
                        ReasonCode = _dispute.ReasonCode,
                        Comments = _dispute.ReasonComment
                    };

                    var result = await _taldazaService.Dispute.CreateAsync(dispute);
                    MudDialog.Close();
                    await OnDisputeRaised.InvokeAsync(result.Count);
                }
            }
            catch (Exception ex)
            {
                // The exception is written to the console. The stored message appears because
                // Blazor re-renders after the click handler completes.
                Console.WriteLine(ex);
                _errorMessage = ex.Message;
            }
        }


        // Internal model to bind form fields
        private class DisputeFormModel
        {
            /// <summary>
            /// Zero means no target. These three fields pick the render branch and the submit
            /// branch.
            /// </summary>
            public int InvoiceLineItemId { get; set; }
            public int InvoiceSummaryId { get; set; }
            public List<int> InvoiceLineItemIdList { get; set; } = new();
            public string ReasonCode { get; set; } = string.Empty;
            public string ReasonComment { get; set; } = string.Empty;
        }
    }
}
