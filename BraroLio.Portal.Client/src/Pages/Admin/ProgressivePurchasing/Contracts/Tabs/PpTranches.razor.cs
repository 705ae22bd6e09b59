/*
 * Shows the purchase contract periods of one selected contract as editable grid rows and saves the
 * user's changes. These changes are volume, suspension, the three price factors, the linked SWAP
 * contracts, and the environment certificate figures. On first initialisation it awaits the
 * cascaded org service and loads the SWAP contracts that match the contract's dates and region.
 * Each parameter set rebuilds the rows from SelectedContract and rereads two permission flags. An
 * edit begins by snapshotting the row into _itemBeforeEdit; commit diffs against that snapshot to
 * build the update, delete and create calls, while cancel and failed calls restore from it. After
 * SWAP or certificate saves, the parent's GetContractDetails callback is awaited.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using static BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Contracts.Tabs.PpTranches;
using ISwapContract = BraroLio.Portal.Model.Interface.ProgressivePurchasing.ISwapContract;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Contracts.Tabs
{
    [Authorize]

    public partial class PpTranches
    {

        /// <summary>
        /// Shows the error, warning and success messages raised by the commit and validation
        /// methods.
        /// </summary>
        [Inject]
        public required ISnackbar SnackBar { get; set; }

        [Inject]
        private AlsalioPortalService PortalService { get; set; } = null!;

        /// <summary>
        /// The source of the grid rows and of the date range and region used to filter SWAP
        /// contracts.
        /// </summary>
        [Parameter, EditorRequired]
        public Contract.SelectedPpContractModel SelectedContract { get; set; } = new ();

        /// <summary>
        /// Assigned from OrgServiceProvider in OnInitializedAsync; every API and permission call in
        /// this class goes through it.
        /// </summary>
        private OrgService OrgService { get; set; } = null!;

        [CascadingParameter]
        public Task<OrgService>? OrgServiceProvider { get; set; }

        /// <summary>
        /// Replaced wholesale on every parameter set, so unsaved values in the rows are replaced by
        /// those from SelectedContract.
        /// </summary>
        private List<ContractPeriodModel> _contractPeriods = new();

        /// <summary>
        /// The SWAP contracts offered for selection, also used by GetSwapContractName to turn IDs
        /// into names.
        /// </summary>
        private List<ISwapContract.SwapContractItemDto> _swapContractList = new();

        /// <summary>
        /// One query object is reused for every load; LoadSwapContracts overwrites its dates and
        /// region before each call, and the page settings ask for a single page of the largest
        /// allowed size.
        /// </summary>
        private readonly ISwapContract.SwapContractQueryDto _swapContractQuery = new()
        {
            PageNum = 1,
            PageSize = Options.MaxPageSize
        };

        /// <summary>
        /// True while a SWAP load or a commit is in progress.
        /// </summary>
        private bool _loading = false;

        /// <summary>
        /// Both permission flags are reread on each parameter set rather than once.
        /// </summary>
        private bool _accessToCreatePurchaseSwap;

        private bool _accessToEditPpTranche;

        /// <summary>
        /// The row as it was when editing began; commit, cancel and ResetItem all read it, so only
        /// one row's edit is tracked at a time. It holds only the fields the matching
        /// StartedEditing method copied; the rest keep their defaults.
        /// </summary>
        private ContractPeriodModel _itemBeforeEdit = null!;

        /// <summary>
        /// Awaited after SWAP links are deleted or created and after a certificate update.
        /// </summary>
        [Parameter, EditorRequired]
        public Func<Task> GetContractDetails { get; set; } = null!;

        readonly DialogOptions _editDialogOptions = new()
        {
            FullWidth = true,
            CloseButton = true,
            NoHeader = false,
            BackgroundClass = "custom-dialog-height",
        };


        protected override async Task OnInitializedAsync()
        {
            // With no cascaded provider, initialisation stops before OrgService is assigned and
            // before SWAP contracts load.
            if (OrgServiceProvider == null)
            {
                return;
            }
            OrgService = await OrgServiceProvider;
            // The list starts empty and initialisation runs once per instance, so this load
            // happens on first initialisation.
            if (_swapContractList.Count == 0)
            {
                await LoadSwapContracts();
            }
            await base.OnInitializedAsync();
        }

        protected override async Task OnParametersSetAsync()
        {
            // Rows are rebuilt before the permission calls, so they reflect the current
            // SelectedContract even while those calls are awaited.
            SetUpContractPeriodList();
            _accessToCreatePurchaseSwap = await OrgService.AllowedAccess("/org/pp/purchaseContractPeriod/purchaseSwap", Permission.Create);
            _accessToEditPpTranche = await OrgService.AllowedAccess("/org/pp/purchaseContractPeriod", Permission.Write);
            await base.OnParametersSetAsync();
        }

        private async Task LoadSwapContracts()
        {
            _loading = true;
            // The contract's start and end dates are converted to DateTime to fill the query
            // window.
            _swapContractQuery.PpContractStartDate = SelectedContract.ContractFrom.ToDateTime();
            _swapContractQuery.PpContractEndDate = SelectedContract.ContractTo.ToDateTime();
            _swapContractQuery.Region = SelectedContract.Region;
            // Only the Items of the one requested page are kept.
            _swapContractList = (await OrgService.Api.SwapContract.ListAsync(_swapContractQuery)).Items;
            _loading = false;
        }

        /// <summary>
        /// Maps each stored period to a row; the four percentages come from extension methods on
        /// the period. SelectedContractList is preloaded with the IDs of already linked SWAPs, so
        /// the multi-select opens on the current links, and it stays null when PurchaseSwaps is
        /// null.
        /// </summary>
        private void SetUpContractPeriodList()
        {
            // Factors are rounded to 4 places here, the same as after a save.
            _contractPeriods = [.. SelectedContract.PurchaseContractPeriods.Select(c => new ContractPeriodModel
            {
                ContractPeriodCode = c.ProductPeriod.Code,
                ContractPeriodId = c.PurchaseContractPeriodId,
                Volume = c.Volume,
                PurchasedVolumePercentage = c.PurchasedVolumePercentage(),
                PendingVolumePercentage = c.PendingVolumePercentage(),
                RemainingVolumePercentage = c.RemainingVolumePercentage(),
                CompletedVolumePercentage = c.CompletedVolumePercentage(),
                VolumeWeightedAvgPrice = c.VolumeWeightedAvgPrice,
                ProductPeriod = c.ProductPeriod,
                IsSuspended = !c.Active,
                PurchaseSwapContractList = c.PurchaseSwaps,
                SelectedContractList = c.PurchaseSwaps?.Select(s => s.SwapContractId).ToList(),
                Peak = Math.Round(c.PeakFactor,4),
                OffPeak = Math.Round(c.OffPeakFactor,4),
                Shoulder = Math.Round(c.ShoulderFactor,4),
                ForceNominationDate = c.ProductPeriod.ForceNominationDate,
                AnnualConsumption = c.AnnualConsumption,
                MandatoryPercentage = c.MandatoryPercentage
            })];



        }

        /// <summary>
        /// Builds the label for the SWAP selector. Example: links to IDs 3 and 7, where the loaded
        /// list names 3 "A" and 7 "B", gives "A, B" in the loaded list's order. IDs missing from
        /// the loaded list are dropped, and the placeholder is returned when nothing matches.
        /// </summary>
        private string? GetSwapContractName(List<PurchaseSwapDataDto>? swapIdList)
        {
            if (swapIdList == null || swapIdList.Count == 0)
            {
                return "Select a SWAP";
            }
            var selectedSwaps = _swapContractList
                .Where(c => swapIdList.Select(s => s.SwapContractId).Contains(c.ContractId))
                .Select(c => c.ContractName)
                .ToList();

            if (selectedSwaps.Count == 0)
            {
                return "Select a SWAP";
            }
            return string.Join(", ", selectedSwaps);
        }

        /// <summary>
        /// Saves a row in three independent steps: one field update, then deletion of unselected
        /// SWAP links, then creation of newly selected ones. A failure in one step is reported but
        /// does not stop the later steps.
        /// </summary>
        private async Task CommittedItemChanges(ContractPeriodModel item)
        {
            _loading = true;

            // Only fields that differ from the snapshot are filled in, and no call is made when
            // none differ.
            var updateDto = new PurchaseContractPeriodUpdateDto();
            bool hasChanges = false;

            if (item.Volume != _itemBeforeEdit.Volume)
            {
                hasChanges = true;
                updateDto.Volume = item.Volume;
            }

            if (item.IsSuspended != _itemBeforeEdit.IsSuspended)
            {
                hasChanges = true;
                updateDto.Active = !item.IsSuspended;
            }

            // All three factors are sent together when any one differs; if only Peak moves from
            // 0.5 to 0.55, OffPeak and Shoulder are resent unchanged. Rounding to 4 places turns
            // 0.123456 into 0.1235.
            if (item.Peak != _itemBeforeEdit.Peak || item.OffPeak != _itemBeforeEdit.OffPeak || item.Shoulder != _itemBeforeEdit.Shoulder)
            {
                hasChanges = true;
                updateDto.PeakFactor = Math.Round(item.Peak, 4);
                updateDto.OffPeakFactor = Math.Round(item.OffPeak, 4);
                updateDto.ShoulderFactor = Math.Round(item.Shoulder, 4);
            }

            if (hasChanges)
            {
                try
                {
                    var response =
                        await OrgService.Api.PurchaseContractPeriod[item.ContractPeriodId].UpdateAsync(updateDto);
                    // Server values are written back to the row with the returned ID, so the grid
                    // shows what was stored rather than what was typed.
                    var itemToUpdate = _contractPeriods.FirstOrDefault(x => x.ContractPeriodId == response.PurchaseContractPeriodId);
                    if (itemToUpdate != null)
                    {
                        itemToUpdate.Volume = response.Volume;
                        itemToUpdate.IsSuspended = !response.Active;
                        itemToUpdate.Peak = Math.Round(response.PeakFactor,4);
                        itemToUpdate.OffPeak = Math.Round(response.OffPeakFactor,4);
                        itemToUpdate.Shoulder = Math.Round(response.ShoulderFactor,4);
                    }
                    StateHasChanged();
                }
                catch (Exception e)
                {
                    // ResetItem also clears SelectedContractList, so after a failed field update
                    // no links count as missing and the insert block is skipped.
                    ResetItem(item);
                    SnackBar.Add(e.InnerException?.Message ?? e.Message, Severity.Error);
                }
            }

            // Finds links present at edit start whose SwapContractId is no longer selected, and
            // yields their PurchaseSwapId. Example: links to 3 and 7 with selection [7] gives the
            // link for 3. A null selection, as after a reset, makes nothing count as missing.
            var missingSwaps = _itemBeforeEdit.PurchaseSwapContractList?.Where(x => item.SelectedContractList != null && !item.SelectedContractList.Contains(x.SwapContractId))
                .Select(x => x.PurchaseSwapId).ToList();

            // An empty list skips the permission check, so nothing is reported or reset when
            // nothing would be deleted.
            if (missingSwaps != null && missingSwaps.Count > 0)
            {

                // Permission is checked once for the whole batch of deletions.
                if(await OrgService.AllowedAccess("/org/pp/purchaseContractPeriod/purchaseSwap", Permission.Delete))
                {
                    foreach (var missing in missingSwaps)
                    {
                        try
                        {
                            await OrgService.Api.PurchaseSwap[missing].DeleteAsync();
                            // Contract details are refreshed after each successful delete, not
                            // once at the end.
                            if (SelectedContract?.ContractNumber != null)
                            {
                                await GetContractDetails();
                            }
                        }
                        catch (Exception e)
                        {
                            // missingSwaps is already built, so the loop goes on with the
                            // remaining deletions after a failure.
                            ResetItem(item);
                            SnackBar.Add(e.InnerException?.Message ?? e.Message, Severity.Error);
                        }
                    }
                }
                else
                {
                    SnackBar.Add("Sorry you don't have permission to delete purchase SWAPs",Severity.Error);
                    // Clearing the selection here also means the insert block below is skipped.
                    ResetItem(item);
                }
                
            }
            
            if (item.SelectedContractList != null && item.SelectedContractList.Count > 0)
            {
                // The new IDs are the selection minus the IDs linked at edit start; when nothing
                // was linked, the whole selection is inserted. Example: links [3,7] with selection
                // [7,9] inserts only 9.
                var itemsToInsert = _itemBeforeEdit.PurchaseSwapContractList != null
                    ? item.SelectedContractList.Except(_itemBeforeEdit.PurchaseSwapContractList.Select(x => x.SwapContractId)).ToList()
                    : item.SelectedContractList;

                foreach (var id in itemsToInsert)
                {
                    var swapToInsert = new PurchaseSwapCreateDto
                    {
                        PurchaseContractPeriodId = item.ContractPeriodId,
                        SwapContractId = id,
                    };
                    try
                    {
                        await OrgService.Api.PurchaseSwap.CreateAsync(swapToInsert);
                    }
                    catch (Exception e)
                    {
                        // Each failure resets the row and shows its message, and the loop
                        // continues with the next ID.
                        ResetItem(item);
                        SnackBar.Add(e.InnerException?.Message ?? e.Message, Severity.Error);
                    }
                }
                // Runs whenever the selection is non-empty, even if every ID was already linked
                // and nothing was inserted.
                if (SelectedContract?.ContractNumber != null)
                {
                    await GetContractDetails();
                }
            }
            _loading = false;
            await Task.CompletedTask;
        }

        /// <summary>
        /// Saves the certificate figures: validate, send both values if either changed, refresh
        /// through the parent, then confirm. _loading is cleared on every path.
        /// </summary>
        private async Task CommittedECItemChanges(ContractPeriodModel item)
        {
            var hasChanges = false;

            _loading = true;
            if (!ValidateEcItem(item))
            {
                _loading = false;
                return;
            }
            var updateDto = new PurchaseContractEnvironmentCertificatePeriodUpdateDto();

            // Both values are sent when annual consumption or mandatory percentage changed. A row is
            // reported as unchanged otherwise, even if other fields differ.
            if (_itemBeforeEdit.AnnualConsumption != item.AnnualConsumption || _itemBeforeEdit.MandatoryPercentage != item.MandatoryPercentage)
            {
                hasChanges = true;
                // ValidateEcItem has already ensured MandatoryPercentage is not null.
                updateDto.AnnualConsumption = item.AnnualConsumption!.Value;
                updateDto.MandatoryPercentage = item.MandatoryPercentage!.Value;
            }

            if(hasChanges)
            {
                try
                {
                    var response = await OrgService.Api.PurchaseContractPeriod[item.ContractPeriodId].UpdateEnvironmenCertificatePeriodAsync(updateDto);
                    var itemToUpdate = _contractPeriods.FirstOrDefault(x => x.ContractPeriodId == response.PurchaseContractPeriodId);
                    await GetContractDetails();
                    SnackBar.ShowSnackBar("Contract Period updated successfully!", Severity.Success);
                }
                catch (Exception e)
                {
                    ResetItem(item);
                    SnackBar.Add(e.InnerException?.Message ?? e.Message, Severity.Error);
                }
                finally
                {
                    _loading = false;
                }
            }
            else
            {
                _loading = false;
                SnackBar.ShowSnackBar("Please make a change", Severity.Warning);
            }
        }

        /// <summary>
        /// Fails only when MandatoryPercentage is missing, showing an error message; other fields
        /// are not checked here.
        /// </summary>
        private bool ValidateEcItem(ContractPeriodModel item)
        {
            bool valid = true;
            if (item.MandatoryPercentage == null)
            {
                SnackBar.ShowSnackBarError("Missing Mandatory Percentage");
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// Returns the message for zero or negative values and null otherwise; a null consumption
        /// yields null because the pattern never matches null.
        /// </summary>
        private static string? ValidateAnnualConsumption(int? consumption)
        {
            return consumption is <= 0 ? "Annual consumption should be greater than 0" : null;
        }
        
        /// <summary>
        /// Restores the standard edit fields from the snapshot and clears the pending SWAP
        /// selection, which stays null until the rows are next rebuilt.
        /// </summary>
        private void CanceledEditingItem(ContractPeriodModel contractPeriod)
        {
            contractPeriod.PurchaseSwapContractList = _itemBeforeEdit.PurchaseSwapContractList;
            contractPeriod.Volume = _itemBeforeEdit.Volume;
            contractPeriod.Peak = _itemBeforeEdit.Peak;
            contractPeriod.OffPeak = _itemBeforeEdit.OffPeak;
            contractPeriod.Shoulder = _itemBeforeEdit.Shoulder;
            contractPeriod.IsSuspended = _itemBeforeEdit.IsSuspended;
            contractPeriod.SelectedContractList = null;
        }

        /// <summary>
        /// Restores only the fields that StartedEditingECItem captured.
        /// </summary>
        private void CanceledEditingECItem(ContractPeriodModel contractPeriod)
        {
            contractPeriod.Volume = _itemBeforeEdit.Volume;
            contractPeriod.MandatoryPercentage = _itemBeforeEdit.MandatoryPercentage;
            contractPeriod.AnnualConsumption = _itemBeforeEdit.AnnualConsumption;
            
        }

        /// <summary>
        /// The snapshot keeps a reference to the row's link list. Commit changes
        /// SelectedContractList rather than that list, so the snapshot still shows the links as
        /// they were at edit start.
        /// </summary>
        private void StartedEditingItem(ContractPeriodModel contractPeriod)
        {
            _itemBeforeEdit = new ContractPeriodModel
            {
                Volume = contractPeriod.Volume,
                IsSuspended = contractPeriod.IsSuspended,
                PurchaseSwapContractList = contractPeriod.PurchaseSwapContractList,
                Peak = contractPeriod.Peak,
                OffPeak = contractPeriod.OffPeak,
                Shoulder = contractPeriod.Shoulder,
            };
        }

        /// <summary>
        /// Captures only volume and the two certificate fields, which are the values
        /// CommittedECItemChanges compares and CanceledEditingECItem restores.
        /// </summary>
        private void StartedEditingECItem(ContractPeriodModel contractPeriod)
        {
            _itemBeforeEdit = new ContractPeriodModel
            {
                Volume = contractPeriod.Volume,
                AnnualConsumption = contractPeriod.AnnualConsumption,
                MandatoryPercentage = contractPeriod.MandatoryPercentage,
            };
        }

        /// <summary>
        /// A null selection is ignored, so the row keeps its previous choice; the change is only
        /// saved on commit.
        /// </summary>
        private async Task OnSwapContractChanged(CellContext<ContractPeriodModel> context, IEnumerable<int>? selectedSwapIds)
        {
            if (selectedSwapIds == null)
            {
                return;
            }
            context.Item.SelectedContractList = selectedSwapIds.ToList();
            await Task.CompletedTask;
        }

        /// <summary>
        /// Only the row's flag is set here; CommittedItemChanges turns it into the Active value it
        /// sends.
        /// </summary>
        private async Task OnSuspendChanged(CellContext<ContractPeriodModel> context,bool isSuspend)
        {
            context.Item.IsSuspended = isSuspend;
            Console.WriteLine($"item changed: {context.Item} suspend: {isSuspend}");
            await Task.CompletedTask;
        }

        /// <summary>
        /// For two selections this gives "2 SWAP contract(s) selected".
        /// </summary>
        private static string GetMultiSelectionText(List<string> selectedValues)
        {
            return $"{selectedValues.Count} SWAP contract(s) selected";
        }

        /// <summary>
        /// Restores both the standard and the certificate fields from the snapshot and clears the
        /// pending SWAP selection.
        /// </summary>
        private void ResetItem(ContractPeriodModel item)
        {
            item.SelectedContractList = null;
            item.Volume = _itemBeforeEdit.Volume;
            item.IsSuspended = _itemBeforeEdit.IsSuspended;
            item.Peak = _itemBeforeEdit.Peak;
            item.OffPeak = _itemBeforeEdit.OffPeak;
            item.Shoulder = _itemBeforeEdit.Shoulder;
            item.PurchaseSwapContractList = _itemBeforeEdit.PurchaseSwapContractList;
            item.MandatoryPercentage = _itemBeforeEdit.MandatoryPercentage;
            item.AnnualConsumption = _itemBeforeEdit.AnnualConsumption;
        }


        /// <summary>
        /// One grid row. Factors are decimals rounded to 4 places when loaded and saved, while the
        /// volume percentages are doubles.
        /// </summary>
        public class ContractPeriodModel
        {
            public string? ContractPeriodCode { get; set; }
            public int ContractPeriodId { get; set; }
            public List<PurchaseSwapDataDto>? PurchaseSwapContractList { get; set; }
            /// <summary>
            /// SWAP contract IDs chosen in the multi-select; commit compares them with
            /// PurchaseSwapContractList, and null means there are no pending selection changes.
            /// </summary>
            public List<int>? SelectedContractList { get; set; }
            
            public bool IsSuspended { get; set; }
            public int Volume { get; set; }
            public decimal Peak { get; set; }
            public decimal OffPeak { get; set; }
            public decimal Shoulder { get; set; }
            public double PurchasedVolumePercentage { get; set; }
            public double PendingVolumePercentage { get; set; }
            public double RemainingVolumePercentage { get; set; }
            public decimal? VolumeWeightedAvgPrice { get; set; }
            public PpProductPeriodDataDto ProductPeriod { get; set; } = null!;
            public double CompletedVolumePercentage { get; set; }
            public DateOnly? ForceNominationDate { get; set; }
            public int? MandatoryPercentage { get; set; }
            public int? AnnualConsumption { get; set; }
            
        }
    }
}
