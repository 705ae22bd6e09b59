using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Taldaza.SharedModel;
using System.Text.Json;
using Microsoft.JSInterop;
using BraroLio.Taldaza.FrontEnd.Helpers;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Common.Helpers;
using BraroLio.Common.Extensions;
using Microsoft.AspNetCore.Components.Forms;
using BraroLio.Taldaza.SharedModel.Dto;
using BraroLio.Taldaza.SharedModel.Enums;

namespace BraroLio.Taldaza.FrontEnd.Pages.ReconPageComponents
{
    /// <summary>
    /// Page component to import the resolution response files
    /// </summary>
    public partial class ResolutionImportWizard : ComponentBase
    {
        /// <summary>
        /// Reference to the dialog instance hosting this component
        /// </summary>
        [CascadingParameter]
        MudDialogInstance MudDialog { get; set; }
        /// <summary>
        /// Taldaza service instance used to perform various operations
        /// </summary>
        ITaldazaService _taldazaService;
        /// <summary>
        /// Reference to the Mud dialog service
        /// </summary>
        [Inject] IDialogService _dialogService { get; set; }
        /// <summary>
        /// Reference to the Javascript runtime.
        /// Used to access the Javascript functions
        /// </summary>
        [Inject] IJSRuntime Js { get; set; }
        /// <summary>
        /// List composed from the uploaded file containing the  Invoice ids, Line ids and the responses
        /// </summary>
        List<TaldazaReconReviewModel> _lineIdentifiers = new List<TaldazaReconReviewModel>();
        /// <summary>
        /// List containing the dispute responses for the uploaded file
        /// </summary>
        List<LineItemReviewItemDto> _invoiceLineReviewItems = new List<LineItemReviewItemDto>();
        /// <summary>
        /// While this is non-empty, the Next button on step 1 is hidden and an error alert shows on
        /// every step except 3. Step 3 appends it to its own failure text instead.
        /// </summary>
        string _pageError = string.Empty;
        MudDataGrid<LineItemReviewItemDto> _dataGrid;
        string _searchString = "";
        /// <summary>
        /// Wizard step: 0 is upload, 1 is line review, 2 is the dispute summary and 3 is the commit
        /// result. The markup switches on this value, so the meaning of each number must stay in
        /// step with the razor file.
        /// </summary>
        int _wizardFormIndex;
        bool _isDisputeSuccess = false;
        int _disputeCount = 0;
        /// <summary>
        /// Organisation code used to create the service instance
        /// </summary>
        [Parameter] public string OrgCode { get; set; } = "";
        /// <summary>
        /// Initialize.
        /// Set the Wizard index to 0
        /// </summary>
        protected override Task OnInitializedAsync()
        {
            _wizardFormIndex = 0;
            // The service is built once from OrgCode at initialisation. Changes to OrgCode after
            // that do not reach it.
            _taldazaService = TaldazaServiceFactory.CreateService(OrgCode);
            return base.OnInitializedAsync();
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();
        }

        /// <summary>
        /// Access the Taldaza service factory to create the service instance
        /// </summary>
        [Inject] ITaldazaServiceFactory TaldazaServiceFactory { get; set; }
        /// <summary>
        /// Returns a stream over the UTF-8 bytes of the given csv text
        /// </summary>
        /// <returns></returns>
        Stream GetFileStream(string csv)
        {
            // The stream is built with UTF8Encoding.UTF8.GetBytes, which writes no byte-order
            // mark. For example, "a,b" becomes 3 bytes.
            return new MemoryStream(UTF8Encoding.UTF8.GetBytes(csv));
        }

        /// <summary>
        /// Stores the user provided search string and reloads the data grid
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private async Task OnSearchStringChanged(string value)
        {
            _searchString = value;
            await _dataGrid.ReloadServerData();
        }

        /// <summary>
        /// Closes the dialog by calling the OK method
        /// </summary>
        private void Done()
        {
            MudDialog.Close(DialogResult.Ok(true));
        }

        /// <summary>
        /// Closes the dialog by calling the Cancel method
        /// </summary>
        private void Cancel()
        {
            MudDialog.Cancel();
        }

        /// <summary>
        /// Calling this method will increment the wizard form index by 1
        /// </summary>
        private async void Next(bool? commit = false)
        {
            if (_wizardFormIndex == 0)
            {
                // Step 0 is never advanced from here. Only the upload callbacks move the wizard
                // forward.
                StateHasChanged();
                return;
            }
            else if (_wizardFormIndex == 1 && string.IsNullOrEmpty(_pageError))
            {
                _wizardFormIndex++;
                StateHasChanged();
                return;
            }
            else if (_wizardFormIndex == 2 && string.IsNullOrEmpty(_pageError))
            {
                // If the user declines the confirmation, the wizard stays on the summary step and
                // nothing is sent.
                if (!await _dialogService.ConfirmCreate())
                {
                    return;
                }
                try
                {
                    // This filter must match the one used by the summary fields on step 2, so that
                    // the numbers the user confirmed are the lines that get created.
                    var newDisputes = _invoiceLineReviewItems
                                        .Where(x => x.DisputeStatus.ToLower() == "yes" && x.CurrentDisputeStatus == null)
                                        .ToList();
                    if (!newDisputes.Any())
                    {
                        _pageError = "No new disputes found to commit";
                        // This returns without advancing, so the wizard stays on step 2 and the
                        // error shows above the summary.
                        return;
                    }

                    var result = await _taldazaService.Dispute.CreateAsync(
                                                    newDisputes.Select(x =>
                                                    {
                                                        return new DisputeDetailCreateDto
                                                        {
                                                            InvoiceLineItemId = x.InvoiceLineId,
                                                            ReasonCode = x.DisputeCode,
                                                            StatusCode = eDisputeDetailStatus.New,
                                                            ReasonComment = x.SettlementComment,
                                                        };
                                                    }).ToList()
                                                );
                    // A null or empty result counts as failure. The wizard stays on step 2 rather
                    // than reaching the result page.
                    if (result == null || !result.Any())
                    {
                        _pageError = "Failed to create disputes";
                        return;
                    }
                    _disputeCount = result.Count;
                    _isDisputeSuccess = true;
                    _pageError = string.Empty;
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    _pageError = e.GetExceptionMessage();
                }

                // Both success and a thrown exception reach step 3. _isDisputeSuccess decides
                // which alert that page shows.
                _wizardFormIndex++;
                StateHasChanged();
                return;
            }
            StateHasChanged();
        }

        /// <summary>
        /// Use the items selected from the data grid for export
        /// </summary>
        /// <param name="stat"></param>
        private void OnUseSelectedFlagChanged(bool stat)
        {
            _useSelectedItems = stat;
        }
        bool _useSelectedItems;

        private async Task UploadTaldazaServerFile(IBrowserFile file)
        {
            Console.WriteLine("Uploading file " + file?.Name);
            try
            {
                // The extension check compares the text after the last dot and is case-sensitive.
                // For example, "report.csv" passes, but "report.CSV" and a name with no dot are
                // rejected.
                if (file.Name.Split('.').Last() != "csv")
                {
                    _pageError = "Invalid file format. Please upload a CSV file";
                    return;
                }
                // Get the list of identifiers from the file
                _lineIdentifiers = await TaldazaFileHelper.ProcessTaldazaReconImportFile(file);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                _pageError = e.GetExceptionMessage();
            }
            finally
            {
                // This runs on every path, including the rejected-extension return and a failed
                // parse. In those cases _lineIdentifiers keeps its earlier contents, which start
                // as an empty list.
                await FileUploadComplete();
            }
        }
        async Task FileUploadComplete()
        {
            Console.WriteLine($"FileUploadComplete {_lineIdentifiers.Count()}");
            try
            {
                //Create a list of requests containing the LineIdentifier and Invoice Number
                var requests = new List<TaldazaInvoiceReviewRequest>();
                requests.AddRange(_lineIdentifiers.Select(x => new TaldazaInvoiceReviewRequest
                {
                    InvoiceNumber = x.Invoice,
                    LineIdentifier = x.TaldazaLine
                }));
                Console.WriteLine($"Request count: {requests.Count}");
                var items = await _taldazaService.LineItems.ListAsync(requests);
                if (!items.Any())
                {
                    _pageError = $"No TALDAZA invoice lines matched.Please check the file";
                    StateHasChanged();
                    return;
                }
                Console.WriteLine($"Items count: {items.Count()}");
                _invoiceLineReviewItems = items.Select(x => (LineItemReviewItemDto)x).ToList();

                for (int i = 0; i < _invoiceLineReviewItems.Count(); i++)
                {
                    // Invoice and line are compared case-insensitively. If the file has duplicate
                    // rows for the same invoice and line, the first row wins.
                    var response = _lineIdentifiers
                                .FirstOrDefault(x => x.Invoice.ToLower() == _invoiceLineReviewItems[i].Invoice.ToLower() &&
                                                x.TaldazaLine.ToLower() == _invoiceLineReviewItems[i].TaldazaLine.ToLower());
                    if (response == null)
                    {
                        // The service may return lines that no file row matches. These lines stay
                        // in the grid, flagged as errors.
                        _invoiceLineReviewItems[i].Errors.Add("No matching line found in the uploaded file");
                    }
                    else
                    {
                        Console.WriteLine($"Matched: {_invoiceLineReviewItems[i].TaldazaLine}");

                        _invoiceLineReviewItems[i].ApplyTo(response);
                        // Lines that are already disputed stay in the list but get a warning. They
                        // are left out at commit by the CurrentDisputeStatus == null filter.
                        if (_invoiceLineReviewItems[i].CurrentDisputeStatus != null)
                        {
                            _invoiceLineReviewItems[i].Warnings.Add("This line is already in dispute and will be ignored");
                        }
                    }
                }
                Console.WriteLine($"{_invoiceLineReviewItems.ToJson()}");
                // The "yes" test is case-insensitive. A file whose rows are all "no" therefore
                // sets _pageError, which blocks moving past the review step.
                if (!_invoiceLineReviewItems.Any(x => x.DisputeStatus.ToLower() == "yes"))
                {
                    _pageError = "Uploaded file does not have any item marked as dispute.";
                }
                else
                {
                    _pageError = "";
                }
                // The wizard moves to the review step even when _pageError is set, so the user can
                // see the grid and the line errors. The non-empty error keeps the Next button
                // hidden.
                _wizardFormIndex++;
                StateHasChanged();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                _pageError = "Failed to upload the file";
            }
            // This runs after the try block has finished. It moves to step 1 only if the wizard is
            // still on step 0 with no error and at least one identifier was read from the file.
            if (string.IsNullOrEmpty(_pageError) && _lineIdentifiers.Any() && _wizardFormIndex == 0)
            {
                _wizardFormIndex = 1;
            }
            StateHasChanged();
        }
        /// <summary>
        /// Clear the upload error if any
        /// </summary>
        private void ClearFileUploadError()
        {
            _pageError = string.Empty;
        }
    }
}
