using System.Net.Http.Json;
using Humanizer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Client.Components.UI.AlsalioMultiSelect;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Contracts.Tabs
{
    using Microsoft.IdentityModel.Tokens;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;
    using BraroLio.Portal.Model.Enums;
    using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

    /// <summary>
    /// A form for editing the details of a contract
    /// </summary>
    [Authorize]
    public partial class ContractDetails : ComponentBase
    {
        private string _productErrorMessage = string.Empty;

        private MudForm _form;

        private AlsalioProcessButton _saveButtonRef;

        /// <summary>
        /// admin settings progressive purchasing of retail margin read and write access available to user's department orgs
        /// </summary>
        private bool _readAccessToRetailMargin = false;
        private bool _writeAccessToRetailMargin = false;

        /// <summary>
        /// user's org info
        /// </summary>
        private OrgService _orgService;

        private bool _canEditAgreement = false;

        private AlsalioMultiSelectMat<PpProductItemDto> _productMultiSelect;

        /// <summary>
        /// provides the user's department organisation(s)
        /// </summary>
        [CascadingParameter]
        public Task<OrgService> OrgServiceProvider { get; set; }

        /// <summary>
        /// contract main form data holder.
        /// </summary>
        [Parameter, EditorRequired]
        public Contract.SelectedPpContractModel SelectedContract { get; set; } = new Contract.SelectedPpContractModel();
        
        /// <summary>
        /// A callback to save the form
        /// </summary>
        [Parameter]
        public Func<Contract.SelectedPpContractModel, bool, Task<Contract.SelectedPpContractModel>> OnSaveContract { get; set; }
        
        /// <summary>
        /// A callback to perform a product search
        /// </summary>
        [Parameter, EditorRequired]
        public Func<string, string?, ProductPeriodEnum?, Task<IEnumerable<PpProductItemDto>>> OnSearchProduct { get; set; }

        /// <summary>
        /// When true, status and created/updated details are hidden, and the flag is passed to
        /// OnSaveContract.
        /// </summary>
        [Parameter]
        public bool AddMode { get; set; }

        [Parameter] 
        public PpProductItemDto[] ProductList { get; set; }

        /// <summary>
        /// Region selected for the product
        /// </summary>
        private string Region
        {
            get
            {
                return SelectedContract.Region;
            }

            set
            {
                // The product search filters by Region and Period, so products picked under the
                // old region would no longer match. Any set, including re-selecting the same
                // region, empties the list.
                SelectedContract.Region = value;
                // when the "Region" changes clear the selected products
                SelectedContract.Products = new List<PpProductItemDto>();
            }
        }

        /// <summary>
        /// Period selected for the product. Can be "Fin Year", "Cal Year", "Monthly", or "Quarterly"
        /// </summary>
        private ProductPeriodEnum? Period
        {
            get
            {
                return SelectedContract.Period;
            }

            set
            {
                // Same rule as Region: Period is a search filter, so any set empties the selected
                // products.
                SelectedContract.Period = value;
                // when the "Period" changes clear the selected products
                SelectedContract.Products = new List<PpProductItemDto>();
            }
        }

        /// <summary>
        /// Gets or sets the agreement date range
        /// </summary>
        private MudBlazor.DateRange? ContractDateRange
        {
            get
            {
                if (SelectedContract.ContractFrom != null && SelectedContract.ContractTo != null)
                {
                    // The start is taken at 00:00 and the end at 23:59:59, so the picker range
                    // covers the whole last day. For example, 1 Jul to 30 Jun becomes 1 Jul 00:00
                    // to 30 Jun 23:59:59.
                    return new MudBlazor.DateRange(SelectedContract.ContractFrom?.ToDateTime(new TimeOnly(0, 0)), SelectedContract.ContractTo?.ToDateTime(new TimeOnly(23, 59, 59)));
                }
                return null;
            }
            set
            {
                // The time of day is dropped when converting back to DateOnly. A null range, or a
                // range missing either end, clears that date on the contract.
                SelectedContract.ContractFrom = value != null && value.Start is not null ? DateOnly.FromDateTime(value.Start.Value) : null;
                SelectedContract.ContractTo = value != null && value.End is not null ? DateOnly.FromDateTime(value.End.Value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the submit time
        /// </summary>
        private TimeSpan? SubmitTime
        {
            get
            {
                if (SelectedContract.SubmitTime is null)
                {
                    return null;
                }

                return SelectedContract.SubmitTime?.ToTimeSpan();
            }

            set
            {
                SelectedContract.SubmitTime = value is not null ? TimeOnly.FromTimeSpan(value.Value) : null;
            }
        }

        /// <summary>
        /// Gets or sets the response time
        /// </summary>
        private TimeSpan? ResponseTime
        {
            get
            {
                if (SelectedContract.ResponseTime is null)
                {
                    return null;
                }

                return SelectedContract.ResponseTime?.ToTimeSpan();
            }

            set
            {
                SelectedContract.ResponseTime = value is not null ? TimeOnly.FromTimeSpan(value.Value) : null;
            }
        }

        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // get data to decide if user has access to progressive purchasing > retail margins
            if (OrgServiceProvider is not null)
            {
                _orgService = await OrgServiceProvider;
            }

            // All three permission checks are re-run each time parameters are set. Retail margin
            // read access decides whether the field is shown, and write access decides whether it
            // is editable.
            _readAccessToRetailMargin = _orgService is not null && await _orgService.AllowedAccess("/org/pp/retailmargin", Permission.Read, true);
            _writeAccessToRetailMargin = _orgService is not null && await _orgService.AllowedAccess("/org/pp/retailmargin", Permission.Write, true);
            // This flag drives the ReadOnly state of the whole form and of the product selector.
            _canEditAgreement = _orgService is not null && await _orgService.AllowedAccess("/org/pp/agreements", Permission.Write, true);
        }

        private void OnSubmitTimeChanged(TimeSpan? newTime)
        {
            // A cleared picker sends null, and it is ignored. The previous submit time stays, so
            // the picker cannot clear a saved time.
            if (newTime is null)
            {
                return;
            }
            
            SubmitTime = newTime;
        }

        private void OnResponseTimeChanged(TimeSpan? newTime)
        {
            // Same rule as submit time: null is ignored and the stored response time is kept.
            if (newTime is null)
            {
                return;
            }
            ResponseTime = newTime;
        }

        private bool IsSuspendContract
        {
            get
            {
                var check = SelectedContract.IsActive;
                // A null IsActive is treated as active, so the agreement shows as not suspended
                // until the box is ticked.
                return !(check ?? true);
            }

            set
            {
                // This always writes an explicit true or false, replacing any null.
                SelectedContract.IsActive = !value;
            }
        }

        private async Task<bool> OnUpdateContract()
        {
            // Validate must run first; IsValid reflects only the last validation.
            await _form.Validate();
            if (!_form.IsValid)
            {
                return false;
            }

            if (OnSaveContract is not null)
            {
                // AddMode is passed so the callback can tell a new agreement from an update.
                var returnValue = await OnSaveContract(SelectedContract, AddMode);

                // A null result means the save failed. The edited model is kept as it is and false
                // is returned.
                if (returnValue is null)
                {
                    return false;
                }

                // The returned model replaces the local copy. A later parameter set from the
                // parent can overwrite it again.
                SelectedContract = returnValue;

                StateHasChanged();

                return true;
            }
            
            // With no callback, a valid form counts as success.
            return true;
        }

        private void OnSuspendFlagChanged(bool isChecked)
        {
            IsSuspendContract = isChecked;
        }

     
        /// <summary>
        /// Checks if the contract has only EC products
        /// </summary>
        private bool _hasOnlyECProducts => SelectedContract.HasOnlyECProducts();

        /// <summary>
        /// Checks if the contract has only Energy products
        /// </summary>
        private bool _hasOnlyEnergyProducts => SelectedContract.HasOnlyEnergyProducts();
        
        /// <summary>
        /// Checks if the contract has mixed product types (both Energy and EC)
        /// </summary>
        private bool _hasMixedProductTypes => !_hasOnlyECProducts && !_hasOnlyEnergyProducts;
        
        /// <summary>
        /// Determines whether to show fields specific to Energy products
        /// </summary>
        private bool _shouldShowEnergyProductFields => 
            SelectedContract.Products?.Any() == true && _hasOnlyEnergyProducts;
        
        /// <summary>
        /// Determines whether to show fields specific to EC products
        /// </summary>
        private bool _shouldShowECProductFields => 
            SelectedContract.Products?.Any() == true && _hasOnlyECProducts;

        /// <summary>
        /// This only sets the message. The Save button is disabled separately through
        /// _hasMixedProductTypes.
        /// </summary>
        private Task SelectedProductChanged()
        {
            // Clear previous error message
            _productErrorMessage = string.Empty;
            
            // Check for mixed product types
            if (_hasMixedProductTypes)
            {
                _productErrorMessage = "Please select only energy products or environmental certificate products";
            }
            return Task.CompletedTask;
        }

        private async Task<List<AlsalioMultiSelectItem<PpProductItemDto>>> SearchProduct(string value, int i)
        {
            // Region and Period come from the contract so results match the current selections;
            // either may still be null before the user picks one.
            var result = await OnSearchProduct(value, SelectedContract.Region, SelectedContract.Period);
             // AdditionalData1 shows the availability window as "from-to", matching the
             // ItemToString format used by the multi-select.
             return result.Select(x => new AlsalioMultiSelectItem<PpProductItemDto>
             {
                 Key = x.ProductId.ToString(),
                 Item = x,
                 Name = x.ProductCode,
                 AdditionalData1 = $"{x.AvailableFrom}-{x.AvailableTo}"
             }).ToList();
        }
    }
}
