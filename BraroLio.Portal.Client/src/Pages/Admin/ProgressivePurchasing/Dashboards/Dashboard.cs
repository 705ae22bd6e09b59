/*
 * Shows a progressive purchasing dashboard for one purchase contract: it fetches a dashboard item
 * through the organisation service API and selects the contract period with the lowest product
 * period id. That selection then drives loading of price history, nominations and the suspended
 * flag, all read from the same cached `_ppDashboardItemDto`. Group and product selector changes
 * fetch the item again, keeping whichever of the two names is unchanged. The selected contract,
 * period and purchase-contract-period values are shared state, and the buy dialog receives them as
 * parameters. `_loading` is raised around each fetch and also gates the buy button.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Controls.ViewModels;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Model.Models.ProgressivePurchasing;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Dashboards
{
    [Authorize]
    public partial class Dashboard
    {
        private List<BreadcrumbItem> _breadCrumbs { get; set; } = new List<BreadcrumbItem>();
        [Parameter]
        public string OrgCode { get; set; } = string.Empty;

        #region variables
        
        private List<ContractNominationDto> _nominationViewModels = new();
        private PpDashboardItemDto _ppDashboardItemDto { get; set; } = new();
        /// <summary>
        /// The legend is hidden and the chart draws its series in the order of these three palette
        /// entries.
        /// </summary>
        private ChartOptions _chartOptions = new ChartOptions
        {
            ShowLegend = false,
            ChartPalette = new string[] { "#0ac36aa6", "#ffd41ea8", "#ef121273" }
        };
        [Inject]
        protected IDialogService Dialog { get; set; }
        private string _seletedColor { get; set; } = "background-color:lightgray";
        private string _selectedContractNumber { get; set; } = string.Empty;
        private string _selectedPeriodCode { get; set; } = string.Empty;
        private string SelectedPeriodName { get; set; } = string.Empty;
        /// <summary>
        /// This is read on every access from the cascaded `ClientConfig`, so it depends on that
        /// cascading value being supplied.
        /// </summary>
        private string[] ColorArray => ClientConfig.ComponentColorPalette;
        private CandleGraphModel _candleGraph{ get; set; }
        private ProductMarketDepthDto _productMarketDepthDto{ get; set; }
        private ProductPriceHistoryDto _currentPrice{ get; set; }
        private List<DailyPrice> DailyPrices { get; set; } = new();
        private string DailyPricesToolTip { get; set; }
        [CascadingParameter]
        public Task<OrgService> OrgServiceProvider { get; set; }
        private OrgService _orgService{ get; set; }
        private int _selectedProductPeriodId{ get; set; }
        [CascadingParameter]
        public ClientConfig ClientConfig { get; set; }
        private bool _loading{ get; set; }
        private int _selectedPurchaseContractPeriodId { get; set; }
        public PurchaseContractPeriodDataDto SelectedPpDashboardItemDto { get; set; }
        private bool _isSelectedProductPeriodSuspended;
        /// <summary>
        /// The button is disabled while no period is selected, while the selected period has no
        /// remaining volume, or while a fetch is in progress.
        /// </summary>
        public bool ShouldDisableBuyButton => SelectedPpDashboardItemDto == null || SelectedPpDashboardItemDto.RemainingVolume() == 0 || _loading;

        #endregion
       
        protected override void OnInitialized()
        {
            _breadCrumbs = new List<BreadcrumbItem>()
            {
                new BreadcrumbItem("Home", null, true)
            };
            base.OnInitialized();
        }
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            // Without a cascaded provider nothing is fetched, so the dashboard item stays the
            // empty default and the selection fields keep their initial values.
            if (OrgServiceProvider == null)
            {
                return;
            }
      
            _orgService = await OrgServiceProvider;
            // The first fetch sends a query with no group or product name set.
            await GetDataAsync(new PpDashboardQueryDto());
            _loading = false;
        }

        private async Task GetDataAsync(PpDashboardQueryDto queryDto)
        {
            _loading = true;
            var dataResult = await _orgService.Api.PpDashboard.ListAsync(queryDto);
            // When no items come back, an empty item is used, so its `PurchaseContract` is null
            // and the method returns at the next check.
            _ppDashboardItemDto = dataResult.Items.FirstOrDefault() ?? new PpDashboardItemDto();
            if (_ppDashboardItemDto.PurchaseContract == null)
            {
                _loading = false;
                return;
            }

            // The period with the lowest `ProductPeriodId` is chosen, so periods 7, 3 and 5 give
            // period 3.
            SelectedPpDashboardItemDto = _ppDashboardItemDto.PurchaseContract.PurchaseContractPeriods
                .OrderBy(x => x.ProductPeriodId).FirstOrDefault();
            if (SelectedPpDashboardItemDto != null)
            {
                _selectedProductPeriodId = SelectedPpDashboardItemDto.ProductPeriodId;
                _selectedContractNumber = _ppDashboardItemDto.PurchaseContract.ContractNumber;
                _selectedPurchaseContractPeriodId = SelectedPpDashboardItemDto.PurchaseContractPeriodId;
                _selectedPeriodCode = SelectedPpDashboardItemDto.ProductPeriod.Code;
                SelectedPeriodName = SelectedPpDashboardItemDto.ProductPeriod.Name;
            }

            // If no period was found, the selection fields keep their earlier values and those are
            // passed on. A zero id makes `GetProductPeriod` return without doing anything.
            GetProductPeriod(_selectedProductPeriodId,_selectedContractNumber,_selectedPurchaseContractPeriodId,_selectedPeriodCode,SelectedPeriodName);
           _loading = false; 
        }
        
        private void LoadPriceHistory()
        {
            // Price histories and market depth are both filtered to the selected product period.
            // Market depth becomes null when no entry matches.
            var priceHistories = _ppDashboardItemDto.ProductPriceHistories
                .Where(x => x.ProductPeriodId == _selectedProductPeriodId).ToList();
            _productMarketDepthDto =
                _ppDashboardItemDto.ProductMarketDepth.FirstOrDefault(x => x.ProductPeriodId == _selectedProductPeriodId);
            // Clearing every chart field here stops the previous period's chart or tooltip from
            // staying on screen when the new period has no history.
            if (priceHistories.Count == 0)
            {
                _currentPrice = null;
                _candleGraph = null;
                DailyPrices.Clear();
                DailyPricesToolTip = null;
                return;
            }

            // The entry with the latest `TradingDateTime` becomes the current price. It cannot be
            // null here because the list was found to be non-empty above.
            _currentPrice = _ppDashboardItemDto.ProductPriceHistories
                .Where(x => x.ProductPeriodId == _selectedProductPeriodId)
                .OrderByDescending(x => x.TradingDateTime)
                .FirstOrDefault();

            // The property pattern also handles a null selection, which falls through to the
            // candle chart.
            if (SelectedPpDashboardItemDto is { IsEnvironmentalProduct: true })
            {
                GenerateEcPriceHistoriesChartData(priceHistories);
            }
            else
            {
                GenerateNonEcChartData(priceHistories);
            }
        }

        private void GenerateNonEcChartData(List<ProductPriceHistoryDto> priceHistories)
        {
            // Each list keeps the order of the histories as given, so index i of `Open`, `High`,
            // `Low`, `Close` and `CandleStickX` all describe the same trading day.
            _candleGraph = new CandleGraphModel
            {
                ProductName = _ppDashboardItemDto.ProductNameSelected,
                CandleStickX = priceHistories.Select(x => x.TradingDateTime.ToString("yyyy-MM-dd")).ToList(),
                Open = priceHistories.Select(x => x.OpenPrice.ToString()).ToList(),
                High = priceHistories.Select(x => x.HighPrice.ToString()).ToList(),
                Low = priceHistories.Select(x => x.LowPrice.ToString()).ToList(),
                Close = priceHistories.Select(x => x.ClosePrice.ToString()).ToList()
            };
        }
        
        private void GenerateEcPriceHistoriesChartData(List<ProductPriceHistoryDto> priceHistories)
        {
            // `DailyPrices` is replaced with a new list here, and that is the list the
            // empty-history branch later clears.
            DailyPrices = priceHistories.Select(x => new DailyPrice
                                                    {
                                                        DateTime = x.TradingDateTime, Price = x.CurrentPrice
                                                    })
                                        .ToList();
            DailyPricesToolTip = IsEcGraphToolTipShown() ? "Graph displays the spot prices for current year" : null;
        }
        

        private bool IsEcGraphToolTipShown()
        {
            // The tooltip appears only when a spot price year is present and differs from the
            // start year of the selected period; for example, a spot year one below the period's
            // start year returns true.
            return _currentPrice.SpotPriceYear is not null &&
                   _currentPrice.SpotPriceYear != SelectedPpDashboardItemDto.ProductPeriod.Period.FromDate.Year;
        }

        private void LoadNominationHistory()
        {
            // This reads the nominations of the first contract period that matches the selected
            // product period. It yields null when there is no contract or no match.
            var selectedData = _ppDashboardItemDto.PurchaseContract?.PurchaseContractPeriods
                .Where(x => x.ProductPeriodId == _selectedProductPeriodId).Select(x => x.ContractNominations)
                .FirstOrDefault();
            // When nothing matches, the previous nomination list is kept rather than cleared.
            if (selectedData == null)
            {
                return;
            }
            _nominationViewModels = selectedData;
        }

        private async Task OnGroupNameSelectedChanged(string value)
        {
            // An empty selection is ignored. Otherwise the dashboard is fetched again for the new
            // group together with the product currently selected in the item.
            if (string.IsNullOrEmpty(value))
                return;
            await GetDataAsync(new PpDashboardQueryDto { GroupName = value ,
                ProductName = _ppDashboardItemDto.ProductNameSelected});
            _loading = false;
        }

        private async Task OnProductNameSelectedChanged(string value)
        {
            // This mirrors the group handler: the new product is paired with the group name
            // currently selected in the item.
            if (string.IsNullOrEmpty(value))
                return;
            await GetDataAsync(new PpDashboardQueryDto { GroupName = _ppDashboardItemDto.GroupNameSelected
            ,ProductName = value});
            _loading = false;
        }

        private void GetProductPeriod(int productPeriodId, string contractNumber, int purchaseContractPeriodId, string periodCode ,string periodName)
        {
            // A zero id means no period is available, and the current selection and loaded data
            // are left unchanged.
            if (productPeriodId == 0)
                return;
            _selectedProductPeriodId = productPeriodId;
            _selectedContractNumber = contractNumber;
            _selectedPurchaseContractPeriodId = purchaseContractPeriodId;
            _selectedPeriodCode = periodCode;
            SelectedPeriodName = periodName;
            // Price history runs first because its filters, like those of the two calls after it,
            // read the selection fields assigned just above.
            LoadPriceHistory();
            LoadNominationHistory();
            SetIsSuspendedProductPeriod();
            // This requests a re-render so the views bound to these fields show the new period.
            StateHasChanged();
        }
        private void SetIsSuspendedProductPeriod()
        {
            // The flag is true only if a contract period for the selected product period is marked
            // suspended. It falls back to false when there is no contract.
            _isSelectedProductPeriodSuspended =
                _ppDashboardItemDto?.PurchaseContract?.PurchaseContractPeriods.Any(x => x.IsProductPeriodSuspended &&
                    x.ProductPeriodId == _selectedProductPeriodId) ?? false;
        }

        private async Task OpenBuyDialog()
        {
            var options = new DialogOptions
            {
                CloseOnEscapeKey = true,
                Position = DialogPosition.Center,
                NoHeader = true
            };

            // The dialog receives the contract number, period code and purchase contract period id
            // that `GetProductPeriod` last stored, plus the page's `OrgCode`.
            var parameters = new DialogParameters<BuyPurchaseOrderDialog>
            {
                { x => x.PurchaseContractPeriodId, _selectedPurchaseContractPeriodId },
                { x => x.PurchaseContractCode, _selectedContractNumber },
                { x => x.ProductPeriodCode, _selectedPeriodCode },
                { x => x.OrgCode, OrgCode }
            };
            var dialog = await Dialog?.ShowAsync<BuyPurchaseOrderDialog>("Buy Purchase Order", parameters, options);
            var result = await dialog.Result;
        }
    }
}
