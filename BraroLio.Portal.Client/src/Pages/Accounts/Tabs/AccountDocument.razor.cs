/*
 * Code-behind for an authorized account tab that lists an account's documents in a server-paged
 * MudDataGrid, filters them, adds new ones through a dialog and downloads the selected ones as one
 * zip. The grid calls ServerReload for each page, which clears the selection, queries the org API
 * through LoadDocumentPagedAsync and records the total count. Long operations run inside
 * IsBusyFor, whose shared counter drives IsBusy. Selection changes are deduplicated into
 * _selectedItems, which HandleDownloadFiles sends to the API before streaming the result to the
 * browser through JS interop.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.JSInterop;
using MudBlazor;
using System.Runtime.InteropServices;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Controls.Accounts.Documents;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Accounts.Tabs
{
    [Authorize]
    public partial class AccountDocument
    {
        #region | Variable Declaration |

        private long _isBusy;
        private int _totalItems;
        /// <summary>
        /// Built once per instance, this maps every AccountDocumentType value to its description
        /// text.
        /// </summary>
        private Dictionary<AccountDocumentType, string> _documentTypes = Enum.GetValues<AccountDocumentType>().ToDictionary(x => x, x => x.GetDescription());
        private MudDataGrid<AccountDocumentDataDto> _gridRef;
        private AccountDocumentFilter _filter = new AccountDocumentFilter();
        private List<AccountDocumentDataDto> _selectedItems = new();
        private System.Globalization.CultureInfo _cultureInfo = new System.Globalization.CultureInfo("en-AU");
        #endregion

        #region | Passing Values/parameter|
        [CascadingParameter]
        public required OrgService OrgService { get; set; }

        [Inject]
        public required IDialogService Dialog { get; set; }

        [Inject]
        private IJSRuntime Js { get; set; }

        [Inject]
        public required ISnackbar Snackbar { get; set; }

        [Parameter]
        public string OrgCode { get; set; }

        [Parameter]
        public AccountDetailViewModel AccountDetail { get; set; }

        #endregion
        /// <summary>
        /// This is null while AccountDetail is null, which makes LoadDocumentPagedAsync return an
        /// empty result.
        /// </summary>
        private string _accountNumber => AccountDetail?.AccountNumber;
        #region | Properties |
        /// <summary>
        /// IsBusy is true while any IsBusyFor call is pending, because overlapping calls each add
        /// one to the counter.
        /// </summary>
        public bool IsBusy => Interlocked.Read(ref _isBusy) > 0;
        #endregion

        #region | Methods |

        /// <summary>
        /// The finally block decrements the counter even when the work throws. For example, two
        /// overlapping loads raise it to 2, and it drops to 1 after the first ends, so IsBusy stays
        /// true.
        /// </summary>
        protected async Task IsBusyFor(Func<Task> unitOfWork)
        {
            Interlocked.Increment(ref this._isBusy);
            try
            {
                await unitOfWork();
            }
            finally
            {
                Interlocked.Decrement(ref this._isBusy);
            }
        }

        /// <summary>
        /// The action runs before StateHasChanged, so the re-render shows the new values.
        /// </summary>
        private void SetState(Action action)
        {
            action();
            StateHasChanged();
        }
        private async Task OpenDialogAsync()
        {
            var options = new DialogOptions()
            {
                MaxWidth = MaxWidth.Medium,
                CloseOnEscapeKey = true,
                FullWidth = true,
                CloseButton = true
            };
            var parameters = new DialogParameters<AccountDocumentForm>
            {
                { x => x.AccountNumber, _accountNumber }
            };
            var dialog = await this.Dialog.ShowAsync<AccountDocumentForm>("Add Document", parameters, options);
            var result = await dialog.GetReturnValueAsync<AccountDocumentFormCloseEventArgs>();

            // The grid reloads only when the dialog returns success arguments and the grid
            // reference has been set.
            if (result is not null && result.Success && _gridRef is not null)
            {
                await _gridRef.ReloadServerData();
            }
        }
        private async Task HandleSearch(bool reset = false)
        {
            // Reset filter
            if (reset)
            {
                // The filter is replaced before the reload so the grid query reads the cleared
                // fields. This reload goes through ServerReload, which nests a second IsBusyFor
                // and briefly raises the counter to 2.
                _filter = new AccountDocumentFilter();
            }

            await IsBusyFor(async () =>
            {
                await _gridRef.ReloadServerData();
            }).ConfigureAwait(false);
        }
        private void OnSelectionChanged(IEnumerable<AccountDocumentDataDto> selectedItems)
        {
            SetState(() =>
            {
                // Duplicates are removed by Id and the first occurrence is kept, so Ids 3, 3, 5
                // become 3, 5.
                _selectedItems = selectedItems
                    .GroupBy(x => x.Id)
                    .Select(x => x.First())
                    .ToList();

            });
        }

        private async Task HandleDownloadFiles()
        {
            // The guard passes when at least one selected item has files. Every selected Id is
            // then sent, including those without files.
            if (_selectedItems.Count == 0 || !_selectedItems.Any(d => d.Files?.Length > 0))
            {
                Snackbar.ShowSnackBarError("No files to download", "mud-snackbar-location-top-center");
                return;
            }

            await IsBusyFor(async () =>
            {
                int[] documentIds = [.. _selectedItems.Select(x => x.Id)];
                var stream = await OrgService.Api.Account[_accountNumber].Documents.DownloadDocumentFilesAsync(documentIds);
                var fileName = $"AccountDocuments_{_accountNumber}_{DateTime.Now:yyyyMMddHHmmss}.zip";

                // The using disposes the stream reference once the JS download call has finished.
                using var streamRef = new DotNetStreamReference(stream);
                await Js.InvokeVoidAsync("downloadFileFromStream", fileName, streamRef);

            }).ConfigureAwait(false);
            // This line is reached only if the download did not throw, so a failed download keeps
            // the selection.
            ClearSelectedItems();
        }

        private async Task<GridData<AccountDocumentDataDto>> ServerReload(GridState<AccountDocumentDataDto> state)
        {
            QueryResult<AccountDocumentDataDto> paged = new QueryResult<AccountDocumentDataDto>();
            // The selection is cleared before each page load so that no items from the previous
            // page stay selected.
            ClearSelectedItems();
            await IsBusyFor(async () =>
            {
                paged = await LoadDocumentPagedAsync(state);
            }).ConfigureAwait(false);

            SetState(() => _totalItems = paged.TotalCount);

            return new GridData<AccountDocumentDataDto>()
            {
                TotalItems = paged.TotalCount,
                Items = paged.Items
            };
        }


        private void ClearSelectedItems()
        {
            SetState(() =>
            {
                _selectedItems = new List<AccountDocumentDataDto>();
                // The grid's own selection is cleared along with the local list so the two stay in
                // sync. This requires _gridRef to be set.
                _gridRef.SelectedItems.Clear();
            });
        }

        private async Task<QueryResult<AccountDocumentDataDto>> LoadDocumentPagedAsync(GridState<AccountDocumentDataDto> state)
        {
            var result = new QueryResult<AccountDocumentDataDto>();
            if (string.IsNullOrWhiteSpace(_accountNumber)) return result;

            // Only the first sort definition is used. With no sort, OrderBy is empty and
            // IsDescending is false.
            var stateDef = state.SortDefinitions.FirstOrDefault();
            result = await OrgService.Api.Account[_accountNumber].Documents.ListAsync(new AccountDocumentQueryDto()
            {
                PageNum = state.Page,
                PageSize = state.PageSize,
                OrderBy = stateDef?.SortBy ?? string.Empty,
                IsDescending = stateDef?.Descending ?? false,
                Search = _filter.AccountNumber ?? string.Empty,
                From = _filter.DateRange?.Start,
                To = _filter.DateRange?.End,
                DocumentType = _filter.DocumentType,
            });


            return result;
        }
        #endregion
    }
}
