/*
 * Edits or creates one progressive purchasing product through a hand-built MudBlazor render tree.
 * A MudForm's fields read and write SelectedProduct through wrapper properties, and a scrolling
 * panel beside it shows one card per product period. While rendering, the start and end hints call
 * GetDate and store the results in _selectedStartDate and _selectedEndDate. OnUpdateProduct later
 * copies those dates into the product, derives its status and passes a PpProductUpdateDto to the
 * parent's OnSaveProduct. Suspending the product goes through the parent's OnSuspendProduct, while
 * suspending a period calls the portal API directly; both run through one shared Debouncer.
 */
using BraroLio.Common.Extensions;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Constants;
using BraroLio.Portal.Model.Enums.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using static BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Products.Products;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Products;

/// <summary>
/// Parent-driven form: the parent supplies the product, the market list and the save and suspend
/// callbacks. Models the parent returns replace SelectedProduct locally.
/// </summary>
[Authorize]
public class ProductDetailsForm : ComponentBase
{
    /// <summary>
    /// Used only for the period-level suspend call in OnProductPeriodSuspendFlagChanged; saving and
    /// suspending the product itself go through parent callbacks instead.
    /// </summary>
    [Inject]
    public AlsalioPortalService PortalService { get; set; } = null!;

    /// <summary>
    /// The model every field binds to and writes into directly. It can be replaced inside this
    /// component by the model the parent returns from a save or suspend, and that replacement holds
    /// until the parent passes a new value.
    /// </summary>
    [Parameter, EditorRequired]
    public SelectedPpProductModel SelectedProduct { get; set; } = null!;

    /// <summary>
    /// Raised by the Cancel button, which exists only outside AddMode, after validation, the save
    /// button and the suspend alert have been reset.
    /// </summary>
    [Parameter]
    public EventCallback OnCancel { get; set; }

    /// <summary>
    /// Receives the converted DTO and the AddMode flag. A non-null return replaces SelectedProduct
    /// and makes OnUpdateProduct report success; null makes it report failure.
    /// </summary>
    [Parameter]
    public Func<PpProductUpdateDto, bool, Task<SelectedPpProductModel>> OnSaveProduct { get; set; } = null!;

    /// <summary>
    /// Receives the requested suspend state. A non-null result replaces SelectedProduct; a null
    /// result keeps the locally flipped model.
    /// </summary>
    [Parameter]
    public Func<bool, Task<SelectedPpProductModel>> OnSuspendProduct { get; set; } = null!;

    [Parameter]
    public Func<int, bool, PpProductUpdateDto, Task<bool>> OnDeleteProduct { get; set; } = null!;

    /// <summary>
    /// Source of the Market dropdown items and of the lookup in the SelectedMarket setter; entries
    /// are matched by MarketId.
    /// </summary>
    [Parameter]
    public List<MarketDataItemDto> MarketList { get; set; } = null!;

    /// <summary>
    /// Forwarded to the MudForm only; it is not passed to the period cards, which render outside
    /// the form.
    /// </summary>
    [Parameter]
    public bool Disabled { get; set; }

    /// <summary>
    /// Switches between creating and editing. Add mode shows a Market dropdown instead of read-only
    /// Code, Name and Market fields, hides Cancel, and leaves past months and quarters of the
    /// current year out of the lists rather than disabling them. The flag is also passed to
    /// OnSaveProduct.
    /// </summary>
    [Parameter] public bool AddMode { get; set; } = false;

    /// <summary>
    /// Set by the reference capture in BuildRenderTree, so it is null until the first render.
    /// OnParametersSet uses ?. for that reason, while the click handlers can run only after
    /// rendering.
    /// </summary>
    MudForm _form = null!;
    /// <summary>
    /// Set by the reference capture beside the Save button. ResetButton is called when the product
    /// changes or the form is cancelled.
    /// </summary>
    AlsalioProcessButton _saveButtonRef  = null!;

    /// <summary>
    /// Id of the last product seen by OnParametersSet, used to detect a switch to another product.
    /// Because the field is static, this value is shared by every instance of the component in the
    /// process.
    /// </summary>
    static int _productId;

    /// <summary>
    /// Written as a side effect of rendering the start and end hints, and read by OnUpdateProduct.
    /// They keep their previous value whenever a hint shows the generic text or GetDate returns
    /// null, and they hold default(DateTime) until first set.
    /// </summary>
    private DateTime _selectedStartDate;
    private DateTime _selectedEndDate;

    /// <summary>
    /// Filled once in OnInitialized with the current year and the next ten; both the Start Year and
    /// End Year dropdowns draw their options from it.
    /// </summary>
    List<int> _years = new List<int>();
    /// <summary>
    /// One instance shared by both suspend handlers, so the product toggle and every period toggle
    /// go through the same debouncer.
    /// </summary>
    Debouncer _debounce = new Debouncer();

    /// <summary>
    /// Maps display name to month number. The month dropdowns compare the number with today's month
    /// and with the chosen start month, and GetDate receives it as the month.
    /// </summary>
    private readonly Dictionary<string, int> _months = new()
    {
        { "January", 1 },
        { "February", 2 },
        { "March", 3 },
        { "April", 4 },
        { "May", 5 },
        { "June", 6 },
        { "July", 7 },
        { "August", 8 },
        { "September", 9 },
        { "October", 10 },
        { "November", 11 },
        { "December", 12 },
    };
    /// <summary>
    /// Each label names the first month of its quarter. The values 1 to 4 are the quarter numbers
    /// that GetDate's quarterly switch expects.
    /// </summary>
    private readonly Dictionary<string, int> _quarters = new()
    {
        { "January (Q1)", 1 },
        { "April (Q2)", 2 },
        { "July (Q3)", 3 },
        { "October (Q4)", 4 }
    };

    /// <summary>
    /// True only when the market code equals the EC constant. It turns Region into a multi-select,
    /// adds the Scheme field and disables the Unit field.
    /// </summary>
    bool IsEcProductType => SelectedProduct?.Market?.MarketCode == ProgressivePurchasingConstants.ECMarketCode;

    /// <summary>
    /// Any suspended period both disables the Save button and makes OnUpdateProduct refuse to save.
    /// A null product or a null period list counts as false.
    /// </summary>
    bool AnyProductPeriodsSuspended => SelectedProduct?.ProductPeriods?.Any(x => x.IsSuspended) == true;

    string _datePeriodText = string.Empty;

    /// <summary>
    /// Interval passed to every _debounce.Debounce call.
    /// </summary>
    const int DebounceInterval = 250;
    /// <summary>
    /// Shows the success alert under the Suspend Product checkbox. It is cleared at the start of
    /// every toggle, save, cancel and product switch, and set only at the end of the debounced
    /// product toggle.
    /// </summary>
    bool _suspendChangedOk = false;

    /// <summary>
    /// Bridges the string-valued Market select to the integer MarketId stored on the product.
    /// </summary>
    string? SelectedMarket
    {
        get
        {
            // An unset market, or one whose id is 0, reads as an empty string, so the select shows
            // no choice.
            if (SelectedProduct?.Market != null && SelectedProduct.Market.MarketId != 0)
            {
                return SelectedProduct.Market.MarketId.ToString();
            }

            return string.Empty;
        }
        set
        {
            if (SelectedProduct != null)
            {
                if (MarketList?.Count > 0)
                {
                    // Creates the market object on the first choice, so the id and code copied
                    // below have somewhere to go.
                    SelectedProduct.Market ??= new MarketDataDto();

                    // The value is one of the MarketId.ToString() strings rendered as select
                    // items, so it parses back to an id. If no entry matches, the market is left
                    // as it was.
                    var selectedMarket = MarketList.Find(n => n.MarketId == int.Parse(value ?? ""));

                    if (selectedMarket == null) return;

                    SelectedProduct.Market.MarketId = selectedMarket.MarketId;
                    SelectedProduct.Market.MarketCode = selectedMarket.MarketCode;

                    // An EC market forces the unit to $/Certificate. The Unit select is disabled
                    // for EC products, so the user cannot change this unit afterwards.
                    if (SelectedProduct.Market.MarketCode == ProgressivePurchasingConstants.ECMarketCode)
                        SelectedProduct.Unit = "$/Certificate";
                }
            }
        }
    }

    /// <summary>
    /// Each start setter also clears the matching end value, because the end options are filtered
    /// against the start and the old end could now come before it. The end setters write through
    /// with no side effects.
    /// </summary>
    int? SelectedStartYear
    {
        get => SelectedProduct?.SelectedStartYear;
        set
        {
            if (SelectedProduct != null)
            {
                SelectedProduct.SelectedStartYear = value;
                // Example: with start 2027 and end 2029 chosen, changing the start to 2030 leaves
                // End Year empty instead of an end that precedes the start.
                SelectedProduct.SelectedEndYear = null;
            }
        }
    }
    int? SelectedEndYear
    {
        get => SelectedProduct?.SelectedEndYear;
        set
        {
            if (SelectedProduct != null)
            {
                SelectedProduct.SelectedEndYear = value;
            }
        }
    }

    int? SelectedStartMonth
    {
        get => SelectedProduct?.SelectedStartMonth;
        set
        {
            if (SelectedProduct != null)
            {
                SelectedProduct.SelectedStartMonth = value;
                // Same rule as for years: a new start month drops the end month, because end
                // months before the start month are disabled when both years match.
                SelectedProduct.SelectedEndMonth = null;
            }
        }
    }

    int? SelectedEndMonth
    {
        get => SelectedProduct?.SelectedEndMonth;
        set
        {
            if (SelectedProduct != null)
            {
                SelectedProduct.SelectedEndMonth = value;
            }
        }
    }

    int? SelectedStartQuarter
    {
        get => SelectedProduct?.SelectedStartQuarter;
        set
        {
            if (SelectedProduct != null)
            {
                SelectedProduct.SelectedStartQuarter = value;
                // Same rule for quarters: choosing a new start quarter empties the end quarter.
                SelectedProduct.SelectedEndQuarter = null;
            }
        }
    }
    int? SelectedEndQuarter
    {
        get => SelectedProduct?.SelectedEndQuarter;
        set
        {
            if (SelectedProduct != null)
            {
                SelectedProduct.SelectedEndQuarter = value;
            }
        }
    }
    /// <summary>
    /// Inverse view of IsActive for the Suspend Product checkbox: checked means IsActive is false.
    /// It is written only from inside the debounced toggle.
    /// </summary>
    private bool IsSuspendProduct
    {
        get => SelectedProduct?.IsActive == false;
        set
        {
            if (SelectedProduct != null)
            {
                SelectedProduct.IsActive = !value;
            }
        }
    }

    protected override void OnInitialized()
    {
        // Example: in 2025 the list runs from 2025 through 2035. It is built once per instance and
        // does not change if the component stays alive past a year end.
        _years = Enumerable.Range(DateTime.Now.Year, 11).ToList();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();

        // A different product id means the parent switched products, so the save button state, the
        // validation messages and the suspend alert are cleared and do not carry over. A null
        // product always compares as different and stores 0.
        if (_productId != SelectedProduct?.ProductId)
        {
            // ?. is needed because both references are captured during render and are still null
            // on the first parameter set.
            _saveButtonRef?.ResetButton();
            _form?.ResetValidation();

            _suspendChangedOk = false;

            _productId = SelectedProduct?.ProductId ?? 0;
        }
    }

    /// <summary>
    /// Both ends of the range are inclusive. With tradingStart 1 March and tradingClose 31 March,
    /// 31 March is Open, 28 February is NotStarted and 1 April is Closed. Today comes from the
    /// local clock via ToDateOnly.
    /// </summary>
    private ProductPeriodStatusEnum GetProductStatus(DateOnly tradingStart, DateOnly tradingClose)
    {
        var today = DateTime.Today.ToDateOnly();

        if (today >= tradingStart && today <= tradingClose)
            return ProductPeriodStatusEnum.Open;



        if (today < tradingStart)
            return ProductPeriodStatusEnum.NotStarted;

        return ProductPeriodStatusEnum.Closed;
    }

    /// <summary>
    /// Turns a period choice into a concrete boundary date: the first day of the period for a start
    /// and the last day for an end. It returns null when the period or year is missing, when a
    /// monthly or quarterly choice lacks its month or quarter, or when the quarter is outside 1 to
    /// 4.
    /// </summary>
    private DateTime? GetDate(ProductPeriodEnum? period, bool isStartDate, int? year, int? quarter = null, int? month = null)
    {
        if (period == null || year == null)
        {
            return null;
        }

        if (period != null)
        {
            switch (period)
            {
                // Financial years run from July to June, and the given year is used as is on both
                // sides. Start 2025 gives 2025-07-01 and end 2026 gives 2026-06-30, which is why
                // End Year disables the start year for this period.
                case ProductPeriodEnum.Financial:
                    return isStartDate ? new DateTime(year.Value, 7, 01).Date : new DateTime(year.Value, 6, 30).Date;
                // Calendar years map to 1 January and 31 December of the same year, so the start
                // and end year may be equal.
                case ProductPeriodEnum.Calendar:
                    return isStartDate ? new DateTime(year.Value, 1, 1).Date : new DateTime(year.Value, 12, 31).Date;
                case ProductPeriodEnum.Monthly:
                    if (month == null)
                    {
                        return null;
                    }
                    // Example: month 2 of 2028 has 29 days, so an end gives 2028-02-29 and a start
                    // gives 2028-02-01.
                    var daysInMonth = DateTime.DaysInMonth(year.Value, month.Value);
                    return isStartDate ? new DateTime(year.Value, month.Value, 1).Date : new DateTime(year.Value, month.Value, daysInMonth).Date;
                case ProductPeriodEnum.Quarterly:
                    if (quarter == null)
                    {
                        return null;
                    }
                    if (quarter != null)
                    {
                        // Quarter 2 of 2025 gives 2025-04-01 as a start or 2025-06-30 as an end.
                        // The numbers match the _quarters dictionary.
                        switch (quarter)
                        {
                            case 1:
                                return isStartDate ? new DateTime(year.Value, 1, 1).Date : new DateTime(year.Value, 3, 31).Date;
                            case 2:
                                return isStartDate ? new DateTime(year.Value, 4, 1).Date : new DateTime(year.Value, 6, 30).Date;
                            case 3:
                                return isStartDate ? new DateTime(year.Value, 7, 1).Date : new DateTime(year.Value, 9, 30).Date;
                            case 4:
                                return isStartDate ? new DateTime(year.Value, 10, 1).Date : new DateTime(year.Value, 12, 31).Date;
                        }
                    }
                    return null;
            }
        }

        return null;
    }

    /// <summary>
    /// Clears validation, the save button and the alert before handing control to the parent. Edits
    /// already written into SelectedProduct are not undone here.
    /// </summary>
    private async Task OnCancelClick()
    {
        _form.ResetValidation();
        _saveButtonRef?.ResetButton();
        _suspendChangedOk = false;
        await this.OnCancel.InvokeAsync();
    }

    /// <summary>
    /// Save handler passed to AlsalioProcessButton, which receives the bool result. Validation runs
    /// first, and then a save is refused while any period is suspended, matching the disabled state
    /// of the Save button.
    /// </summary>
    private async Task<bool> OnUpdateProduct()
    {
        await _form.Validate();

        _suspendChangedOk = false;

        if (!_form.IsValid || AnyProductPeriodsSuspended)
        {
            return false;
        }

        if (SelectedProduct != null)
        {
            // These dates come from the last render of the start and end hints, not from the
            // current selections, so they match what the hints last displayed.
            SelectedProduct.AvailableFrom = DateOnly.FromDateTime(_selectedStartDate);
            SelectedProduct.AvailableTo = DateOnly.FromDateTime(_selectedEndDate);

            // Derives the product status from its periods in priority order. Any Open period wins;
            // otherwise all NotStarted gives NotStarted, and otherwise all Closed gives
            // WaitingForAdminAction. A mix such as NotStarted plus Closed leaves the status
            // unchanged. An empty period list satisfies the first All check, so it becomes
            // NotStarted.
            if (SelectedProduct.ProductPeriods.Any(period => period.Status == PPStatusEnum.Open))
            {
                SelectedProduct.Status = PPStatusEnum.Open;
            }
            else if(SelectedProduct.ProductPeriods.All(period => period.Status == PPStatusEnum.NotStarted))
            {
                SelectedProduct.Status = PPStatusEnum.NotStarted;
            }
            else if (SelectedProduct.ProductPeriods.All(period => period.Status == PPStatusEnum.Closed))
            {
                SelectedProduct.Status = PPStatusEnum.WaitingForAdminAction;
            }


            // The explicit conversion runs after the dates and status are written, so the DTO
            // carries them.
            var dto = (PpProductUpdateDto)SelectedProduct;

            if (OnSaveProduct != null)
            {
                // The parent chooses between create and update from AddMode. A returned model
                // replaces SelectedProduct, and StateHasChanged redraws the form with it.
                var product = await OnSaveProduct(dto, this.AddMode);

                if (product != null)
                {
                    SelectedProduct = product;
                    StateHasChanged();
                    return true;
                }

                return false;

            }

            return false;
        }

        return false;
    }

    private MudBlazor.DateRange GetDateRange(DateTime startDate, DateTime endDate)
    {
        return new MudBlazor.DateRange(startDate, endDate);
    }

    /// <summary>
    /// Suspends or resumes a single period through the portal API, bypassing the parent and the
    /// form. The period's IsSuspended is set only from the API response, not from isChecked.
    /// </summary>
    private async Task OnProductPeriodSuspendFlagChanged(PpProductPeriodDataDto dto, bool isChecked)
    {
        await _debounce.Debounce(DebounceInterval, async () =>
        {
            var response = await PortalService.Api.Core.PpProductPeriod[dto.Id].SuspendProductPeriodAsync(isChecked);

            // The period is looked up by the id the API returns. If the product was switched in
            // the meantime and no period matches, the response is dropped.
            var period = SelectedProduct?.ProductPeriods.FirstOrDefault(x => x.Id == response.Id);

            if(period != null)
            {
                period.IsSuspended = response.IsSuspended;
                // Redraws so that the card colour from CalcColor, AnyProductPeriodsSuspended and
                // the Save button's disabled state all follow the new flag.
                StateHasChanged();
            }
        });
    }

    /// <summary>
    /// Product-level toggle. The alert is hidden at once; then, inside the debounced action,
    /// IsActive is flipped locally before the parent is asked to persist it.
    /// </summary>
    private async Task OnProductSuspendFlagChanged(bool isChecked)
    {
        _suspendChangedOk = false;

        await _debounce.Debounce(DebounceInterval, async () =>
        {
            // Written before the null check; the IsSuspendProduct setter itself ignores a null
            // product.
            IsSuspendProduct = isChecked;

            if (SelectedProduct == null)
                return;

            if (OnSuspendProduct != null)
            {
                var response = await OnSuspendProduct(isChecked);

                if (response != null)
                {
                    // The returned model replaces the locally flipped one, so the checkbox and
                    // form show what the parent returned.
                    SelectedProduct = response;
                    StateHasChanged();
                }
            }

            // Reached whenever the action gets this far, including when OnSuspendProduct is null
            // or returns null; the next render shows the success alert.
            _suspendChangedOk = true;
        });
    }

    /// <summary>
    /// Suspension overrides status: a suspended Open period is pink, not teal. The returned class
    /// names are joined with the card's own classes in BuildProductPeriods, and any status not
    /// listed falls back to bg-secondary.
    /// </summary>
    private string CalcColor(PpProductPeriodDataDto period)
    {
        if (period.IsSuspended)
            return "pink lighten-4";

        switch (period.Status)
        {
            case PPStatusEnum.Open:
                return "teal lighten-4";
            case PPStatusEnum.NotStarted:
                return "blue-grey lighten-3";
            case PPStatusEnum.Closed:
                return "grey lighten-4";
            case PPStatusEnum.WaitingForAdminAction:
                return "deep-orange lighten-4";
            case PPStatusEnum.Suspended:
                return "purple lighten-4";
            default:
                return "bg-secondary";
        }
    }

    /// <summary>
    /// The integer in each Open/Add call is a sequence number that Blazor's diff uses to match
    /// frames between renders. Each number must stay fixed to its place in the code, so new
    /// elements need fresh numbers rather than reused or computed ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudForm>(0);
        builder.AddComponentParameter(1, "Model", SelectedProduct);
        builder.AddComponentParameter(2, "Disabled", Disabled);
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(form =>
        {
            // With no product the form renders empty, but its reference is still captured below,
            // so _form is available to the handlers.
            if (SelectedProduct != null)
            {
                form.OpenComponent<MudGrid>(4);
                form.AddComponentParameter(5, "Spacing", 1);
                form.AddAttribute(6, "ChildContent", (RenderFragment)BuildProductFields);
                form.CloseComponent();
            }
        }));
        // A reference capture has to come after all of a component's parameters and attributes,
        // just before the component is closed.
        builder.AddComponentReferenceCapture(421, value => _form = (MudForm)value);
        builder.CloseComponent();

        // The period cards sit outside the MudForm, so form validation and the form's Disabled
        // parameter do not reach their Suspend checkboxes.
        if (SelectedProduct != null)
        {
            builder.OpenComponent<MudPaper>(422);
            builder.AddComponentParameter(423, "Height", "435px");
            builder.AddComponentParameter(424, "Class", "pa-3 mt-3 d-flex flex-row flex-wrap gap-x-8 gap-y-4 justify-start align-content-start overflow-y-scroll");
            builder.AddAttribute(425, "ChildContent", (RenderFragment)BuildProductPeriods);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Lays the fields out on a MudGrid using xs/sm/md column spans. The fields appear in a fixed
    /// order, and several are shown or hidden by AddMode, IsEcProductType and the chosen Period.
    /// </summary>
    private void BuildProductFields(RenderTreeBuilder grid)
    {
        // Edit mode shows Code and Name as read-only fields. The third item is an empty md=4 cell
        // that completes the three-column row, so Market starts on a new row.
        if (!AddMode)
        {
            grid.OpenComponent<MudItem>(7);
            grid.AddComponentParameter(8, "xs", 12);
            grid.AddComponentParameter(9, "sm", 6);
            grid.AddComponentParameter(10, "md", 4);
            grid.AddComponentParameter(11, "Class", "mt-2");
            grid.AddAttribute(12, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudField>(13);
                item.AddComponentParameter(14, "Label", "Code");
                item.AddComponentParameter(15, "Variant", Variant.Outlined);
                item.AddComponentParameter(16, "Margin", Margin.Dense);
                item.AddAttribute(17, "ChildContent", (RenderFragment)(field => field.AddContent(18, SelectedProduct.Code)));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(20);
            grid.AddComponentParameter(21, "xs", 12);
            grid.AddComponentParameter(22, "sm", 6);
            grid.AddComponentParameter(23, "md", 4);
            grid.AddComponentParameter(24, "Class", "mt-2");
            grid.AddAttribute(25, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudField>(26);
                item.AddComponentParameter(27, "Label", "Name");
                item.AddComponentParameter(28, "Variant", Variant.Outlined);
                item.AddComponentParameter(29, "Margin", Margin.Dense);
                item.AddAttribute(30, "ChildContent", (RenderFragment)(field => field.AddContent(31, SelectedProduct.Name)));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(33);
            grid.AddComponentParameter(34, "xs", 12);
            grid.AddComponentParameter(35, "sm", 6);
            grid.AddComponentParameter(36, "md", 4);
            grid.AddComponentParameter(37, "Class", "mt-2");
            grid.CloseComponent();
        }

        // Only a new product can choose its market. An existing product shows its market as a link
        // to the market page, built from the market code.
        if (AddMode)
        {
            grid.OpenComponent<MudItem>(38);
            grid.AddComponentParameter(39, "xs", 12);
            grid.AddComponentParameter(40, "sm", 6);
            grid.AddComponentParameter(41, "md", 4);
            grid.AddComponentParameter(42, "Class", "mt-2");
            grid.AddAttribute(43, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudSelect<string>>(44);
                item.AddComponentParameter(45, "Label", "Market");
                item.AddComponentParameter(46, "ShrinkLabel", true);
                item.AddComponentParameter(47, "Variant", Variant.Outlined);
                item.AddComponentParameter(48, "Margin", Margin.Dense);
                item.AddComponentParameter(49, "Required", true);
                item.AddComponentParameter(50, "RequiredError", "Market is required!");
                item.AddComponentParameter(51, "Value", SelectedMarket);
                // Routes through the SelectedMarket setter, which also copies the market code and
                // may force the unit.
                item.AddComponentParameter(52, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedMarket = value));
                item.AddAttribute(53, "ChildContent", (RenderFragment)(select =>
                {
                    if (MarketList != null)
                    {
                        foreach (var market in MarketList)
                        {
                            select.OpenComponent<MudSelectItem<string>>(54);
                            select.AddComponentParameter(55, "Value", market.MarketId.ToString());
                            select.AddAttribute(56, "ChildContent", (RenderFragment)(option => option.AddContent(57, market.MarketCode)));
                            select.CloseComponent();
                        }
                    }
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }
        else
        {
            grid.OpenComponent<MudItem>(58);
            grid.AddComponentParameter(59, "xs", 12);
            grid.AddComponentParameter(60, "sm", 6);
            grid.AddComponentParameter(61, "md", 4);
            grid.AddComponentParameter(62, "Class", "mt-2");
            grid.AddAttribute(63, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudField>(64);
                item.AddComponentParameter(65, "Label", "Market");
                item.AddComponentParameter(66, "Variant", Variant.Outlined);
                item.AddComponentParameter(67, "Margin", Margin.Dense);
                item.AddComponentParameter(68, "Class", "LinkField");
                item.AddAttribute(69, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<MudLink>(70);
                    field.AddComponentParameter(71, "Href", "/Orgs/Markets/" + SelectedProduct?.Market?.MarketCode);
                    field.AddAttribute(72, "ChildContent", (RenderFragment)(link => link.AddContent(73, SelectedProduct?.Market?.MarketCode)));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }

        // Region is a multi-select for EC products and a single select otherwise. Either way, the
        // choice is written to SelectedProduct.Region as an IEnumerable<string>.
        grid.OpenComponent<MudItem>(74);
        grid.AddComponentParameter(75, "xs", 12);
        grid.AddComponentParameter(76, "sm", 6);
        grid.AddComponentParameter(77, "md", 4);
        grid.AddComponentParameter(78, "Class", "mt-2");
        grid.AddAttribute(79, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudSelect<string>>(80);
            item.AddComponentParameter(81, "Immediate", false);
            item.AddComponentParameter(82, "MultiSelection", IsEcProductType);
            item.AddComponentParameter(83, "Label", "Region");
            item.AddComponentParameter(84, "ShrinkLabel", true);
            item.AddComponentParameter(85, "Variant", Variant.Outlined);
            item.AddComponentParameter(86, "Margin", Margin.Dense);
            item.AddComponentParameter(87, "Required", true);
            item.AddComponentParameter(88, "RequiredError", "Region is required!");
            item.AddComponentParameter(89, "SelectedValues", SelectedProduct.Region);
            item.AddComponentParameter(90, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<string>>(this, values => SelectedProduct.Region = values));
            item.AddAttribute(91, "ChildContent", (RenderFragment)(select =>
            {
                // Options come from the RegionCode constant: keys are stored and values are
                // displayed.
                foreach (var region in ProgressivePurchasingConstants.RegionCode)
                {
                    select.OpenComponent<MudSelectItem<string>>(92);
                    select.AddComponentParameter(93, "Value", region.Key);
                    select.AddAttribute(94, "ChildContent", (RenderFragment)(option => option.AddContent(95, region.Value)));
                    select.CloseComponent();
                }
            }));
            item.CloseComponent();
        }));
        grid.CloseComponent();

        // Changing the period reshapes the form. Monthly and Quarterly add start and end pickers,
        // while Calendar and Financial remove the current year from both year lists.
        grid.OpenComponent<MudItem>(97);
        grid.AddComponentParameter(98, "xs", 12);
        grid.AddComponentParameter(99, "sm", 6);
        grid.AddComponentParameter(100, "md", 4);
        grid.AddComponentParameter(101, "Class", "mt-2");
        grid.AddAttribute(102, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudSelect<ProductPeriodEnum?>>(103);
            item.AddComponentParameter(104, "Label", "Period");
            item.AddComponentParameter(105, "ShrinkLabel", true);
            item.AddComponentParameter(106, "Variant", Variant.Outlined);
            item.AddComponentParameter(107, "Margin", Margin.Dense);
            item.AddComponentParameter(108, "Required", true);
            item.AddComponentParameter(109, "RequiredError", "Period is required!");
            item.AddComponentParameter(110, "Value", SelectedProduct.Period);
            item.AddComponentParameter(111, "ValueChanged", EventCallback.Factory.Create<ProductPeriodEnum?>(this, value => SelectedProduct.Period = value));
            item.AddAttribute(112, "ChildContent", (RenderFragment)(select =>
            {
                select.OpenComponent<MudSelectItem<ProductPeriodEnum?>>(113);
                select.AddComponentParameter(114, "Value", ProductPeriodEnum.Financial);
                select.AddAttribute(115, "ChildContent", (RenderFragment)(option => option.AddContent(116, "Financial Year")));
                select.CloseComponent();

                select.OpenComponent<MudSelectItem<ProductPeriodEnum?>>(118);
                select.AddComponentParameter(119, "Value", ProductPeriodEnum.Calendar);
                select.AddAttribute(120, "ChildContent", (RenderFragment)(option => option.AddContent(121, "Calendar Year")));
                select.CloseComponent();

                select.OpenComponent<MudSelectItem<ProductPeriodEnum?>>(123);
                select.AddComponentParameter(124, "Value", ProductPeriodEnum.Monthly);
                select.AddAttribute(125, "ChildContent", (RenderFragment)(option => option.AddContent(126, "Monthly")));
                select.CloseComponent();

                select.OpenComponent<MudSelectItem<ProductPeriodEnum?>>(128);
                select.AddComponentParameter(129, "Value", ProductPeriodEnum.Quarterly);
                select.AddAttribute(130, "ChildContent", (RenderFragment)(option => option.AddContent(131, "Quarterly")));
                select.CloseComponent();
            }));
            item.CloseComponent();
        }));
        grid.CloseComponent();

        // EC-only Scheme select, whose options are the ProductScheme keys labelled by their
        // values. It is followed by an empty full-width item that pushes Start Year onto a new
        // row.
        if (IsEcProductType)
        {
            grid.OpenComponent<MudItem>(132);
            grid.AddComponentParameter(133, "xs", 12);
            grid.AddComponentParameter(134, "sm", 6);
            grid.AddComponentParameter(135, "md", 4);
            grid.AddComponentParameter(136, "Class", "mt-2");
            grid.AddAttribute(137, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<MudSelect<string>>(138);
                item.AddComponentParameter(139, "Label", "Scheme");
                item.AddComponentParameter(140, "ShrinkLabel", true);
                item.AddComponentParameter(141, "Variant", Variant.Outlined);
                item.AddComponentParameter(142, "Margin", Margin.Dense);
                item.AddComponentParameter(143, "Required", true);
                item.AddComponentParameter(144, "RequiredError", "Scheme is required!");
                item.AddComponentParameter(145, "Value", SelectedProduct.Scheme);
                item.AddComponentParameter(146, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedProduct.Scheme = value));
                item.AddAttribute(147, "ChildContent", (RenderFragment)(select =>
                {
                    foreach (var scheme in ProgressivePurchasingConstants.ProductScheme)
                    {
                        select.OpenComponent<MudSelectItem<string>>(148);
                        select.AddComponentParameter(149, "Value", scheme.Key);
                        select.AddAttribute(150, "ChildContent", (RenderFragment)(option => option.AddContent(151, scheme.Value)));
                        select.CloseComponent();
                    }
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(153);
            grid.AddComponentParameter(154, "xs", 12);
            grid.CloseComponent();
        }

        grid.OpenComponent<MudItem>(155);
        grid.AddComponentParameter(156, "xs", 12);
        grid.AddComponentParameter(157, "sm", 6);
        grid.AddComponentParameter(158, "md", 4);
        grid.AddComponentParameter(159, "Class", "mt-2");
        grid.AddAttribute(160, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudSelect<int?>>(161);
            item.AddComponentParameter(162, "Label", "Start Year");
            item.AddComponentParameter(163, "ShrinkLabel", true);
            item.AddComponentParameter(164, "Variant", Variant.Outlined);
            item.AddComponentParameter(165, "Margin", Margin.Dense);
            item.AddComponentParameter(166, "Required", true);
            item.AddComponentParameter(167, "RequiredError", "Start Year is required!");
            item.AddComponentParameter(168, "Value", SelectedStartYear);
            item.AddComponentParameter(169, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedStartYear = value));
            item.AddAttribute(170, "ChildContent", (RenderFragment)(select =>
            {
                foreach (var year in _years)
                {
                    // For Calendar and Financial periods the current year is skipped, so the
                    // earliest choice is next year. Monthly and Quarterly keep the current year
                    // and filter by month or quarter instead.
                    if (SelectedProduct?.Period is ProductPeriodEnum.Calendar or ProductPeriodEnum.Financial && year == DateTime.Today.Year)
                        continue;

                    select.OpenComponent<MudSelectItem<int?>>(171);
                    select.AddComponentParameter(172, "Value", year);
                    select.AddAttribute(173, "ChildContent", (RenderFragment)(option => option.AddContent(174, year)));
                    select.CloseComponent();
                }
            }));
            item.CloseComponent();
        }));
        grid.CloseComponent();

        grid.OpenComponent<MudItem>(176);
        grid.AddComponentParameter(177, "xs", 12);
        grid.AddComponentParameter(178, "sm", 6);
        grid.AddComponentParameter(179, "md", 8);
        grid.AddComponentParameter(180, "Class", "mt-2");
        grid.AddComponentParameter(181, "Style", "display:flex");
        grid.AddAttribute(182, "ChildContent", (RenderFragment)(row =>
        {
            // The start row holds an optional month or quarter picker followed by a hint that
            // shows the resulting start date.
            if (SelectedProduct.Period == ProductPeriodEnum.Monthly)
            {
                row.OpenComponent<MudItem>(183);
                row.AddComponentParameter(184, "xs", 12);
                row.AddComponentParameter(185, "sm", 6);
                row.AddComponentParameter(186, "md", 6);
                row.AddAttribute(187, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudSelect<int?>>(188);
                    item.AddComponentParameter(189, "Label", "Start Month");
                    item.AddComponentParameter(190, "ShrinkLabel", true);
                    item.AddComponentParameter(191, "Variant", Variant.Outlined);
                    item.AddComponentParameter(192, "Margin", Margin.Dense);
                    item.AddComponentParameter(193, "Required", true);
                    item.AddComponentParameter(194, "RequiredError", "Start Month is required!");
                    item.AddComponentParameter(195, "Value", SelectedStartMonth);
                    item.AddComponentParameter(196, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedStartMonth = value));
                    item.AddAttribute(197, "ChildContent", (RenderFragment)(select =>
                    {
                        foreach (var month in _months)
                        {
                            // When the start year is this year, months up to and including today's
                            // month count as past. In add mode they are left out; in edit mode
                            // they stay listed but cannot be picked. Example: in May, January to
                            // May are affected.
                            var isCurrentYear = SelectedStartYear == DateTime.Today.Year;
                            var isPast = month.Value <= DateTime.Today.Month;

                            if (isCurrentYear && AddMode && isPast)
                                continue;

                            select.OpenComponent<MudSelectItem<int?>>(198);
                            select.AddComponentParameter(199, "Disabled", isCurrentYear && isPast);
                            select.AddComponentParameter(200, "Value", month.Value);
                            select.AddAttribute(201, "ChildContent", (RenderFragment)(option => option.AddContent(202, month.Key)));
                            select.CloseComponent();
                        }
                    }));
                    item.CloseComponent();
                }));
                row.CloseComponent();
            }
            else if (SelectedProduct.Period == ProductPeriodEnum.Quarterly)
            {
                row.OpenComponent<MudItem>(203);
                row.AddComponentParameter(204, "xs", 12);
                row.AddComponentParameter(205, "sm", 6);
                row.AddComponentParameter(206, "md", 6);
                row.AddAttribute(207, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudSelect<int?>>(208);
                    item.AddComponentParameter(209, "Label", "Start Quarter");
                    item.AddComponentParameter(210, "ShrinkLabel", true);
                    item.AddComponentParameter(211, "Variant", Variant.Outlined);
                    item.AddComponentParameter(212, "Margin", Margin.Dense);
                    item.AddComponentParameter(213, "Required", true);
                    item.AddComponentParameter(214, "RequiredError", "Start Quarter is required!");
                    item.AddComponentParameter(215, "Value", SelectedStartQuarter);
                    item.AddComponentParameter(216, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedStartQuarter = value));
                    item.AddAttribute(217, "ChildContent", (RenderFragment)(select =>
                    {
                        foreach (var quarter in _quarters)
                        {
                            var isCurrentYear = SelectedStartYear == DateTime.Today.Year;
                            // With integer division, (Month + 2) / 3 is the current quarter: May
                            // gives 7 / 3 = 2, so Q1 and Q2 count as past and Q3 is the first open
                            // choice.
                            var isPast = quarter.Value <= (DateTime.Today.Month + 2) / 3;

                            if (isCurrentYear && AddMode && isPast)
                                continue;

                            select.OpenComponent<MudSelectItem<int?>>(218);
                            select.AddComponentParameter(219, "Disabled", isCurrentYear && isPast);
                            select.AddComponentParameter(220, "Value", quarter.Value);
                            select.AddAttribute(221, "ChildContent", (RenderFragment)(option => option.AddContent(222, quarter.Key)));
                            select.CloseComponent();
                        }
                    }));
                    item.CloseComponent();
                }));
                row.CloseComponent();
            }

            row.OpenComponent<MudItem>(223);
            row.AddComponentParameter(224, "xs", 12);
            row.AddComponentParameter(225, "sm", 6);
            row.AddComponentParameter(226, "md", 6);
            row.AddComponentParameter(227, "Style", "display:flex;align-items:center; margin-left:5px");
            row.AddAttribute(228, "ChildContent", (RenderFragment)(hint =>
            {
                // Until the year and, where the period needs it, the month or quarter are chosen,
                // only the generic hint shows and _selectedStartDate is left as it was.
                if (!SelectedStartYear.HasValue
                    || (SelectedProduct.Period == ProductPeriodEnum.Monthly && !SelectedStartMonth.HasValue)
                    || (SelectedProduct.Period == ProductPeriodEnum.Quarterly && !SelectedStartQuarter.HasValue))
                {
                    hint.OpenComponent<AlsalioText>(229);
                    hint.AddComponentParameter(230, "Typo", Typo.body2);
                    hint.AddAttribute(231, "ChildContent", (RenderFragment)(text => text.AddContent(232, "Product start date will depend on the period selected")));
                    hint.CloseComponent();
                    return;
                }

                // Side effect of rendering: the computed date is stored for OnUpdateProduct. A
                // null result, as when no period is chosen, keeps the previous date in the hint
                // text.
                var startDate = GetDate(SelectedProduct?.Period, true, SelectedStartYear, SelectedStartQuarter, SelectedStartMonth);
                if (startDate.HasValue)
                    _selectedStartDate = startDate.Value;

                hint.OpenComponent<AlsalioText>(233);
                hint.AddComponentParameter(234, "Typo", Typo.body2);
                hint.AddAttribute(235, "ChildContent", (RenderFragment)(text => text.AddContent(236, $"Product start date is set to {_selectedStartDate:yyyy-MM-dd} as selected period is {SelectedProduct?.Period}")));
                hint.CloseComponent();
            }));
            row.CloseComponent();
        }));
        grid.CloseComponent();

        grid.OpenComponent<MudItem>(238);
        grid.AddComponentParameter(239, "xs", 12);
        grid.AddComponentParameter(240, "sm", 6);
        grid.AddComponentParameter(241, "md", 4);
        grid.AddComponentParameter(242, "Class", "mt-2");
        grid.AddAttribute(243, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudSelect<int?>>(244);
            item.AddComponentParameter(245, "Label", "End Year");
            item.AddComponentParameter(246, "ShrinkLabel", true);
            item.AddComponentParameter(247, "Variant", Variant.Outlined);
            item.AddComponentParameter(248, "Margin", Margin.Dense);
            item.AddComponentParameter(249, "Required", true);
            item.AddComponentParameter(250, "RequiredError", "End Year is required!");
            item.AddComponentParameter(251, "Value", SelectedEndYear);
            item.AddComponentParameter(252, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedEndYear = value));
            item.AddAttribute(253, "ChildContent", (RenderFragment)(select =>
            {
                foreach (var year in _years)
                {
                    // Same current-year skip as the start list, so both lists offer the same
                    // years.
                    if (SelectedProduct?.Period is ProductPeriodEnum.Calendar or ProductPeriodEnum.Financial && year == DateTime.Today.Year)
                        continue;

                    select.OpenComponent<MudSelectItem<int?>>(254);
                    // End years before the chosen start year are disabled, and for Financial periods
                    // the start year itself is disabled too, since its 30 June precedes 1 July. When
                    // no start year has been chosen, the lifted comparisons are false and every year
                    // stays selectable.
                    select.AddComponentParameter(255, "Disabled", year < SelectedStartYear
                        || (SelectedProduct?.Period == ProductPeriodEnum.Financial && year == SelectedStartYear));
                    select.AddComponentParameter(256, "Value", year);
                    select.AddAttribute(257, "ChildContent", (RenderFragment)(option => option.AddContent(258, year)));
                    select.CloseComponent();
                }
            }));
            item.CloseComponent();
        }));
        grid.CloseComponent();

        grid.OpenComponent<MudItem>(260);
        grid.AddComponentParameter(261, "xs", 12);
        grid.AddComponentParameter(262, "sm", 6);
        grid.AddComponentParameter(263, "md", 8);
        grid.AddComponentParameter(264, "Class", "mt-2");
        grid.AddComponentParameter(265, "Style", "display:flex");
        grid.AddAttribute(266, "ChildContent", (RenderFragment)(row =>
        {
            // The end row mirrors the start row, with the extra rule that the end may not come
            // before the start in the same year.
            if (SelectedProduct.Period == ProductPeriodEnum.Monthly)
            {
                row.OpenComponent<MudItem>(267);
                row.AddComponentParameter(268, "xs", 12);
                row.AddComponentParameter(269, "sm", 6);
                row.AddComponentParameter(270, "md", 6);
                row.AddAttribute(271, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudSelect<int?>>(272);
                    item.AddComponentParameter(273, "Label", "End Month");
                    item.AddComponentParameter(274, "ShrinkLabel", true);
                    item.AddComponentParameter(275, "Variant", Variant.Outlined);
                    item.AddComponentParameter(276, "Margin", Margin.Dense);
                    item.AddComponentParameter(277, "Required", true);
                    item.AddComponentParameter(278, "RequiredError", "End Month is required!");
                    item.AddComponentParameter(279, "Value", SelectedEndMonth);
                    item.AddComponentParameter(280, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedEndMonth = value));
                    item.AddAttribute(281, "ChildContent", (RenderFragment)(select =>
                    {
                        foreach (var month in _months)
                        {
                            // Past months are judged against the end year, in the same way as in
                            // the start picker.
                            var isCurrentYear = SelectedEndYear == DateTime.Today.Year;
                            var isPast = month.Value <= DateTime.Today.Month;

                            if (isCurrentYear && AddMode && isPast)
                                continue;

                            // When start and end share a year, months before the start month are
                            // disabled. Example: a start of March 2027 makes January and February
                            // unselectable as end months in 2027. With no start month the lifted
                            // comparison is false, so this rule disables nothing.
                            var beforeStart = SelectedStartYear == SelectedEndYear && month.Value < SelectedStartMonth;

                            select.OpenComponent<MudSelectItem<int?>>(282);
                            select.AddComponentParameter(283, "Disabled", (isCurrentYear && isPast) || beforeStart);
                            select.AddComponentParameter(284, "Value", month.Value);
                            select.AddAttribute(285, "ChildContent", (RenderFragment)(option => option.AddContent(286, month.Key)));
                            select.CloseComponent();
                        }
                    }));
                    item.CloseComponent();
                }));
                row.CloseComponent();
            }
            else if (SelectedProduct.Period == ProductPeriodEnum.Quarterly)
            {
                row.OpenComponent<MudItem>(287);
                row.AddComponentParameter(288, "xs", 12);
                row.AddComponentParameter(289, "sm", 6);
                row.AddComponentParameter(290, "md", 6);
                row.AddAttribute(291, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudSelect<int?>>(292);
                    item.AddComponentParameter(293, "Label", "End Quarter");
                    item.AddComponentParameter(294, "ShrinkLabel", true);
                    item.AddComponentParameter(295, "Variant", Variant.Outlined);
                    item.AddComponentParameter(296, "Margin", Margin.Dense);
                    item.AddComponentParameter(297, "Required", true);
                    item.AddComponentParameter(298, "RequiredError", "End Quarter is required!");
                    item.AddComponentParameter(299, "Value", SelectedEndQuarter);
                    item.AddComponentParameter(300, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedEndQuarter = value));
                    item.AddAttribute(301, "ChildContent", (RenderFragment)(select =>
                    {
                        foreach (var quarter in _quarters)
                        {
                            var isCurrentYear = SelectedEndYear == DateTime.Today.Year;
                            var isPast = quarter.Value <= (DateTime.Today.Month + 2) / 3;

                            if (isCurrentYear && AddMode && isPast)
                                continue;

                            // Same-year rule for quarters: a start of Q3 disables Q1 and Q2 as end
                            // quarters in that year.
                            var beforeStart = SelectedStartYear == SelectedEndYear && quarter.Value < SelectedStartQuarter;

                            select.OpenComponent<MudSelectItem<int?>>(302);
                            select.AddComponentParameter(303, "Disabled", (isCurrentYear && isPast) || beforeStart);
                            select.AddComponentParameter(304, "Value", quarter.Value);
                            select.AddAttribute(305, "ChildContent", (RenderFragment)(option => option.AddContent(306, quarter.Key)));
                            select.CloseComponent();
                        }
                    }));
                    item.CloseComponent();
                }));
                row.CloseComponent();
            }

            row.OpenComponent<MudItem>(307);
            row.AddComponentParameter(308, "xs", 12);
            row.AddComponentParameter(309, "sm", 6);
            row.AddComponentParameter(310, "md", 6);
            row.AddComponentParameter(311, "Style", "display:flex;align-items:center; margin-left:5px");
            row.AddAttribute(312, "ChildContent", (RenderFragment)(hint =>
            {
                // The generic end hint shows until the end year and any needed month or quarter
                // are chosen, and _selectedEndDate keeps its previous value meanwhile.
                if (!SelectedEndYear.HasValue
                    || (SelectedProduct.Period == ProductPeriodEnum.Monthly && !SelectedEndMonth.HasValue)
                    || (SelectedProduct.Period == ProductPeriodEnum.Quarterly && !SelectedEndQuarter.HasValue))
                {
                    hint.OpenComponent<AlsalioText>(313);
                    hint.AddComponentParameter(314, "Typo", Typo.body2);
                    hint.AddAttribute(315, "ChildContent", (RenderFragment)(text => text.AddContent(316, "Product end date will depend on the period selected")));
                    hint.CloseComponent();
                    return;
                }

                // Stored for OnUpdateProduct in the same way as the start date; the hint then
                // shows the stored value.
                var endDate = GetDate(SelectedProduct.Period, false, SelectedEndYear, SelectedEndQuarter, SelectedEndMonth);
                if (endDate.HasValue)
                    _selectedEndDate = endDate.Value;

                hint.OpenComponent<AlsalioText>(317);
                hint.AddComponentParameter(318, "Typo", Typo.body2);
                hint.AddAttribute(319, "ChildContent", (RenderFragment)(text => text.AddContent(320, $"Product end date is set to {_selectedEndDate:yyyy-MM-dd} as selected period is {SelectedProduct.Period}")));
                hint.CloseComponent();
            }));
            row.CloseComponent();
        }));
        grid.CloseComponent();

        grid.OpenComponent<MudItem>(322);
        grid.AddComponentParameter(323, "xs", 12);
        grid.AddComponentParameter(324, "sm", 6);
        grid.AddComponentParameter(325, "md", 4);
        grid.AddComponentParameter(326, "Class", "mt-2");
        grid.AddAttribute(327, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudSelect<string>>(328);
            item.AddComponentParameter(329, "Label", "Unit");
            // Disabled for EC products because the SelectedMarket setter fixes their unit. The
            // option values are the exact strings stored in SelectedProduct.Unit.
            item.AddComponentParameter(330, "Disabled", IsEcProductType);
            item.AddComponentParameter(331, "ShrinkLabel", true);
            item.AddComponentParameter(332, "Variant", Variant.Outlined);
            item.AddComponentParameter(333, "Margin", Margin.Dense);
            item.AddComponentParameter(334, "Required", true);
            item.AddComponentParameter(335, "RequiredError", "Unit is required!");
            item.AddComponentParameter(336, "Value", SelectedProduct.Unit);
            item.AddComponentParameter(337, "ValueChanged", EventCallback.Factory.Create<string>(this, value => SelectedProduct.Unit = value));
            item.AddAttribute(338, "ChildContent", (RenderFragment)(select =>
            {
                select.OpenComponent<MudSelectItem<string>>(339);
                select.AddComponentParameter(340, "Value", "$/MWh");
                select.AddAttribute(341, "ChildContent", (RenderFragment)(option => option.AddContent(342, "Energy $/MWh")));
                select.CloseComponent();

                select.OpenComponent<MudSelectItem<string>>(344);
                select.AddComponentParameter(345, "Value", "$/Certificate");
                select.AddAttribute(346, "ChildContent", (RenderFragment)(option => option.AddContent(347, "EC $/Certificate")));
                select.CloseComponent();
            }));
            item.CloseComponent();
        }));
        grid.CloseComponent();

        grid.OpenComponent<MudItem>(349);
        grid.AddComponentParameter(350, "xs", 12);
        grid.AddComponentParameter(351, "sm", 6);
        grid.AddComponentParameter(352, "md", 4);
        grid.AddComponentParameter(353, "Class", "mt-2");
        grid.AddAttribute(354, "ChildContent", (RenderFragment)(item =>
        {
            // Available Start and Available End bind the day counts DaysToTradingStart and
            // DaysToTradingEnd, not dates.
            item.OpenComponent<MudNumericField<int?>>(355);
            item.AddComponentParameter(356, "Label", "Available Start");
            item.AddComponentParameter(357, "Variant", Variant.Outlined);
            item.AddComponentParameter(358, "Margin", Margin.Dense);
            item.AddComponentParameter(359, "Class", "mb-3");
            item.AddComponentParameter(360, "Required", true);
            item.AddComponentParameter(361, "RequiredError", "Days to open product is required!");
            item.AddComponentParameter(362, "Value", SelectedProduct.DaysToTradingStart);
            item.AddComponentParameter(363, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedProduct.DaysToTradingStart = value));
            item.CloseComponent();
        }));
        grid.CloseComponent();

        grid.OpenComponent<MudItem>(365);
        grid.AddComponentParameter(366, "xs", 12);
        grid.AddComponentParameter(367, "sm", 6);
        grid.AddComponentParameter(368, "md", 4);
        grid.AddComponentParameter(369, "Class", "mt-2");
        grid.AddAttribute(370, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudNumericField<int?>>(371);
            item.AddComponentParameter(372, "Label", "Available End");
            item.AddComponentParameter(373, "Variant", Variant.Outlined);
            item.AddComponentParameter(374, "Margin", Margin.Dense);
            item.AddComponentParameter(375, "Class", "mb-3");
            item.AddComponentParameter(376, "Required", true);
            item.AddComponentParameter(377, "RequiredError", "Days to close product is required!");
            item.AddComponentParameter(378, "Value", SelectedProduct.DaysToTradingEnd);
            item.AddComponentParameter(379, "ValueChanged", EventCallback.Factory.Create<int?>(this, value => SelectedProduct.DaysToTradingEnd = value));
            item.CloseComponent();
        }));
        grid.CloseComponent();

        grid.OpenComponent<MudItem>(381);
        grid.AddComponentParameter(382, "xs", 12);
        grid.AddComponentParameter(383, "sm", 12);
        grid.AddComponentParameter(384, "md", 12);
        grid.AddComponentParameter(385, "Class", "d-flex");
        grid.AddAttribute(386, "ChildContent", (RenderFragment)(item =>
        {
            // The checkbox value comes from IsSuspendProduct, which changes only inside the
            // debounced handler and not directly from the click.
            item.OpenComponent<MudCheckBox<bool>>(387);
            item.AddComponentParameter(388, "Disabled", false);
            item.AddComponentParameter(389, "Label", "Suspend Product");
            item.AddComponentParameter(390, "LabelPosition", LabelPosition.Start);
            item.AddComponentParameter(391, "Value", IsSuspendProduct);
            item.AddComponentParameter(392, "ValueChanged", EventCallback.Factory.Create<bool>(this, isSuspend => OnProductSuspendFlagChanged(isSuspend)));
            item.CloseComponent();

            // Shown after a completed product toggle until the next toggle, save, cancel or
            // product switch clears the flag.
            if (_suspendChangedOk)
            {
                item.OpenComponent<AlsalioAlert>(393);
                item.AddComponentParameter(394, "Severity", Severity.Success);
                item.AddComponentParameter(395, "Dense", true);
                item.AddAttribute(396, "ChildContent", (RenderFragment)(alert => alert.AddContent(397, "Suspend status changed successfully")));
                item.CloseComponent();
            }
        }));
        grid.CloseComponent();

        grid.OpenComponent<MudItem>(399);
        grid.AddComponentParameter(400, "xs", 12);
        grid.AddComponentParameter(401, "sm", 12);
        grid.AddComponentParameter(402, "md", 12);
        grid.AddComponentParameter(403, "Class", "d-flex mt-2 gap-3");
        grid.AddAttribute(404, "ChildContent", (RenderFragment)(item =>
        {
            // Cancel is offered only when editing an existing product.
            if (!AddMode)
            {
                item.OpenComponent<MudButton>(405);
                item.AddComponentParameter(406, "Color", Color.Secondary);
                item.AddComponentParameter(407, "Variant", Variant.Filled);
                item.AddComponentParameter(408, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnCancelClick));
                item.AddAttribute(409, "ChildContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudText>(410);
                    button.AddAttribute(411, "ChildContent", (RenderFragment)(text => text.AddContent(412, "Cancel")));
                    button.CloseComponent();
                }));
                item.CloseComponent();
            }

            // Save is disabled while any period is suspended. The button awaits OnUpdateProduct
            // and receives its bool result; the captured reference lets OnParametersSet and
            // OnCancelClick reset it.
            item.OpenComponent<AlsalioProcessButton>(413);
            item.AddComponentParameter(414, "Disabled", AnyProductPeriodsSuspended);
            item.AddComponentParameter(415, "ExceptionDetail", false);
            item.AddComponentParameter(416, "Text", "Save");
            item.AddComponentParameter(417, "Color", Color.Primary);
            item.AddComponentParameter(418, "OnClick", new Func<Task<bool>>(OnUpdateProduct));
            item.AddComponentParameter(419, "Success", "Saved successfully");
            item.AddComponentReferenceCapture(420, value => _saveButtonRef = (AlsalioProcessButton)value);
            item.CloseComponent();
        }));
        grid.CloseComponent();
    }

    /// <summary>
    /// Renders one outlined card per period, coloured by CalcColor. The foreach variable is new on
    /// each iteration, so each card's lambdas and suspend handler see their own period. Reusing the
    /// same sequence numbers on every loop pass is normal for Blazor.
    /// </summary>
    private void BuildProductPeriods(RenderTreeBuilder paper)
    {
        foreach (var period in SelectedProduct.ProductPeriods)
        {
            paper.OpenComponent<MudPaper>(426);
            paper.AddComponentParameter(427, "Elevation", 25);
            paper.AddComponentParameter(428, "MinHeight", "200px");
            paper.AddComponentParameter(429, "MinWidth", "200px");
            paper.AddComponentParameter(430, "Class", CalcColor(period) + " rounded-m pa-3");
            paper.AddComponentParameter(431, "Style", "text-align:center;");
            paper.AddComponentParameter(432, "Outlined", true);
            paper.AddAttribute(433, "ChildContent", (RenderFragment)(card =>
            {
                card.OpenComponent<MudStack>(434);
                card.AddComponentParameter(435, "Row", false);
                card.AddComponentParameter(436, "AlignItems", AlignItems.Start);
                card.AddComponentParameter(437, "Spacing", 1);
                card.AddAttribute(438, "ChildContent", (RenderFragment)(stack =>
                {
                    stack.OpenComponent<MudText>(439);
                    stack.AddComponentParameter(440, "Typo", Typo.h6);
                    stack.AddAttribute(441, "ChildContent", (RenderFragment)(text => text.AddContent(442, period.Code)));
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(444);
                    stack.AddComponentParameter(445, "Typo", Typo.body2);
                    stack.AddComponentParameter(446, "Class", "ma-0 pa-0");
                    // Period bounds use the dd MMM yyyy format, while the trading dates below use
                    // dd-MMM-yyyy.
                    stack.AddAttribute(447, "ChildContent", (RenderFragment)(text => text.AddContent(448, $"Period: {period.Period.FromDate:dd MMM yyyy} - {period.Period.ToDate:dd MMM yyyy}")));
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(450);
                    stack.AddComponentParameter(451, "Typo", Typo.body2);
                    stack.AddAttribute(452, "ChildContent", (RenderFragment)(text => text.AddContent(453, $"Opens: {period.FirstDateToTrade:dd-MMM-yyyy}")));
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(455);
                    stack.AddComponentParameter(456, "Typo", Typo.body2);
                    stack.AddAttribute(457, "ChildContent", (RenderFragment)(text => text.AddContent(458, $"Closes:{period.LastDateToTrade:dd-MMM-yyyy}")));
                    stack.CloseComponent();

                    stack.OpenComponent<MudText>(460);
                    stack.AddComponentParameter(461, "Typo", Typo.body2);
                    stack.AddAttribute(462, "ChildContent", (RenderFragment)(text => text.AddContent(463, $"Status:{period.Status}")));
                    stack.CloseComponent();

                    stack.OpenComponent<MudLink>(465);
                    stack.AddComponentParameter(466, "Href", "/Orgs/ProductPeriod/" + period.Code);
                    stack.AddAttribute(467, "ChildContent", (RenderFragment)(link =>
                    {
                        link.OpenComponent<MudText>(468);
                        link.AddComponentParameter(469, "Typo", Typo.h6);
                        // The latest closing price is shown in the current culture's currency
                        // format and links to the period page by code.
                        link.AddAttribute(470, "ChildContent", (RenderFragment)(text => text.AddContent(471, period.LatestClosingPrice.ToString("C"))));
                        link.CloseComponent();
                    }));
                    stack.CloseComponent();

                    stack.OpenComponent<MudCheckBox<bool>>(473);
                    // Closed periods cannot be suspended or resumed here. Any change goes straight
                    // to OnProductPeriodSuspendFlagChanged with this card's period.
                    stack.AddComponentParameter(474, "Disabled", period.Status == PPStatusEnum.Closed);
                    stack.AddComponentParameter(475, "Label", "Suspend");
                    stack.AddComponentParameter(476, "LabelPosition", LabelPosition.Start);
                    stack.AddComponentParameter(477, "Value", period.IsSuspended);
                    stack.AddComponentParameter(478, "ValueChanged", EventCallback.Factory.Create<bool>(this, isSuspend => OnProductPeriodSuspendFlagChanged(period, isSuspend)));
                    stack.CloseComponent();
                }));
                card.CloseComponent();
            }));
            paper.CloseComponent();
        }
    }
}
