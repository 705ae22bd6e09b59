/*
 * Loads an account's transactions, keeps only the open ones, shows them in a transaction grid and
 * opens a PDF download dialog for the transaction a user picks. On first load the account number
 * drives the fetch that fills the grid's item list. When the grid asks for a dialog, the chosen
 * transaction's reference and type are stored in fields. The dialog's file callback later reads
 * those fields to fetch the invoice or statement and pick a file by type. The callback therefore
 * depends on a dialog having been opened first.
 */
using Microsoft.AspNetCore.Authorization;
using MudBlazor;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Controls.ViewModels.Finance;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Controls.General;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Linq;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.GeneralControls;
using System;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Client.Pages.Accounts.Tabs
{
    [Authorize]
    public class AccountFinance : ComponentBase
    {
        [Parameter] public string OrgCode { get; set; } = string.Empty;

        [Inject] public IDialogService? DialogService { get; set; }

        [Parameter] public AccountDetailViewModel? AccountDetail { get; set; }

        [CascadingParameter] public required OrgService OrgService { get; set; }

        List<TransactionViewModel> _items = new();

        List<TransactionViewModel> _itemsSelected = new();
        private bool _loading;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // The grid receives the loading flag, the open items, the org code, the dialog
            // callback and the account number.
            builder.OpenElement(0, "div");
            builder.OpenComponent<AlsalioTransactionGrid>(1);
            builder.AddComponentParameter(2, "Loading", _loading);
            builder.AddComponentParameter(3, "Items", _items);
            builder.AddComponentParameter(4, "OrgCode", OrgCode);
            // The method group is wrapped as an Action so the grid can invoke it when a row's
            // dialog is requested.
            builder.AddComponentParameter(5, "OpenTransactionDialog", new Action<TransactionViewModel>(OpenTransactionDialog));
            builder.AddComponentParameter(6, "AccountNumber", AccountDetail?.AccountNumber);
            builder.CloseComponent();
            builder.CloseElement();
        }

        protected override async Task OnInitializedAsync()
        {
            // With no account number the method returns before loading starts, so the grid stays
            // empty and never shows as loading.
            string? accNumber = AccountDetail?.AccountNumber ?? string.Empty;
            if (string.IsNullOrWhiteSpace(accNumber))
                return;

            _loading = true;

            var transactions = await OrgService?.Api.Account[accNumber].Transactions.ListAsync()!;
            // When the total count is zero, the list keeps its initial empty value.
            if (transactions.TotalCount != 0)
            {
                // Each record is mapped first and then filtered by status. For example, five
                // records with two Open gives a grid of two rows.
                _items = transactions.Items.Select(r => r.ToTransactionViewModel()).Where(i => i.Status == FinancialStatuses.Open).ToList();
            }
            // Blazor re-renders after this method completes, so the grid sees the final flag and
            // items.
            _loading = false;
        }

        private void OnSelectedItemsChanged(IEnumerable<TransactionViewModel> items)
        {
            // Copies the selection into a new list, so later changes to the source sequence do not
            // reach this field.
            _itemsSelected = items.ToList();
        }

        private string _selectedTransactionNumber = string.Empty;
        private async void OpenTransactionDialog(TransactionViewModel transaction)
        {
            // Both fields are overwritten before the check, so an invalid row still replaces the
            // previous selection.
            _selectedTransactionNumber = transaction.TransactionRef;
            _transactionType = transaction.Type;
            if (string.IsNullOrEmpty(_selectedTransactionNumber) || !_transactionType.HasValue)
            {
                return;
            }

            // Every dialog offers the detailed invoice PDF, and statements also offer the
            // statement PDF.
            List<FileLinkType> filesList = new(1)
            {
                FileLinkType.DetailedInvoicePdf,
            };

            if (_transactionType == AccountFinanceType.Statement)
                filesList.Add(FileLinkType.StatementPdf);

            // For example, org "ABC", type Statement and reference "S100" give the URL
            // "/Org/ABC/Finance/Statement/S100" and the title "Statement S100".
            DialogParameters? parameters = new()
            {
                {"Entity", _transactionType.ToString()},
                {"NavigateUrl", $"/Org/{OrgCode}/Finance/{_transactionType.ToString()}/{_selectedTransactionNumber}"},
                {"Title", $"{_transactionType.ToString()} {_selectedTransactionNumber}"},
                {"GetFilesList", new Func<FileLinkType, Task<List<PortalFileLinkItemDto>>>(GetFilesList)},
                {"FileTypesToDownload", filesList }
            };

            var options = new DialogOptions { MaxWidth = MaxWidth.False, FullWidth = true, NoHeader = true };

            // Awaits the dialog's result, so the method resumes only once the dialog closes, and
            // the result is discarded.
            await DialogService?.Show<AlsalioPdfDownloadDialog>(null, parameters, options)!.Result!;
        }
        /// <summary>
        /// While this is null, the switch in the fetch methods matches no case and returns an empty
        /// item.
        /// </summary>
        private AccountFinanceType? _transactionType = null;
        /// <summary>
        /// Returns the stored transaction's detailed invoice PDF link. It returns an empty item
        /// when the service is null, the type matches no case or no such file exists.
        /// </summary>
        private async Task<PortalFileLinkItemDto> GetFileToDownload()
        {
            if (OrgService is not null)
            {
                PortalFileLinkItemDto? downloadFileItem = new();
                switch (_transactionType)
                {
                    case AccountFinanceType.Invoice:
                        downloadFileItem = (await OrgService.Api.Invoice[_selectedTransactionNumber].DataAsync()).Files.FirstOrDefault(file => file.Type == FileLinkType.DetailedInvoicePdf);
                        break;
                    case AccountFinanceType.Statement:
                        downloadFileItem = (await OrgService.Api.Statement[_selectedTransactionNumber].DataAsync()).Files.FirstOrDefault(file => file.Type == FileLinkType.DetailedInvoicePdf);
                        break;
                }

                return downloadFileItem ?? new PortalFileLinkItemDto();
            }

            return new PortalFileLinkItemDto();

        }

        /// <summary>
        /// Invoked by the dialog with a file type. It fetches the invoice or statement by the
        /// stored reference and returns a one-item list holding the first file of that type, or an
        /// empty list.
        /// </summary>
        private async Task<List<PortalFileLinkItemDto>> GetFilesList(FileLinkType type)
        {
            try
            {
                if (OrgService is not null)
                {
                    PortalFileLinkItemDto? downloadFileItem = null;
                    switch (_transactionType)
                    {
                        case AccountFinanceType.Invoice:
                            downloadFileItem = (await OrgService.Api.Invoice[_selectedTransactionNumber].DataAsync()).Files.FirstOrDefault(file => file.Type == type);
                            break;
                        case AccountFinanceType.Statement:
                            downloadFileItem = (await OrgService.Api.Statement[_selectedTransactionNumber].DataAsync()).Files.FirstOrDefault(file => file.Type == type);
                            break;
                    }


                    if (downloadFileItem is not null)
                        return new List<PortalFileLinkItemDto> { downloadFileItem };
                }
            }
            catch (Exception e)
            {
                // API errors are written to the console and swallowed, so the dialog receives an
                // empty list instead of an exception.
                Console.WriteLine(e);
            }

            return new List<PortalFileLinkItemDto>();
        }
    }
}
