/*
 * Renders a chip-style multi-select field whose options come from a caller-supplied FetchData
 * function and whose chosen values are two-way bound through SelectedValues and
 * SelectedValuesChanged. Key presses in the search field restart a 500 ms one-shot timer. When it
 * fires, FetchOptionListDataAsync loads a page of options and opens a popover. Checking an option,
 * pressing Enter, typing a separator key or leaving the field feeds
 * AddSelectedItemsIfNotExistAsync or RemoveSelectedItem. Those methods replace the selected-item
 * list through the SelectedItems setter, which keeps _selectedItems and _selectedValues in step
 * and raises the bound callback. Each change is then validated per item and as a whole list, and
 * SetErrorState turns the results into the red text under the field.
 */
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using MudBlazor;
using BraroLio.Portal.Controls;

namespace BraroLio.Portal.Client.Components.UI.AlsalioMultiSelect;

/// <summary>
/// T is the bound value type; options and chips wrap a T in an AlsalioMultiSelectItem with a
/// display Name, and Name is what the code uses to match options, chips and duplicates.
/// </summary>
[Authorize]
public class AlsalioMultiSelect<T> : ComponentBase
{
    /// <summary>
    /// Drives the popover's Open state, the overlay's visibility and the up/down arrow icon; change
    /// it only through ShowOrHideOptionList so the icon stays in step.
    /// </summary>
    public bool _isOptionListOpen;
    /// <summary>
    /// Replaced on every ordinary key press, so only the last key within 500 ms leads to a fetch.
    /// </summary>
    private Timer? _searchDebounceTimer;
    private bool _errorStatus = false;
    private string _searchText = string.Empty;
    /// <summary>
    /// ArrowDropDown while closed, ArrowDropUp while open, and empty when lookup is off, which
    /// hides the adornment.
    /// </summary>
    private string _searchIcon = Icons.Material.Filled.ArrowDropDown;
    private string _errorText = string.Empty;
    [Parameter] public bool AllowAddNewItems { get; set; } = false;
    [Parameter] public bool AllowLookup { get; set; } = true;
    [Parameter] public bool AllowSelectOptionsOnly { get; set; } = true;
    [Parameter] public bool HideChipsOnField { get; set; } = false;

    /// <summary>
    /// Define list of keycode for separators when user entering text.
    /// These keycode can be a single characters, word, another string codes which user wants to separate text value as new list items
    /// </summary>
    /// <remarks> Only effective if <see cref="AllowMultiSelect"/> is set true and <see cref="AllowSelectOptionsOnly"/> is set false</remarks> 
    [Parameter] public string[] SeparatorKeyCodes { get; set; } = [];
    [Parameter] public bool AllowMultiSelect { get; set; } = true;
    [Parameter] public bool ReadOnly { get; set; } = false;
    [Parameter] public bool IsDisabled { get; set; } = false;
    [Parameter] public string Label { get; set; }
    [Parameter] public string HelperText { get; set; }
    /// <summary>
    /// Passed to FetchData as the requested count and also used to cut down longer results; values
    /// below 1 become 10 at initialisation.
    /// </summary>
    [Parameter] public int PageSize { get; set; } = 10;

    /// <summary>
    /// Backing list rendered as chips; newest items are placed first.
    /// </summary>
    private List<AlsalioMultiSelectItem<T>> _selectedItems = new();

    /// <summary>
    /// Assigning a new list runs the sync to the bound values, while in-place changes such as Clear
    /// do not, which is why callers build fresh lists.
    /// </summary>
    private List<AlsalioMultiSelectItem<T>> SelectedItems
    {
        get => _selectedItems;
        set => HandleSetSelectedItems(value);
    }

    /// <summary>
    /// Two-way bound values; the component also writes this property itself in SetSelectedValue.
    /// </summary>
    [Parameter] public List<T> SelectedValues { get; set; } = [];

    /// <summary>
    /// The list reference last synced, so HandleSetSelectedValues can skip work when the parent
    /// passes back the same list.
    /// </summary>
    private List<T> _selectedValues = [];
    /// <summary>
    /// Current options in the popover; each entry's IsSelected flag mirrors whether a chip with the
    /// same Name exists.
    /// </summary>
    private List<AlsalioMultiSelectItem<T>> ItemList { get; set; } = [];
    [Parameter] public MudTextField<string>? ReferenceText { get; set; }
    /// <summary>
    /// Turns typed text into a T; needed whenever free text is accepted, and a null result makes
    /// the callers throw.
    /// </summary>
    [Parameter] public Func<string, Task<T>> CastItem { get; set; }
    /// <summary>
    /// Supplies the chip Name for values that arrive from the parent without a wrapper.
    /// </summary>
    [Parameter] public Func<T, string> ItemToString { get; set; }
    /// <summary>
    /// Receives the current search text and PageSize, and returns the option page.
    /// </summary>
    [Parameter] public Func<string?, int, Task<List<AlsalioMultiSelectItem<T>>>> FetchData { get; set; }
    [Parameter] public EventCallback<List<T>> SelectedValuesChanged { get; set; }
    /// <summary>
    /// Property name handed to ValidateValue; ValidateSelectedList throws when ValidateValue is set
    /// and this is empty.
    /// </summary>
    [Parameter] public string For { get; set; } = string.Empty;
    [Parameter] public EventCallback OnSelectedValueChanged { get; set; }
    /// <summary>
    /// Runs on the item value before ItemStringValidator; see ValidateItem for the order.
    /// </summary>
    [Parameter] public AbstractValidator<T>? ItemValidator { get; set; }

    /// <summary>
    /// Validate as string object if list item is string
    /// </summary>
    [Parameter]
    public AbstractValidator<string>? ItemStringValidator { set; get; }

    /// <summary>
    /// Validate the value of Field which is binded with
    /// </summary>
    /// <remarks> For the validation of accepting new value and list has at least one item</remarks> 
    [Parameter]
    public Func<string?, Task<IEnumerable<string>?>>? ValidateValue { get; set; }

    /// <summary>
    /// Used as the first option list when non-empty; the list object itself is assigned, not
    /// copied.
    /// </summary>
    [Parameter]
    public List<AlsalioMultiSelectItem<T>> InitialItemList { get; set; } = new();

    /// <summary>
    /// Raised after every checkbox change, even when the option could not be matched by Name.
    /// </summary>
    [Parameter]
    public Func<AlsalioMultiSelectItem<T>, bool, Task>? CallBackOnItemSelectionChange { get; set; }
    [Parameter] public bool ShowAdditionalInfo { get; set; } = false;

    /// <summary>
    /// Read by ToggleMenu to filter mouse buttons, and a MouseOver setting keeps the click-away
    /// overlay hidden.
    /// </summary>
    [Parameter]
    [Category(CategoryTypes.FormComponent.Behavior)]
    public MouseEvent ActivationEvent { get; set; } = MouseEvent.LeftClick;

    /// <summary>
    /// Normalises parameters once before the first render.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        // With lookup off, no option list can be shown, so typed text must be accepted as new
        // items and the adornment icon is removed.
        if (!AllowLookup)
        {
            AllowSelectOptionsOnly = false;
            _searchIcon = string.Empty;
        }

        if (PageSize < 1)
        {
            PageSize = 10;
        }

        // An empty InitialItemList leaves ItemList empty, so nothing pops up until the first
        // fetch.
        if (InitialItemList.Count > 0)
        {
            ItemList = InitialItemList;
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Runs on every parameter update; pushing SelectedValues through HandleSetSelectedValues
    /// rebuilds the chips when the parent sends a different list.
    /// </summary>
    protected override Task OnParametersSetAsync()
    {
        HandleSetSelectedValues(SelectedValues);

        return base.OnParametersSetAsync();
    }

    /// <summary>
    /// Typed text is committed on blur only while the option list is closed; with the list open,
    /// the text stays as the filter.
    /// </summary>
    private async Task OnSearchTextBlur()
    {
        if (_isOptionListOpen == false)
        {
            if (string.IsNullOrEmpty(_searchText?.Trim()) == false)
            {
                await AddTextInputItemsOnAction();
            }
        }
    }

    /// <summary>
    /// Enter and NumpadEnter commit the text, Escape clears and closes an open list, and any other
    /// key schedules a lookup and checks for separators.
    /// </summary>
    private async Task OnSearchTextKeyUp(KeyboardEventArgs args)
    {
        if (args.Code == "Enter" || args.Code == "NumpadEnter")
        {
            if (string.IsNullOrEmpty(_searchText?.Trim()) == false)
            {
                await AddTextInputItemsOnAction();
            }
        }
        else if (args.Code == "Escape")
        {
            if (_isOptionListOpen)
            {
                ClearSearchText();
                ShowOrHideOptionList(false);
            }
        }
        else
        {
            if (AllowLookup)
            {
                // Disposing the previous timer cancels its pending fetch; the new one fires once,
                // because its period is infinite. InvokeAsync runs the fetch on the renderer's
                // context.
                _searchDebounceTimer?.Dispose();
                _searchDebounceTimer = new Timer(async state => await InvokeAsync(FetchOptionListDataAsync), null,
                    TimeSpan.FromMilliseconds(500), Timeout.InfiniteTimeSpan);
            }

            // The field binds immediately, so the text already holds the separator. With
            // SeparatorKeyCodes [","] and input "red,", the text becomes "red", is cast,
            // validated, and added as a chip.
            if (AllowMultiSelect && !AllowSelectOptionsOnly && SeparatorKeyCodes.Contains(args.Key))
            {
                // Remove text input added from any keycodes which uses for separating text values
                _searchText = _searchText?.Replace(args.Key, string.Empty)?.Trim() ?? string.Empty;

                // Add new item, if the text is not empty or null
                if (!string.IsNullOrEmpty(_searchText))
                {
                    T newItem = await CastItem?.Invoke(_searchText)!;
                    if (newItem != null)
                    {
                        var input = new AlsalioMultiSelectItem<T>
                        {
                            Item = newItem, Name = _searchText
                        };

                        // Here an invalid item is not added and the text stays in the field,
                        // unlike AddSelectedItemsIfNotExistAsync, which adds invalid items with a
                        // flag.
                        var validationResult = ValidateItem(input);
                        if (validationResult.IsValid)
                        {
                            await AddSelectedItemsIfNotExistAsync(input);
                            ClearSearchText();
                        }
                    }
                    else
                    {
                        throw new InvalidOperationException(
                            "AlsalioMultiSelect.CastItem does not returned an valid object");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Commits the typed text in one of two modes: free text is cast into a new item, while
    /// options-only mode can only pick an existing option whose Name matches, ignoring case.
    /// </summary>
    private async Task AddTextInputItemsOnAction()
    {
        if (!AllowSelectOptionsOnly)
        {
            if (CastItem != null)
            {
                // Closes the list first, so a later blur commits text again instead of leaving it
                // as a filter.
                ShowOrHideOptionList(false);
                if (!AllowMultiSelect)
                {
                    // In single-select mode the earlier chip is dropped, so the new item replaces
                    // it instead of adding to it.
                    if (SelectedItems != null && SelectedItems.Count > 0)
                    {
                        // Only first item
                        SelectedItems.Clear();
                    }
                }
                
                var newItem = await CastItem.Invoke(_searchText);
                if (newItem != null)
                {
                    await AddSelectedItemsIfNotExistAsync(new AlsalioMultiSelectItem<T>
                    {
                        Item = newItem, Name = _searchText
                    });
                    ClearSearchText();
                }
                else
                {
                    throw new InvalidOperationException(
                        "AlsalioMultiSelect.CastItem does not returned an valid object");
                }
            }
            else
            {
                throw new InvalidOperationException(
                    "Multiselect is configured incorrectly, missing the function 'CastItem'");
            }
        }
        else
        {
            // Find the item with searched text
            var foundItem = ItemList.FirstOrDefault(it =>
                string.Equals(it.Name, _searchText, StringComparison.CurrentCultureIgnoreCase));
            // An unmatched text is simply discarded in options-only mode; no error is shown.
            if (foundItem != null)
            {
                await AddSelectedItemsIfNotExistAsync(foundItem);
            }

            ClearSearchText();
        }
    }

    /// <summary>
    /// Opening goes through a fetch so the list matches the current text; closing needs no data.
    /// </summary>
    private async Task OnAdornmentClick()
    {
        if (_isOptionListOpen)
        {
            ShowOrHideOptionList(false);
        }
        else
        {
            await FetchOptionListDataAsync();
        }
    }

    /// <summary>
    /// Loads a page of options for the current text, marks those already chosen, and opens the
    /// popover when there is anything to show.
    /// </summary>
    private async Task FetchOptionListDataAsync()
    {
        ItemList = await FetchData.Invoke(_searchText, PageSize);
        if (ItemList.Count > 0)
        {
            // Marks options by exact Name match with a chip. With chips "A" and "C" and options A,
            // B, C, the options A and C come back checked.
            var selectedList = SelectedItems
                .Select(selectedItem => ItemList.FirstOrDefault(x => x.Name == selectedItem.Name))
                .Where(item => item != null)
                .ToList();

            foreach (var item in selectedList)
            {
                if (item != null)
                {
                    ItemList[ItemList.IndexOf(item)].IsSelected = true;
                }
            }

            // Guards against a FetchData that returns more than asked: with PageSize 10 and 12
            // results, only the first 10 are kept.
            if (ItemList.Count > PageSize)
            {
                ItemList = ItemList.Take(PageSize).ToList();
            }

            if (ItemList.Count > 0)
            {
                ShowOrHideOptionList(true);
            }
        }
        else if (AllowAddNewItems)
        {
            // A single option is built from the typed text and flagged IsNew, which the option row
            // labels as new.
            var newItemValue = await CastItem?.Invoke(_searchText)! ??
                               throw new Exception("CastItem property must be set when AllowNewItems = true");
            ItemList =
            [
                new AlsalioMultiSelectItem<T>
                {
                    Item = newItemValue, Name = _searchText, IsNew = true
                }
            ];
            ShowOrHideOptionList(true);
        }

        // The fetch often runs from the debounce timer rather than a UI event, so no render would
        // follow without this call.
        StateHasChanged();
    }

    /// <summary>
    /// Checkbox handler: the option's flag is updated first so the checkbox reflects the new state,
    /// then the chip is added or removed by Name.
    /// </summary>
    private async Task OnOptionSelectionChanged(AlsalioMultiSelectItem<T> listItem, bool status)
    {
        // Find the item
        var itemFound = ItemList.FirstOrDefault(it => it.Name == listItem.Name);
        if (itemFound != null)
        {
            ItemList[ItemList.IndexOf(itemFound)].IsSelected = status;

            if (itemFound.IsSelected)
            {
                await AddSelectedItemsIfNotExistAsync(itemFound);
            }
            else
            {
                RemoveSelectedItem(itemFound.Name);
            }

            // Clears the filter after a pick, but no new fetch follows, so the list keeps its
            // current options.
            _searchText = string.Empty;
        }

        if (CallBackOnItemSelectionChange != null)
        {
            await CallBackOnItemSelectionChange.Invoke(listItem, status);
        }
    }

    /// <summary>
    /// Wired to the close button in the option list header; it also drops the filter text.
    /// </summary>
    private void ClosePopover()
    {
        ShowOrHideOptionList(false);
        _searchText = string.Empty;
    }

    /// <summary>
    /// An empty result counts as valid, so chips that failed item validation still keep their
    /// messages shown.
    /// </summary>
    public void ResetValidation()
    {
        SetErrorState(new ValidationResult());
    }

    /// <summary>
    /// Runs the list-level check and shows its errors; only ValidateValue is consulted, not the
    /// per-item validators.
    /// </summary>
    public void TriggerValidate()
    {
        SetErrorState(ValidateSelectedList().GetAwaiter().GetResult());
    }

    /// <summary>
    /// Does nothing when read-only, when there are no chips, or when no chip has exactly this Name;
    /// otherwise only the first match is removed.
    /// </summary>
    public void RemoveSelectedItem(string name)
    {
        if (ReadOnly)
        {
            return;
        }

        if (SelectedItems.Count == 0)
        {
            return;
        }

        var item = SelectedItems.FirstOrDefault(it => it.Name == name);
        if (item != null)
        {
            // Unchecks the matching option so the open list agrees with the chips.
            SetIsSelectedStatus(item, false);
            SelectedItems.RemoveAt(SelectedItems.IndexOf(item));
            // Rebuild the list to refresh the list
            SelectedItems = new List<AlsalioMultiSelectItem<T>>().Concat(SelectedItems).ToList();
            // Started without waiting; the error text updates when ValidateValue finishes.
            _ = ValidateAndSetErrorStateAsync();
        }
    }

    private async Task ValidateAndSetErrorStateAsync()
    {
        SetErrorState(await ValidateSelectedList());
    }

    /// <summary>
    /// Adds one chip unless it is read-only, empty, or a duplicate by Name ignoring case. Selected
    /// ["b"] plus "A" gives ["A", "b"], and a later "a" is ignored.
    /// </summary>
    private async Task AddSelectedItemsIfNotExistAsync(AlsalioMultiSelectItem<T> listItem)
    {
        if (ReadOnly)
        {
            return;
        }

        if (listItem == null || listItem.Item == null)
        {
            return;
        }

        // True when no selected item shares the Name.
        var isNewItem = SelectedItems.All(it => !string.Equals(it.Name, listItem.Name, StringComparison.CurrentCultureIgnoreCase));
        if (isNewItem)
        {
            // Validate the item
            var validationResult = ValidateItem(listItem);
            // An item that fails validation is still added but marked invalid, and its messages
            // are joined with line breaks, so the chip turns red with a tooltip.
            if (!validationResult.IsValid)
            {
                listItem.IsValid = false;
                listItem.ValidationMessage = string.Join("\n", validationResult.Errors.Select(x => x.ErrorMessage));
            }

            SetIsSelectedStatus(listItem, true);
            // Prepends the item and assigns a new list, so the setter pushes the values to the
            // parent.
            SelectedItems = new List<AlsalioMultiSelectItem<T>>()
                .Concat([listItem])
                .Concat(SelectedItems)
                .ToList();

            SetErrorState(await ValidateSelectedList());

            // Raised only when a chip was actually added.
            await OnSelectedValueChanged.InvokeAsync();
        }
    }

    /// <summary>
    /// List-level errors take precedence. When the list check passes, the messages of invalid chips
    /// are shown instead. Two invalid chips with messages "x" and "y" give the text "x\ny".
    /// </summary>
    private void SetErrorState(ValidationResult validationResult)
    {
        _errorText = "";
        List<string> errorList;

        if (!validationResult.IsValid)
        {
            errorList = validationResult.Errors.Select(x => x.ErrorMessage).ToList();
        }
        else
        {
            errorList = SelectedItems?.Where(it => !it.IsValid)
                .Select(itm => itm.ValidationMessage)
                .ToList() ?? [];
        }


        if (errorList.Count > 0)
        {
            _errorStatus = true;
            _errorText = string.Join("\n", errorList);
        }
        else
        {
            _errorStatus = false;
            _errorText = string.Empty;
        }

        StateHasChanged();
    }

    /// <summary>
    /// ItemValidator checks the value first and its failure is returned at once. Otherwise
    /// ItemStringValidator checks the Name, and its result replaces the first one. With neither
    /// set, the result is valid.
    /// </summary>
    private ValidationResult ValidateItem(AlsalioMultiSelectItem<T> listItem)
    {
        ValidationResult? validationResult = new();

        if (listItem.Item != null && ItemValidator != null)
        {
            validationResult = ItemValidator.Validate(listItem.Item);
        }

        if (validationResult != null && !validationResult.IsValid)
        {
            return validationResult;
        }

        if (ItemStringValidator != null)
        {
            validationResult = ItemStringValidator?.Validate(listItem.Name);
        }

        return validationResult ?? new ValidationResult();
    }

    /// <summary>
    /// Asks the parent's ValidateValue about the property named by For. When several messages come
    /// back, the result holds one failure with only the first, so ["Required", "Too many"] shows
    /// "Required".
    /// </summary>
    private async Task<ValidationResult> ValidateSelectedList()
    {
        if (ValidateValue == null)
        {
            return new ValidationResult();
        }

        if (string.IsNullOrEmpty(For))
        {
            throw new InvalidOperationException(
                "Property name is required to be set to the parameter 'For' from the parent if the fluent validation is in used ");
        }

        var check = await ValidateValue(For);
        var validateValue = (check as string[]) ?? check!.ToArray();

        if (validateValue.ToList().Count > 0)
        {
            return new ValidationResult(new List<ValidationFailure>
            {
                new()
                {
                    ErrorMessage = validateValue.FirstOrDefault()
                }
            });
        }

        return new ValidationResult();
    }

    /// <summary>
    /// Matches by exact Name and leaves ItemList untouched when the item is not among the current
    /// options.
    /// </summary>
    private void SetIsSelectedStatus(AlsalioMultiSelectItem<T> listItem, bool status)
    {
        // Find the item
        var itemFound = ItemList.FirstOrDefault(it => it.Name == listItem.Name);
        if (itemFound != null)
        {
            ItemList[ItemList.IndexOf(itemFound)].IsSelected = status;
        }
    }

    /// <summary>
    /// Keeps the open flag and the adornment icon together; with lookup off, the icon stays empty.
    /// </summary>
    private void ShowOrHideOptionList(bool show = true)
    {
        _isOptionListOpen = show;
        _searchIcon = AllowLookup
            ? _isOptionListOpen ? Icons.Material.Filled.ArrowDropUp : Icons.Material.Filled.ArrowDropDown
            : string.Empty;
    }

    /// <summary>
    /// Click handler of the overlay behind the popover. It is ignored when disabled, and while
    /// closed it is ignored for a button other than the configured one: 0 for left, 2 for right.
    /// </summary>
    public void ToggleMenu(MouseEventArgs args)
    {
        if (IsDisabled)
        {
            return;
        }

        if (ActivationEvent == MouseEvent.LeftClick && args.Button != 0 && !_isOptionListOpen)
            return;
        if (ActivationEvent == MouseEvent.RightClick && args.Button != 2 && !_isOptionListOpen)
            return;
        if (ActivationEvent == MouseEvent.LeftClick && args.OffsetX < 100)
            return;
        if (_isOptionListOpen)
        {
            ShowOrHideOptionList(false);
        }
        else
        {
            ShowOrHideOptionList(true);
        }
    }

    private void ClearSearchText()
    {
        _searchText = string.Empty;
    }

    /// <summary>
    /// Pushes item changes to the bound values. The same list reference is a no-op and null becomes
    /// an empty list. The values are resent when the count differs from the last known values or
    /// the item/value comparison reports a mismatch.
    /// </summary>
    private void HandleSetSelectedItems(List<AlsalioMultiSelectItem<T>>? value)
    {
        if (ReferenceEquals(_selectedItems, value))
            return;

        var originalCount = _selectedValues?.Count ?? 0;
        _selectedItems = value ?? [];
        if (_selectedItems.Count != originalCount || _selectedItems.Any(
                it => _selectedValues?.Any(v => !v!.Equals(it.Item)) == true))
        {
            var outVal = _selectedItems.Select(it => it.Item).ToList();
            SetSelectedValue(outVal);
        }
    }

    /// <summary>
    /// Updates the bound property locally, then lets HandleSetSelectedValues decide whether to
    /// raise SelectedValuesChanged.
    /// </summary>
    private void SetSelectedValue(List<T>? value)
    {
        SelectedValues = value ?? [];
        HandleSetSelectedValues(value);
    }

    /// <summary>
    /// Sync from values to chips. When the count differs, the values came from the parent, so the
    /// chips are rebuilt through ItemToString and no event is raised. Example: an add goes from 2
    /// chips to 3, and SetSelectedValue then passes 3 values against 3 chips, so the counts match
    /// and SelectedValuesChanged fires.
    /// </summary>
    private void HandleSetSelectedValues(List<T>? value)
    {
        if (value is null)
            return;

        var setValuesChanged = true;
        if (ReferenceEquals(_selectedValues, value))
            return;

        _selectedValues = value;
        if (_selectedValues != null)
        {
            if (_selectedItems.Count != _selectedValues.Count)
            {
                _selectedItems = _selectedValues.Select(x => new AlsalioMultiSelectItem<T>
                {
                    Name = GetItemStringIdentifier(x),
                    Item = x
                }).ToList();
                setValuesChanged = false;
            }
        }
        else
        {
            _selectedItems.Clear();
            setValuesChanged = false;
        }

        if (setValuesChanged)
        {
            SelectedValuesChanged.InvokeAsync(value);
        }
    }

    /// <summary>
    /// Throws instead of inventing a Name, since Name is the key for matching and duplicate checks.
    /// </summary>
    private string GetItemStringIdentifier(T item)
    {
        if (ItemToString == null)
        {
            throw new InvalidOperationException(
                "AlsalioMultiSelect requires the valid method for 'ItemToString' when the two way binding is in action");
        }

        return ItemToString(item);
    }

    /// <summary>
    /// Sequence numbers must stay fixed per source position for Blazor's diffing; keep them unique
    /// and unchanged when editing these builders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Color", _errorStatus ? Color.Error : Color.Default);
        builder.AddComponentParameter(2, "Typo", Typo.caption);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(labelBuilder => labelBuilder.AddContent(4, Label)));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(5);
        builder.AddComponentParameter(6, "Elevation", 0);
        builder.AddComponentParameter(7, "Class", HideChipsOnField ? "" : "mb-3");
        builder.AddComponentParameter(8, "Style", "width:100%; background-color:transparent !important;");
        builder.AddComponentParameter(9, "ChildContent", (RenderFragment)RenderFieldContainer);
        builder.CloseComponent();
    }

    /// <summary>
    /// The outer div and the paper get error classes while _errorStatus is set, and the message
    /// text is rendered below them.
    /// </summary>
    private void RenderFieldContainer(RenderTreeBuilder builder)
    {
        builder.OpenElement(10, "div");
        builder.AddAttribute(11, "class", _errorStatus ? "error" : "");
        builder.OpenComponent<MudPaper>(12);
        builder.AddComponentParameter(13, "Elevation", 0);
        builder.AddComponentParameter(14, "Outlined", !HideChipsOnField);
        builder.AddComponentParameter(15, "Class", _errorStatus ? "errorField" : "");
        builder.AddComponentParameter(16, "Style", "background-color:transparent !important");
        builder.AddComponentParameter(17, "ChildContent", (RenderFragment)(paperBuilder =>
        {
            paperBuilder.OpenComponent<MudGrid>(18);
            paperBuilder.AddComponentParameter(19, "Spacing", 0);
            paperBuilder.AddComponentParameter(20, "Justify", Justify.FlexStart);
            paperBuilder.AddComponentParameter(21, "ChildContent", (RenderFragment)RenderFieldGrid);
            paperBuilder.CloseComponent();
        }));
        builder.CloseComponent();
        builder.CloseElement();

        builder.OpenElement(22, "div");
        builder.AddAttribute(23, "class", "errorText");
        builder.OpenComponent<MudText>(24);
        builder.AddComponentParameter(25, "Color", Color.Error);
        builder.AddComponentParameter(26, "Class", "errorText");
        builder.AddComponentParameter(27, "Typo", Typo.body2);
        builder.AddComponentParameter(28, "ChildContent", (RenderFragment)(textBuilder => textBuilder.AddContent(29, _errorText)));
        builder.CloseComponent();
        builder.CloseElement();
    }

    /// <summary>
    /// Chips use a Virtualize over SelectedItems, and the popover and overlay are added only when
    /// the field is editable, lookup is on and options exist.
    /// </summary>
    private void RenderFieldGrid(RenderTreeBuilder builder)
    {
        if (SelectedItems.Count > 0 && !HideChipsOnField)
        {
            builder.OpenComponent<MudItem>(30);
            builder.AddComponentParameter(31, "ChildContent", (RenderFragment)(itemBuilder =>
            {
                itemBuilder.OpenComponent<MudChipSet<string>>(32);
                itemBuilder.AddComponentParameter(33, "ChildContent", (RenderFragment)(chipSetBuilder =>
                {
                    chipSetBuilder.OpenComponent<Virtualize<AlsalioMultiSelectItem<T>>>(34);
                    chipSetBuilder.AddComponentParameter(35, "Items", SelectedItems);
                    chipSetBuilder.AddComponentParameter(36, "ChildContent", (RenderFragment<AlsalioMultiSelectItem<T>>)RenderSelectedChip);
                    chipSetBuilder.CloseComponent();
                }));
                itemBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        builder.OpenComponent<MudItem>(37);
        builder.AddComponentParameter(38, "Class", "col-md-auto");
        builder.AddComponentParameter(39, "Style", "flex: 1 0 0; margin-right:20px");
        builder.AddComponentParameter(40, "ChildContent", (RenderFragment)RenderSearchField);
        builder.CloseComponent();

        if (!ReadOnly && AllowLookup && ItemList.Count > 0)
        {
            builder.OpenComponent<MudPopover>(41);
            builder.AddComponentParameter(42, "Open", _isOptionListOpen);
            builder.AddComponentParameter(43, "AnchorOrigin", Origin.BottomCenter);
            builder.AddComponentParameter(44, "TransformOrigin", Origin.TopCenter);
            builder.AddComponentParameter(45, "Elevation", 0);
            builder.AddComponentParameter(46, "Style", HideChipsOnField ? "margin-top:-2px" : "");
            builder.AddComponentParameter(47, "RelativeWidth", !HideChipsOnField);
            builder.AddComponentParameter(48, "ChildContent", (RenderFragment)RenderOptionList);
            builder.CloseComponent();

            builder.OpenComponent<MudOverlay>(49);
            // Clicking this transparent layer outside the list routes to ToggleMenu, which closes
            // an open list.
            builder.AddComponentParameter(50, "Visible", _isOptionListOpen && ActivationEvent != MouseEvent.MouseOver);
            builder.AddComponentParameter(51, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMenu));
            builder.AddComponentParameter(52, "LockScroll", false);
            builder.CloseComponent();
        }
    }

    /// <summary>
    /// Invalid items get a red chip and a tooltip with their message; read-only chips have no close
    /// action, while others remove themselves by Name on close.
    /// </summary>
    private RenderFragment RenderSelectedChip(AlsalioMultiSelectItem<T> item) => builder =>
    {
        builder.OpenComponent<MudTooltip>(53);
        builder.AddComponentParameter(54, "Text", item.IsValid ? string.Empty : item.ValidationMessage);
        builder.AddComponentParameter(55, "Color", item.IsValid ? Color.Primary : Color.Error);
        builder.AddComponentParameter(56, "ChildContent", (RenderFragment)(tooltipBuilder =>
        {
            if (ReadOnly)
            {
                tooltipBuilder.OpenComponent<MudChip<string>>(57);
                tooltipBuilder.AddComponentParameter(58, "Class", "mt-3");
                tooltipBuilder.AddComponentParameter(59, "Color", item.IsValid ? Color.Default : Color.Error);
                tooltipBuilder.AddComponentParameter(60, "Text", item.Name);
                tooltipBuilder.CloseComponent();
            }
            else
            {
                tooltipBuilder.OpenComponent<MudChip<string>>(61);
                tooltipBuilder.AddComponentParameter(62, "Class", "mt-3");
                tooltipBuilder.AddComponentParameter(63, "Color", item.IsValid ? Color.Default : Color.Error);
                tooltipBuilder.AddComponentParameter(64, "OnClose",
                    EventCallback.Factory.Create<MudChip<string>>(this, () => RemoveSelectedItem(item.Name)));
                tooltipBuilder.AddComponentParameter(65, "Text", item.Name);
                tooltipBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    };

    /// <summary>
    /// Immediate binding updates _searchText on every keystroke, which OnSearchTextKeyUp and the
    /// debounce fetch read. The autocomplete value is a fresh unique string on every render.
    /// </summary>
    private void RenderSearchField(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(66);
        builder.AddComponentParameter(67, "autocomplete", "mud-disabled-" + Guid.NewGuid());
        builder.AddComponentParameter(68, "Class", "ms-2 me-2 mt-0 " + (HideChipsOnField ? "" : "mb-3"));
        builder.AddComponentParameter(69, "Immediate", true);
        builder.AddComponentParameter(70, "FullWidth", true);
        builder.AddComponentParameter(71, "Margin", Margin.Dense);
        builder.AddComponentParameter(72, "Underline", false);
        builder.AddComponentParameter(73, "Variant", HideChipsOnField ? Variant.Outlined : Variant.Text);
        builder.AddComponentParameter(74, "Adornment", Adornment.End);
        builder.AddComponentParameter(75, "AdornmentIcon", _searchIcon);
        builder.AddComponentParameter(76, "OnKeyUp", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnSearchTextKeyUp));
        builder.AddComponentParameter(77, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAdornmentClick));
        builder.AddComponentParameter(78, "ReadOnly", ReadOnly);
        builder.AddComponentParameter(79, "OnBlur", EventCallback.Factory.Create<FocusEventArgs>(this, OnSearchTextBlur));
        builder.AddComponentParameter(80, "Value", _searchText);
        builder.AddComponentParameter(81, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchText = value));
        // Exposes the inner text field to the parent through the ReferenceText parameter.
        builder.AddComponentReferenceCapture(82, reference => ReferenceText = (MudTextField<string>)reference);
        builder.CloseComponent();
    }

    /// <summary>
    /// Holds a sticky header plus a virtualized list of ItemList entries; it is narrower when chips
    /// are hidden.
    /// </summary>
    private void RenderOptionList(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(83);
        builder.AddComponentParameter(84, "MinWidth", HideChipsOnField ? "330px" : "400px");
        builder.AddComponentParameter(85, "MaxHeight", "700px");
        builder.AddComponentParameter(86, "ChildContent", (RenderFragment)(paperBuilder =>
        {
            if (ItemList.Count > 0)
            {
                paperBuilder.OpenComponent<MudList<AlsalioMultiSelectItem<T>>>(87);
                paperBuilder.AddComponentParameter(89, "ChildContent", (RenderFragment)(listBuilder =>
                {
                    listBuilder.OpenComponent<MudListSubheader>(90);
                    listBuilder.AddComponentParameter(91, "ChildContent", (RenderFragment)RenderOptionListHeader);
                    listBuilder.CloseComponent();

                    listBuilder.OpenComponent<Virtualize<AlsalioMultiSelectItem<T>>>(92);
                    listBuilder.AddComponentParameter(93, "Items", ItemList);
                    listBuilder.AddComponentParameter(94, "ChildContent", (RenderFragment<AlsalioMultiSelectItem<T>>)RenderOptionItem);
                    listBuilder.CloseComponent();
                }));
                paperBuilder.CloseComponent();
            }
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Header showing the current filter text and a close button that calls ClosePopover.
    /// </summary>
    private void RenderOptionListHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(95);
        builder.AddComponentParameter(96, "ChildContent", (RenderFragment)(gridBuilder =>
        {
            gridBuilder.OpenComponent<MudItem>(97);
            gridBuilder.AddComponentParameter(98, "sm", 10);
            gridBuilder.AddComponentParameter(99, "ChildContent", (RenderFragment)(filterBuilder =>
            {
                filterBuilder.AddMarkupContent(100, "Filter: ");
                filterBuilder.AddContent(101, _searchText);
            }));
            gridBuilder.CloseComponent();

            gridBuilder.OpenComponent<MudItem>(102);
            gridBuilder.AddComponentParameter(103, "sm", 2);
            gridBuilder.AddComponentParameter(104, "Class", "d-flex justify-end");
            gridBuilder.AddComponentParameter(105, "ChildContent", (RenderFragment)(buttonBuilder =>
            {
                buttonBuilder.OpenComponent<MudIconButton>(106);
                buttonBuilder.AddComponentParameter(107, "Size", Size.Small);
                buttonBuilder.AddComponentParameter(108, "Icon", Icons.Material.Filled.Close);
                buttonBuilder.AddComponentParameter(109, "aria-label", "delete");
                buttonBuilder.AddComponentParameter(110, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePopover));
                buttonBuilder.CloseComponent();
            }));
            gridBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Each option row has a checkbox bound to IsSelected, whose change goes to
    /// OnOptionSelectionChanged, then the Name, marked when IsNew, and optionally two chips from
    /// AdditionalData1 and AdditionalData2.
    /// </summary>
    private RenderFragment RenderOptionItem(AlsalioMultiSelectItem<T> item) => builder =>
    {
        builder.OpenComponent<MudListItem<AlsalioMultiSelectItem<T>>>(111);
        builder.AddComponentParameter(112, "Value", item);
        builder.AddComponentParameter(113, "ChildContent", (RenderFragment)(listItemBuilder =>
        {
            listItemBuilder.OpenComponent<MudGrid>(114);
            listItemBuilder.AddComponentParameter(115, "Style", "align-items:center");
            listItemBuilder.AddComponentParameter(116, "ChildContent", (RenderFragment)(gridBuilder =>
            {
                gridBuilder.OpenComponent<MudItem>(117);
                gridBuilder.AddComponentParameter(118, "ChildContent", (RenderFragment)(checkBuilder =>
                {
                    checkBuilder.OpenComponent<MudCheckBox<bool>>(119);
                    checkBuilder.AddComponentParameter(120, "Dense", true);
                    checkBuilder.AddComponentParameter(121, "Value", item.IsSelected);
                    checkBuilder.AddComponentParameter(122, "ValueChanged",
                        EventCallback.Factory.Create<bool>(this, value => OnOptionSelectionChanged(item, value)));
                    checkBuilder.CloseComponent();
                }));
                gridBuilder.CloseComponent();

                gridBuilder.OpenComponent<MudItem>(123);
                gridBuilder.AddComponentParameter(124, "ChildContent", (RenderFragment)(textBuilder =>
                {
                    textBuilder.OpenComponent<AlsalioText>(125);
                    textBuilder.AddComponentParameter(126, "ChildContent", (RenderFragment)(nameBuilder =>
                        nameBuilder.AddContent(127, item.Name + (item.IsNew ? " (New label)" : ""))));
                    textBuilder.CloseComponent();

                    if (ShowAdditionalInfo)
                    {
                        textBuilder.OpenElement(128, "div");
                        textBuilder.AddAttribute(129, "style", "display:flex;");

                        textBuilder.OpenComponent<MudChip<string>>(130);
                        textBuilder.AddComponentParameter(131, "Color", Color.Primary);
                        textBuilder.AddComponentParameter(132, "Size", Size.Small);
                        textBuilder.AddComponentParameter(133, "ChildContent", (RenderFragment)(chipBuilder =>
                            chipBuilder.AddContent(134, item.AdditionalData1)));
                        textBuilder.CloseComponent();

                        textBuilder.OpenComponent<MudChip<string>>(135);
                        textBuilder.AddComponentParameter(136, "Color", Color.Secondary);
                        textBuilder.AddComponentParameter(137, "Size", Size.Small);
                        textBuilder.AddComponentParameter(138, "ChildContent", (RenderFragment)(chipBuilder =>
                            chipBuilder.AddContent(139, item.AdditionalData2)));
                        textBuilder.CloseComponent();

                        textBuilder.CloseElement();
                    }
                }));
                gridBuilder.CloseComponent();
            }));
            listItemBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    };
}
