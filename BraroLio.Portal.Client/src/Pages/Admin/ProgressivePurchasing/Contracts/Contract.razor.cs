/*
 * Blazor page that shows, creates and edits one purchase agreement. Each parameter pass rebuilds
 * the breadcrumbs and title, waits for the cascaded OrgService and loads the product list once. It
 * then either starts add mode with a blank model for the group or fetches the contract when its
 * number differs from the cached snapshot. SelectedContract is the copy the page edits and
 * ExistingContract is a JSON deep copy of the last loaded or saved state. Saves of existing
 * contracts compare the two and send only the changed fields. The nested model converts to and
 * from the API DTOs through explicit operators.
 */
using System.Text.Json;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using MudBlazor.Utilities;
using BraroLio.Common.Extensions;
using BraroLio.Taldaza.SharedModel;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Contracts.Tabs;
using BraroLio.Portal.Model.Constants;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Contracts
{
    [Route("/org/{OrgCode}/Agreement/{ContractNumber}")]
    [Route("/org/{OrgCode}/PurchaseGroups/{GroupName}/Agreement-Create")]
    [Route("/org/{OrgCode}/Agreement/{ContractNumber}/{TabName}")]
    [Authorize]
    [Layout(typeof(Shared.MainLayout))]
    public partial class Contract
    {
        /// <summary>
        /// Used both in page URLs and as the key for the organisation API in the product-list call.
        /// </summary>
        [Parameter] public required string OrgCode { get; set; } = string.Empty;

        #region Breadcrumb Logic

        /// <summary>
        /// Replaced as a whole on every parameter pass, so the trail always matches the current
        /// route.
        /// </summary>
        List<BreadcrumbItem> Breadcrumbs { get; set; } = [];

        #endregion
        
        #region Fields

        /// <summary>
        /// True while creating a new agreement; set back to false once a contract is loaded or
        /// created.
        /// </summary>
        private bool _addMode;
        /// <summary>
        /// Base URL of the agreement without the tab segment, rebuilt from OrgCode and
        /// ContractNumber on each pass.
        /// </summary>
        private string _tabPageUrl = string.Empty;
        private string _title = string.Empty;
        [Inject] private AlsalioPortalService PortalService { get; set; } = null!;
        [Inject] private NavigationManager NavManager { get; set; } = null!;

        #endregion

        #region Properties

        private string ErrorMessage { get; set; } = string.Empty;
        /// <summary>
        /// Working copy that the page edits; replaced after each load or save.
        /// </summary>
        private SelectedPpContractModel SelectedContract { get; set; } = new();
        /// <summary>
        /// Snapshot of the last loaded or saved state. Its default ContractNumber is the
        /// placeholder text, so the first pass with a real number never matches it and always
        /// fetches.
        /// </summary>
        private SelectedPpContractModel ExistingContract { get; set; } = new();
        /// <summary>
        /// Cache of the products that the search filters; null until the first successful parameter
        /// pass with a provider.
        /// </summary>
        private PpProductItemDto[] _productList = null!;
        [CascadingParameter] public Task<OrgService> OrgServiceProvider { get; set; } = null!;
        [Parameter] public string TabName { get; set; } = null!;
        [Parameter] public string ContractNumber { get; set; } = null!;
        [Parameter] public string GroupName { get; set; } = null!;
        private OrgService OrgService { get; set; } = null!;

        #endregion

        /// <summary>
        /// Runs on first render and again whenever route parameters change, such as switching tabs
        /// or agreements.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            // Before you add any code here, read this: https://aka.ms/blazor-lifecycle
            await base.OnParametersSetAsync();
            // An empty ContractNumber means the create route under a purchase group, so the trail
            // leads back through Purchase Groups instead of Agreements.
            if (string.IsNullOrEmpty(ContractNumber))
            {
                Breadcrumbs =
                [
                    new BreadcrumbItem("Home", NavManager.GetOrgUrl("/Home"), false),
                    new BreadcrumbItem("Purchase Groups", NavManager.GetOrgUrl("/PurchaseGroups"), false),
                    new BreadcrumbItem("Agreement Details", NavManager.GetOrgUrl("/Contracts/Agreement/" + ContractNumber), true)
                ];
            }
            else
            {
                Breadcrumbs =
                [
                    new BreadcrumbItem("Home", NavManager.GetOrgUrl("/Home"), false),
                    new BreadcrumbItem("Agreements", NavManager.GetOrgUrl("/Agreements"), false),
                    new BreadcrumbItem("Agreement Details", NavManager.GetOrgUrl("/Agreements/Agreement/" + ContractNumber), true)
                ];
            }

            _title = string.IsNullOrEmpty(ContractNumber) ? "New Agreement" : "Agreement: " + ContractNumber;

            ErrorMessage = string.Empty; //clear error message

            if (string.IsNullOrEmpty(TabName))
            {
                TabName = "General"; //default tab
            }

            // Built before the provider check, so it is set even when the method returns early.
            _tabPageUrl = $"/org/{OrgCode}/Agreement/{ContractNumber}";

            // Without a cascaded provider the method stops here: title and breadcrumbs are set,
            // but no products are loaded and no contract is fetched.
            if (OrgServiceProvider == null)
            {
                return;
            }

            OrgService = await OrgServiceProvider;

            // The product list is fetched only while the cache is null or empty, so an empty
            // result is requested again on the next pass.
            if (_productList == null || _productList.Length == 0)
            {
                var productList = await PortalService.Api.Org[OrgCode].PurchaseContract.ListProductsAsync(new PpProductQueryDto());
                _productList = productList.Items.ToArray();

            }

            if (string.IsNullOrEmpty(ContractNumber))
            {
                _addMode = true;

                SelectedContract = new SelectedPpContractModel(GroupName);
            }
            else
            {
                try
                {
                    // Fetches only when the number differs from the snapshot. For example, moving
                    // from /Agreement/C1/General to /Agreement/C1/Products keeps C1, so no request
                    // is made.
                    if (ExistingContract.ContractNumber != ContractNumber)
                    {
                        await GetContractDetails();
                    }
                }
                catch (Exception e)
                {
                    // The message stays visible until the next parameter pass clears ErrorMessage.
                    Console.WriteLine(e.Message);
                    ErrorMessage = "Unable to load agreement " + ContractNumber + ": " + e.Message;
                }
            }
        }

        /// <summary>
        /// Loads the contract named by ContractNumber, converts it with the explicit operator and
        /// stores both the editable copy and its snapshot.
        /// </summary>
        private async Task GetContractDetails()
        {
            if (!string.IsNullOrEmpty(ContractNumber))
            {
                var contractData = await OrgService.Api.PurchaseContract[ContractNumber].DataAsync();
                SelectedContract = (SelectedPpContractModel)contractData;
                // A deep copy, so later edits to SelectedContract cannot change the state used for
                // comparison.
                ExistingContract = CopyContract(SelectedContract);
                _addMode = false;
                // Needed because the values change outside the normal lifecycle render when this
                // is awaited during parameter setting.
                StateHasChanged();
            }
        }

        /// <summary>
        /// Creates or updates the contract and returns the server's version. When an update has no
        /// contract number, it returns a blank model and sends nothing.
        /// </summary>
        private async Task<SelectedPpContractModel?> OnSaveContract(SelectedPpContractModel contractToUpdate, bool isNewContract)
        {
            if (isNewContract)
            {
                // Only new contracts record the creator; the create DTO falls back to 0 if this is
                // null.
                contractToUpdate.CreatedById = OrgService.UserDataDto.LoginId;
                PurchaseContractCreateDto createModel = (PurchaseContractCreateDto)contractToUpdate;
                var newContractData = (SelectedPpContractModel)await OrgService.Api.PurchaseContract.CreateAsync(createModel);
                // Moves the browser to the new agreement's URL. Once ExistingContract holds that
                // number, parameter passes for it skip the reload.
                NavManager.NavigateTo($"/org/{OrgCode}/Agreement/{newContractData.ContractNumber}", false, false);
                _addMode = false;
                SelectedContract = newContractData;
                ExistingContract = CopyContract(newContractData);
                StateHasChanged();
                return newContractData;
            }

            // Only properties that differ from the snapshot keep their values; all others become
            // null, and the update DTO passes those nulls through.
            var contractUpdatedValues = SetOnlyUpdatedValues(contractToUpdate);

            //Set the updated by field to the login id of the user
            contractUpdatedValues.UpdatedById = OrgService.UserDataDto.LoginId;
            PurchaseContractUpdateDto updateModel = (PurchaseContractUpdateDto)contractUpdatedValues;

            // Reads the number from contractToUpdate because the diff result has ContractNumber
            // set to null whenever it did not change.
            if (!string.IsNullOrEmpty(contractToUpdate.ContractNumber))
            {
                var updatedContractData = (SelectedPpContractModel)
                    await OrgService.Api.PurchaseContract[contractToUpdate.ContractNumber].UpdateAsync(updateModel);

                SelectedContract = updatedContractData;
                ExistingContract = CopyContract(updatedContractData);

                return updatedContractData;
            }

            return new SelectedPpContractModel();
        }

        /// <summary>
        /// Filters the cached products by case-insensitive substring. Code, region and period
        /// together apply all three filters. Region and period without code drop the code filter.
        /// An empty code returns the whole list. Otherwise only the code is matched, so a region
        /// without a period is ignored.
        /// </summary>
        private async Task<IEnumerable<PpProductItemDto>?> OnSearchProduct(string value, string region,
            ProductPeriodEnum? period)
        {
            if (!string.IsNullOrEmpty(value) && !string.IsNullOrEmpty(region) && period != null)
            {
                return _productList?.Where(x =>
                    x.ProductCode.Contains(value, StringComparison.InvariantCultureIgnoreCase)
                    && x.Region.Contains(region, StringComparison.InvariantCultureIgnoreCase)
                    && x.DatePeriod == period);
            }

            if (!string.IsNullOrEmpty(region) && period != null)
            {
                return _productList?.Where(x => x.Region.Contains(region, StringComparison.InvariantCultureIgnoreCase)
                    && x.DatePeriod == period);
            }

            // Reached only when region or period is missing; for example, value "" with region
            // "North" and no period returns every product.
            if (string.IsNullOrEmpty(value))
            {
                return _productList;
            }

            return await Task.FromResult(
                _productList?.Where(x => x.ProductCode.Contains(value, StringComparison.InvariantCultureIgnoreCase))
            );
        }

        /// <summary>
        /// Gets a SelectedProductModel that only contains non-null properties from updatedProduct that are different from existingProduct.
        /// </summary>
        public SelectedPpContractModel SetOnlyUpdatedValues(SelectedPpContractModel updatedProduct)
        {
            // Only public properties are walked, so the PurchaseContractPeriods field is left at
            // its empty default in the result.
            var result = new SelectedPpContractModel();

            foreach (var prop in typeof(SelectedPpContractModel).GetProperties())
            {
                var updatedValue = prop.GetValue(updatedProduct);
                var existingValue = prop.GetValue(ExistingContract);

                // Object.Equals compares boxed values by value: RetailMargin 1.5 against 1.5
                // becomes null, while 2.0 against 1.5 keeps 2.0. Lists compare by reference, and
                // the snapshot holds its own lists, so a non-null Products always counts as
                // changed. A value changed to null ends up null, the same as an unchanged one.
                if (!Equals(updatedValue, existingValue))
                {
                    // Set the property only if the value has changed
                    prop.SetValue(result, updatedValue);
                }
                else
                {
                    // Set non-updated properties to null
                    prop.SetValue(result, null);
                }
            }

            return result;
        }

        /// <summary>
        /// Creates a copy of SelectedContractModel
        /// </summary>
        /// <param name="contract"></param>
        /// <returns></returns>
        public static SelectedPpContractModel CopyContract(SelectedPpContractModel contract)
        {
            // A JSON round trip gives a deep copy. System.Text.Json skips public fields by
            // default, so PurchaseContractPeriods in the copy is an empty list. The fallback
            // applies only when the input serialises to null.
            return JsonSerializer.Deserialize<SelectedPpContractModel>(JsonSerializer.Serialize(contract)) ??
                   new SelectedPpContractModel();
        }

        #region Sub-Classes
        /// <summary>
        /// Page-side form model in which every setting is nullable, so a diff can use null for
        /// "unchanged".
        /// </summary>
        public class SelectedPpContractModel
        {
            /// <summary>
            /// Placeholder shown in add mode; it is not empty, so any real number compares as
            /// different.
            /// </summary>
            public string ContractNumber { get; set; } = "This will be auto generated";

            public int? ContractId { get; set; }
            public int? PpGroup { get; set; }
            public string? PpGroupName { get; set; }
            public List<PpProductItemDto>? Products { get; set; }

            public ProductPeriodEnum? Period { get; set; }

            public string? Region { get; set; }
            public PPStatusEnum? Status { get; set; }
            public DateOnly? ContractFrom { get; set; }
            public DateOnly? ContractTo { get; set; }
            public TimeOnly? SubmitTime { get; set; }
            /// <summary>
            /// New agreements start with a 15:00 response time and as active, because these
            /// defaults survive the group-name constructor.
            /// </summary>
            public TimeOnly? ResponseTime { get; set; } = new TimeOnly(15, 00);
            public int? DaysToStartForceNomination { get; set; }
            public decimal? RetailMargin { get; set; }
            public int? MaxNominationNumber { get; set; }
            public int? MaxVolumePerNomination { get; set; }
            public int? VolumeIncrement { get; set; }
            public bool? IsActive { get; set; } = true;
            public DateTime? ApplicableFrom { get; set; }
            public int? CreatedById { get; set; }
            public string? CreatedUser { get; set; }
            public int? UpdatedById { get; set; }
            public string? UpdatedUser { get; set; }
            public DateTime? CreatedDate { get; set; }
            public DateTime? UpdatedDate { get; set; }
            public int? RiskPercentage { get; set; }
            public decimal? RiskMargin { get; set; }
            public decimal? PricePerCertificate { get; set; }
            public int? MandatoryPercentage { get; set; }

            /// <summary>
            /// Declared as a field, so both the reflection diff and the JSON copy ignore it.
            /// </summary>
            public List<PurchaseContractPeriodDataDto> PurchaseContractPeriods = [];

            public SelectedPpContractModel() { }
            /// <summary>
            /// Used in add mode so the create DTO carries the purchase group name from the route.
            /// </summary>
            public SelectedPpContractModel(string groupName)
            {
                PpGroupName = groupName;
            }

            public bool HasOnlyECProducts()
            {
                // A null Products returns false, but an empty list returns true from both this
                // check and HasOnlyEnergyProducts.
                return Products?.All(x =>x.Market?.MarketCode == ProgressivePurchasingConstants.ECMarketCode) ?? false;
            }

            public bool HasOnlyEnergyProducts()
            {
                // A product with a null Market counts as energy, because its code compares as
                // unequal to the EC code.
                return Products?.All(x => x.Market?.MarketCode != ProgressivePurchasingConstants.ECMarketCode) ?? false;
            }

            /// <summary>
            /// Fills every required create field: a missing date range becomes MinValue to
            /// MaxValue, missing times become midnight, IsActive becomes false and missing numbers
            /// become zero.
            /// </summary>
            public static explicit operator PurchaseContractCreateDto(SelectedPpContractModel model)
            {
                return new PurchaseContractCreateDto
                {
                    PurchaseGroupName = model.PpGroupName ?? string.Empty,
                    Products = model.Products,
                    DatePeriod = model.Period.GetDescription(),
                    Region = model.Region ?? string.Empty,
                    Active = model.IsActive ?? default,
                    ContractFromDate = model.ContractFrom ?? DateOnly.MinValue,
                    ContractToDate = model.ContractTo ?? DateOnly.MaxValue,
                    SubmitTime = model.SubmitTime ?? TimeOnly.MinValue,
                    ResponseTime = model.ResponseTime ?? TimeOnly.MinValue,
                    ForceNominationDays = model.DaysToStartForceNomination ?? default,
                    RetailMargin = model.RetailMargin ?? default,
                    MaxNominations = model.MaxNominationNumber ?? default,
                    MaxVolumePerNomination = model.MaxVolumePerNomination ?? default,
                    VolumeIncrement = model.VolumeIncrement,
                    CreatedByLoginId = model.CreatedById ?? default,
                    MandatoryPercentage = model.MandatoryPercentage,
                    PricePerCertificate = model.PricePerCertificate,
                    RiskMargin = model.RiskMargin,
                    RiskPercentage = model.RiskPercentage
                };
            }

            /// <summary>
            /// Passes nulls through so the API can skip unchanged fields. Only UpdatedBy falls back
            /// to 0.
            /// </summary>
            public static explicit operator PurchaseContractUpdateDto(SelectedPpContractModel model)
            {
                return new PurchaseContractUpdateDto
                {
                    Products = model.Products,
                    DatePeriod = model.Period.HasValue ? model.Period.Value.GetDescription() : null,
                    Region = model.Region,
                    Status = model.Status,
                    Active = model.IsActive,
                    ContractFromDate = model.ContractFrom,
                    ContractToDate = model.ContractTo,
                    SubmitTime = model.SubmitTime,
                    ResponseTime = model.ResponseTime,
                    ForceNominationDays = model.DaysToStartForceNomination,
                    RetailMargin = model.RetailMargin,
                    MaxNominations = model.MaxNominationNumber,
                    MaxVolumePerNomination = model.MaxVolumePerNomination,
                    VolumeIncrement = model.VolumeIncrement,
                    UpdatedBy = model.UpdatedById ?? default,
                    MandatoryPercentage = model.MandatoryPercentage,
                    PricePerCertificate = model.PricePerCertificate,
                    RiskMargin = model.RiskMargin,
                    RiskPercentage = model.RiskPercentage
                };
            }

            /// <summary>
            /// Copies each product into a new item whose Market holds only the code and id. The
            /// API's creator and updater names go into CreatedUser and UpdatedUser, while the id
            /// properties stay null.
            /// </summary>
            public static explicit operator SelectedPpContractModel(PurchaseContractDataDto model)
            {
                return new SelectedPpContractModel
                {
                    PpGroup = model.PpGroupId,
                    PpGroupName = model.PpGroupName,
                    Products = model.Products.Select(n => new PpProductItemDto()
                    {
                        ProductId = n.ProductId,
                        ProductCode = n.ProductCode,
                        ProductName = n.ProductName,
                        Unit = n.Unit,
                        Region = n.Region,
                        AvailableFrom = n.AvailableFrom,
                        AvailableTo = n.AvailableTo,
                        Market = new PpProductItemMarketDto()
                        {
                            MarketCode = n.Market.MarketCode,
                            MarketId = n.Market.MarketId
                        }
                    }).ToList(),
                    ContractId = model.PurchaseContractId,
                    ContractNumber = model.ContractNumber,
                    Period = model.DatePeriod,
                    Region = model.Region,
                    Status = model.Status,
                    ContractFrom = model.ContractFromDate,
                    ContractTo = model.ContractToDate,
                    SubmitTime = model.SubmitTime,
                    ResponseTime = model.ResponseTime,
                    DaysToStartForceNomination = model.ForceNominationDays,
                    RetailMargin = model.RetailMargin,
                    MaxNominationNumber = model.MaxNominations,
                    MaxVolumePerNomination = model.MaxVolumePerNomination,
                    VolumeIncrement = model.VolumeIncrement,
                    IsActive = model.Active,
                    CreatedUser = model.CreatedBy,
                    UpdatedUser = model.UpdatedBy,
                    CreatedDate = model.CreatedDate,
                    UpdatedDate = model.UpdatedDate,
                    PurchaseContractPeriods = model.PurchaseContractPeriods,
                    MandatoryPercentage = model.MandatoryPercentage,
                    PricePerCertificate = model.PricePerCertificate,
                    RiskMargin = model.RiskMargin,
                    RiskPercentage = model.RiskPercentage
                };
            }
        }
        #endregion
    }
}
