/*
 * Renders a generic chip-style multi-select field with a search box, an option popover and
 * validation messages, built directly through the render tree. Typed text either looks up options
 * through FetchData after a 500 ms debounce, or is turned into a new item through CastItem on
 * Enter, blur or a separator key. Every change to the chips goes through the SelectedItems setter,
 * which pushes the bound values back through SetSelectedValue and HandleSetSelectedValues; that
 * rebuilds the chips from the values and raises SelectedValuesChanged. Each add or removal then
 * runs item-level FluentValidation and the parent's ValidateValue check, and SetErrorState turns
 * the results into the red frame and the error text.
 */
using FluentValidation;
using FluentValidation.Results;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Web.Virtualization;
using MudBlazor;
using System.Diagnostics.CodeAnalysis;
using BraroLio.Portal.Controls;

namespace BraroLio.Portal.Client.Components.UI.AlsalioMultiSelect
{
    [Authorize]
    public class AlsalioMultiSelectMat<T> : ComponentBase
    {
        #region Properties

        /// <summary>
        /// When false, OnInitializedAsync forces free-text entry and removes the dropdown icon, and
        /// the popover is never rendered.
        /// </summary>
        [Parameter]
        public bool AllowLookup { get; set; } = true;

        [Parameter]
        public bool AllowAddNewItems { get; set; }

        /// <summary>
        /// When true, typed text is only accepted if it matches an option's Name in the current
        /// list; when false, text is converted through CastItem instead.
        /// </summary>
        [Parameter]
        public bool AllowSelectOptionsOnly { get; set; } = true;

        /// <summary>
        /// Compared against KeyboardEventArgs.Key, not Code, so entries are key values such as ","
        /// rather than key codes; it only takes effect when multi-select is on and free text is
        /// allowed.
        /// </summary>
        [Parameter]
        public string[] SeparatorKeyCodes { get; set; } = Array.Empty<string>();

        [Parameter]
        public bool AllowMultiSelect { get; set; } = true;

        /// <summary>
        /// Passed to FetchData and also used to cut down a longer result; values below 1 are reset
        /// to 10 on initialization.
        /// </summary>
        [Parameter]
        public int PageSize { get; set; } = 10;
        [Parameter]
        public bool HideChipsOnField { get; set; }

        [Parameter]
        public bool ReadOnly { get; set; }

        [Parameter]
        public bool IsDisabled { get; set; }

        [Parameter]
        public string Label { get; set; }

        [Parameter]
        public string HelperText { get; set; }

        private List<AlsalioMultiSelectItem<T>> _selectedItems= new();

        /// <summary>
        /// Assigning through this setter, rather than to the field, is what pushes the chip list
        /// back into the bound values; code that mutates the list in place, such as Clear, skips
        /// that step.
        /// </summary>
        private List<AlsalioMultiSelectItem<T>> SelectedItems
        {
            get { return _selectedItems; }
            set { HandleSetSelectedItems(value); }
        }

        /// <summary>
        /// Overwritten with the inner search field each time it renders, so a value supplied by the
        /// parent does not persist.
        /// </summary>
        [Parameter]
        public MudTextField<string> ReferenceText { get; set; }

        [Parameter]
        public List<T> SelectedValues { get; set; } = new List<T>();
        /// <summary>
        /// Holds the list instance last applied from binding; HandleSetSelectedValues compares by
        /// reference against it so the same list passed again is not reprocessed.
        /// </summary>
        private List<T> _selectedValues = new List<T>();

        /// <summary>
        /// The options currently shown in the popover; replaced on every fetch and mutated in place
        /// when IsSelected changes.
        /// </summary>
        private List<AlsalioMultiSelectItem<T>> ItemList { get; set; } = new List<AlsalioMultiSelectItem<T>>();

        /// <summary>
        /// Property name handed to ValidateValue; it must be non-empty whenever ValidateValue is
        /// set, or list validation throws.
        /// </summary>
        [Parameter]
        public string For { get; set; } = string.Empty;

        /// <summary>
        /// Converts typed text into an item; a null result is treated as an error and throws on the
        /// Enter, blur and separator paths.
        /// </summary>
        [Parameter]
        public Func<string, Task<T>> CastItem { get; set; }

        [Parameter]
        public Func<T, string> ItemToString { get; set; }

        [Parameter]
        public Func<T, string> ItemToKey { get; set; }

        /// <summary>
        /// Receives the current search text and PageSize and returns the options to display.
        /// </summary>
        [Parameter]
        public Func<string, int, Task<List<AlsalioMultiSelectItem<T>>>> FetchData { get; set; }

        [Parameter]
        public EventCallback<List<T>> SelectedValuesChanged { get; set; }


        [Parameter]
        public EventCallback OnSelectedValueChanged { get; set; }

        [Parameter]
        public List<AlsalioMultiSelectItem<T>> InitialItemList { get; set; } = new List<AlsalioMultiSelectItem<T>>();

        [Parameter]
        public AbstractValidator<T> ItemValidator { get; set; }

        [Parameter]
        public AbstractValidator<string> ItemStringValidator { get; set; }
        [Parameter]
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
        public Func<string, Task<IEnumerable<string>>> ValidateValue { get; set; }


        /// <summary>
        /// Invoked after every checkbox change in the option list, even when the option is no
        /// longer in ItemList.
        /// </summary>
        [Parameter]
        public Func<AlsalioMultiSelectItem<T>, bool, Task> CallBackOnItemSelectionChange { get; set; }

        [Parameter]
        public bool ShowAdditionalInfo { get; set; }

        /// <summary>
        /// Read by ToggleMenu to decide which mouse button counts, and with MouseOver the overlay
        /// that closes the list is not shown.
        /// </summary>
        [Parameter]
        [Category("Behavior")]
        public MouseEvent ActivationEvent { get; set; }

        #endregion Properties

        #region fields

        private string _searchText = string.Empty;
        private string _searchIcon = Icons.Material.Filled.ArrowDropDown;
        private string _errorText = string.Empty;
        /// <summary>
        /// Drives both the popover's Open attribute and the arrow icon; change it only through
        /// ShowOrHideOptionList so the icon stays in step.
        /// </summary>
        public bool _isOptionListOpen = false;
        /// <summary>
        /// Only one debounce timer exists at a time; each keystroke disposes the previous one
        /// before starting a new one.
        /// </summary>
        private System.Threading.Timer _searchDebounceTimer;
        private bool _errorStatus;
        private MudPaper _mudPaper;
        #endregion fields

        #region Methods

        /// <summary>
        /// The option list starts with the parent's own InitialItemList instance, so IsSelected
        /// flags set later are written into the parent's items.
        /// </summary>
        protected override Task OnInitializedAsync()
        {
            if (!AllowLookup)
            {
                AllowSelectOptionsOnly = false;
                _searchIcon = string.Empty;
            }

            if (PageSize < 1)
            {
                PageSize = 10;
            }

            if (InitialItemList.Count > 0)
            {
                ItemList = InitialItemList;
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs on every parameter update; the reference check inside HandleSetSelectedValues makes
        /// this a no-op unless the parent supplies a different list instance.
        /// </summary>
        protected override Task OnParametersSetAsync()
        {
            HandleSetSelectedValues(SelectedValues);
            return base.OnParametersSetAsync();
        }

        private async Task OnSearchTextBlur()
        {
            // While the option list is open, leaving the field does not commit the typed text.
            if (!_isOptionListOpen)
            {
                if (!string.IsNullOrEmpty(_searchText?.Trim()))
                {
                    await AddTextInputItemsOnAction();
                }
            }
        }

        /// <summary>
        /// Enter commits the text, Escape only closes an open list, and every other key restarts
        /// the lookup debounce and may also commit on a separator key.
        /// </summary>
        private async Task OnSearchTextKeyUp(KeyboardEventArgs args)
        {
            if (args.Code == "Enter" || args.Code == "NumpadEnter")
            {
                await AddTextInputItemsOnAction();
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
                // The timer fires once after 500 ms of no further key-ups; typing "abc" quickly
                // starts and disposes three timers, and only the last one triggers a fetch.
                if (AllowLookup)
                {
                    // Dispose the existing debounce timer    
                    _searchDebounceTimer?.Dispose();
                    // Create a new debounce timer
                    _searchDebounceTimer = new System.Threading.Timer(async _ =>
                    {
                        // The timer callback runs on a thread-pool thread, so the fetch is
                        // marshalled onto the component's dispatcher through InvokeAsync.
                        await InvokeAsync(FetchOptionListDataAsync);
                    }, null, TimeSpan.FromMilliseconds(500), System.Threading.Timeout.InfiniteTimeSpan);
                }
                if (AllowMultiSelect && !AllowSelectOptionsOnly && SeparatorKeyCodes.Contains(args.Key))
                {
                    // The separator character itself is removed before conversion; with ","
                    // configured, text "red," becomes "red".
                    _searchText = _searchText?.Replace(args.Key, string.Empty)?.Trim() ?? string.Empty;
                    if (!string.IsNullOrEmpty(_searchText))
                    {
                        var castedItem = await CastItem?.Invoke(_searchText);
                        if (castedItem != null)
                        {
                            var tempItem = new AlsalioMultiSelectItem<T>
                            {
                                Item = castedItem,
                                Name = _searchText
                            };
                            var isValid = ValidateItem(tempItem);
                            // Unlike the Enter path, an item that fails validation here is not
                            // added and the text stays in the field.
                            if (isValid.IsValid)
                            {
                                await AddSelectedItemsIfNotExistAsync(tempItem);
                                ClearSearchText();
                            }
                        }
                        else
                        {
                            throw new InvalidOperationException($"AlsalioMultiSelect.CastItem does not returned an valid object");
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Commits the typed text, either by converting it with CastItem (free text) or by picking
        /// the option whose Name matches it (options only).
        /// </summary>
        private async Task AddTextInputItemsOnAction()
        {
            if (!AllowSelectOptionsOnly)
            {
                if (CastItem != null)
                {
                    ShowOrHideOptionList(false);
                    // In single-select mode the previous choice is cleared in place before the new
                    // item is added, so at most one chip remains.
                    if (!AllowMultiSelect)
                    {
                        if (SelectedItems?.Count > 0)
                        {
                            SelectedItems.Clear();
                        }
                    }
                    var castedItem = await CastItem.Invoke(_searchText);

                    if (castedItem != null)
                    {
                        // Items added here are added even if they fail validation;
                        // AddSelectedItemsIfNotExistAsync marks them invalid instead.
                        await AddSelectedItemsIfNotExistAsync(new AlsalioMultiSelectItem<T> { Item = castedItem, Name = _searchText });
                        ClearSearchText();
                    }
                    else
                    {
                        throw new InvalidOperationException($"AlsalioMultiSelect.CastItem does not returned an valid object");
                    }
                }
                else
                {
                    throw new InvalidOperationException($"Multiselect is configured incorrectly, missing the function 'CastItem'");
                }
            }
            else
            {
                // Matching ignores case under the current culture, so typing "red" selects an
                // option named "Red"; the text is cleared whether or not a match is found.
                var itemFromList = ItemList.FirstOrDefault(it => string.Equals(it.Name, _searchText, StringComparison.CurrentCultureIgnoreCase));
                if (itemFromList != null)
                {
                    await AddSelectedItemsIfNotExistAsync(itemFromList);
                }
                ClearSearchText();
            }
        }

        /// <summary>
        /// The dropdown icon toggles: it closes an open list, otherwise it fetches fresh options,
        /// which opens the list only if some came back.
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

        private async Task FetchOptionListDataAsync()
        {

            // The whole option list is replaced on every fetch, so earlier IsSelected flags are
            // lost and rebuilt just below.
            ItemList = await FetchData(_searchText, PageSize);

            if (ItemList.Count > 0)
            {
                // Options whose Key equals a selected chip's Key are checked; this comparison is
                // case-sensitive, unlike the duplicate check when adding.
                foreach (var item in SelectedItems.Select(selectedItem => ItemList.FirstOrDefault(x => x.Key == selectedItem.Key))
                             .Where(item => item != null))
                {
                    if (item != null)
                    {
                        ItemList[ItemList.IndexOf(item)].IsSelected = true;
                    }
                }
                // A result longer than PageSize is cut down; with PageSize 10 and 12 options
                // returned, only the first 10 are kept.
                if (ItemList.Count > PageSize)
                {
                    ItemList = ItemList.Take(PageSize).ToList();
                }
                if (ItemList.Count > 0)
                {
                    ShowOrHideOptionList();
                }
            }
            else if (AllowAddNewItems)
            {
                // When nothing is found, the typed text itself is offered as a single option
                // flagged IsNew, rendered with a "(New label)" suffix.
                var castedItem = await CastItem?.Invoke(_searchText) ?? throw new Exception("CastItem property must be set when AllowNewItems = true");


                ItemList = new List<AlsalioMultiSelectItem<T>>
                {
                     new AlsalioMultiSelectItem<T>
                    {
                        Item = castedItem,
                        Name = _searchText,
                        IsNew = true
                    }
                };
                ShowOrHideOptionList();
            }
            // Needed because this method is also reached from the debounce timer through
            // InvokeAsync, where no automatic re-render follows.
            StateHasChanged();
        }

        private async Task OnOptionSelectionChanged(AlsalioMultiSelectItem<T> listItem, bool status)
        {
            // Options are matched by Key; the checkbox state is written to the stored option,
            // which then decides between adding and removing the chip.
            var itemFromList = ItemList.FirstOrDefault(it => it.Key == listItem.Key);
            if (itemFromList != null)
            {
                ItemList[ItemList.IndexOf(itemFromList)].IsSelected = status;
                if (itemFromList.IsSelected)
                {
                    await AddSelectedItemsIfNotExistAsync(itemFromList);
                }
                else
                {
                    RemoveSelectedItem(itemFromList.Key);
                }
                _searchText = string.Empty;
            }
            if (CallBackOnItemSelectionChange != null)
            {
                await CallBackOnItemSelectionChange(listItem, status);
            }
        }

        private void ClosePopover()
        {
            ShowOrHideOptionList(false);
            _searchText = string.Empty;
        }

        /// <summary>
        /// Clears the error frame and text unless some chip is itself marked invalid, in which case
        /// SetErrorState shows those messages.
        /// </summary>
        public void ResetValidation()
        {
            SetErrorState(new ValidationResult());
        }

        /// <summary>
        /// Runs the parent's list validation synchronously and applies its result to the error
        /// display.
        /// </summary>
        public void TriggerValidate()
        {
            SetErrorState(ValidateSelectedList().GetAwaiter().GetResult());
        }

        /// <summary>
        /// Keys are compared exactly here; the option's checkbox is cleared first, then the chip is
        /// removed.
        /// </summary>
        public void RemoveSelectedItem(string key)
        {
            if (ReadOnly)
            {
                return;
            }
            if (SelectedItems.Count == 0)
            {
                return;
            }
            var itemToRemove = SelectedItems.FirstOrDefault(it => it.Key == key);
            if (itemToRemove != null)
            {
                SetIsSelectedStatus(itemToRemove, false);
                SelectedItems.RemoveAt(SelectedItems.IndexOf(itemToRemove));
                // A fresh copy is assigned so the setter sees a new instance and pushes the
                // shorter list into the bound values.
                SelectedItems = new List<AlsalioMultiSelectItem<T>>().Concat(SelectedItems).ToList();
                // Validation and the change callback run on the dispatcher without being awaited,
                // because this public method is void.
                _ = InvokeAsync(async () =>
                {
                    SetErrorState(await ValidateSelectedList());
                    await OnSelectedValueChanged.InvokeAsync();
                });
            }
        }

        /// <summary>
        /// Duplicates are detected by Key ignoring case, so "ABC" is not added when "abc" is
        /// already a chip; new chips go to the front of the list.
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
            if (SelectedItems.All(it => !string.Equals(it.Key, listItem.Key, StringComparison.CurrentCultureIgnoreCase)))
            {
                var validationResult = ValidateItem(listItem);
                if (!validationResult.IsValid)
                {
                    // An invalid item is still added but flagged, which colours its chip red and
                    // shows the joined messages in its tooltip.
                    listItem.IsValid = false;
                    listItem.ValidationMessage = string.Join("\n", validationResult.Errors.Select(x => x.ErrorMessage));
                }
                SetIsSelectedStatus(listItem, true);
                // Setting through the property rebuilds the chips from the values; the invalid
                // flag survives because the rebuild looks up the new list, which already holds
                // this item.
                SelectedItems = new List<AlsalioMultiSelectItem<T>> { listItem }.Concat(SelectedItems).ToList();
                // The rebuild above resets validation, so the list is validated again here to
                // restore the error state.
                SetErrorState(await ValidateSelectedList());
                await OnSelectedValueChanged.InvokeAsync();
            }
        }

        /// <summary>
        /// List-level errors take priority; only when the list is valid are the messages of
        /// individually invalid chips shown, joined by newlines.
        /// </summary>
        private void SetErrorState(ValidationResult validationResult)
        {
            _errorText = "";

            List<string> errors;
            if (!validationResult.IsValid)
            {
                errors = validationResult.Errors.Select(x => x.ErrorMessage).ToList();
            }
            else
            {
                // With two invalid chips carrying "Too long" and "Bad format", the error text
                // becomes both messages on separate lines.
                errors = SelectedItems?.Where(it => !it.IsValid).Select(itm => itm.ValidationMessage).ToList()
                  ?? new List<string>();
            }
            if (errors.Count > 0)
            {
                _errorStatus = true;
                _errorText = string.Join("\n", errors);
            }
            else
            {
                _errorStatus = false;
                _errorText = string.Empty;
            }
            StateHasChanged();
        }

        /// <summary>
        /// The typed-item validator runs first and, if it fails, its errors are returned and the
        /// string validator is skipped; otherwise the string validator's result on Name is
        /// returned.
        /// </summary>
        private ValidationResult ValidateItem(AlsalioMultiSelectItem<T> listItem)
        {
            var errors = new ValidationResult();
            if (listItem.Item != null && ItemValidator != null)
            {
                errors = ItemValidator.Validate(listItem.Item);
            }
            if (errors != null && !errors.IsValid)
            {
                return errors;
            }

            if (ItemStringValidator != null)
            {
                errors = ItemStringValidator.Validate(listItem.Name);
            }
            return errors ?? new ValidationResult();
        }

        /// <summary>
        /// Returns valid when no ValidateValue is supplied; otherwise only the first message the
        /// parent returns for the For property is kept.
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
            var errors = (await ValidateValue(For)).ToArray();
            if (errors.ToList().Count > 0)
            {
                return new ValidationResult(new List<ValidationFailure>
                {
                    new ValidationFailure
                    {
                        ErrorMessage = errors.FirstOrDefault()
                    }
                });
            }
            return new ValidationResult();
        }

        /// <summary>
        /// The option is matched by Name rather than Key, so an option is only updated when its
        /// display text equals the chip's.
        /// </summary>
        private void SetIsSelectedStatus(AlsalioMultiSelectItem<T> listItem, bool status)
        {
            var itemFromList = ItemList.FirstOrDefault(it => it.Name == listItem.Name);
            if (itemFromList != null)
            {
                ItemList[ItemList.IndexOf(itemFromList)].IsSelected = status;
            }
        }

        private void ShowOrHideOptionList(bool show = true)
        {
            _isOptionListOpen = show;
            // Shows an up arrow when open, a down arrow when closed, and no icon at all when
            // lookup is disabled.
            _searchIcon = AllowLookup ? _isOptionListOpen ? Icons.Material.Filled.ArrowDropUp : Icons.Material.Filled.ArrowDropDown : string.Empty;
        }

        private void ClearSearchText()
        {
            _searchText = string.Empty;
        }

        /// <summary>
        /// Returns the CSS class that marks the paper as holding a selection, or an empty string
        /// when there are no chips.
        /// </summary>
        private string IsItemSelected()
        {
            return !SelectedItems.Any() ? string.Empty : "m-select-paper-item-select";
        }

        /// <summary>
        /// Synchronises the bound values from a new chip list; assigning the same instance does
        /// nothing.
        /// </summary>
        private void HandleSetSelectedItems(List<AlsalioMultiSelectItem<T>> value)
        {
            if (_selectedItems == value)
            {
                return;
            }

            // Counted before the field is replaced, because the comparison below needs the
            // previous values.
            var previousSelectedValuesCount = _selectedValues?.Count ?? 0;

            _selectedItems = value ?? new List<AlsalioMultiSelectItem<T>>();

            // The values are pushed when the counts differ, or when some chip has a value in the
            // previous list that is not equal to it; removing one chip of three gives 2 against 3,
            // so values are pushed.
            var selectedItemsAndValuesWereDifferent = _selectedItems.Count != previousSelectedValuesCount ||
                                                      _selectedItems.Any(it =>
                                                          _selectedValues != null && _selectedValues.Any(v => !v.Equals(it.Item)));

            if (selectedItemsAndValuesWereDifferent)
            {
                var newSelectedValues = _selectedItems.Select(it => it.Item).ToList();

                SetSelectedValue(newSelectedValues);
            }
        }

        /// <summary>
        /// Overwrites the bound parameter locally and then hands the list to
        /// HandleSetSelectedValues, which rebuilds the chips and notifies the parent.
        /// </summary>
        private void SetSelectedValue(List<T> value)
        {
            SelectedValues = value ?? new List<T>();

            HandleSetSelectedValues(value);
        }

        /// <summary>
        /// Rebuilds all chips from the bound values using ItemToKey and ItemToString, which throw
        /// if missing once any value is bound. The validity flag and message of an existing chip for
        /// an equal value are carried over; its extra data is not.
        /// </summary>
        private void HandleSetSelectedValues(List<T> value)
        {
            // A null list from the parent leaves the current chips unchanged rather than clearing
            // them.
            if (value == null)
            {
                return;
            }

            if (_selectedValues == value)
            {
                return;
            }

            _selectedValues = value;
            // Keys and names are recomputed through ItemToKey and ItemToString, so a chip's Key
            // can differ from the option it came from.
            _selectedItems = _selectedValues.Select(x =>
            new AlsalioMultiSelectItem<T>
            {
                Key = GetItemKeyIdentifier(x),
                Name = GetItemStringIdentifier(x),
                Item = x,
                IsValid = _selectedItems?.FirstOrDefault(it => Equals(it.Item, x))?.IsValid ?? true,
                ValidationMessage = _selectedItems?.FirstOrDefault(it => Equals(it.Item, x))?.ValidationMessage
            }).ToList();

            // The parent is notified without awaiting, so this method returns before the parent's
            // handler has finished.
            SelectedValuesChanged.InvokeAsync(value);
            // Any list-level error is cleared when values are replaced through binding; chips
            // carried over keep and show their own messages.
            ResetValidation();
        }

        private string GetItemStringIdentifier(T item)
        {
            if (ItemToString == null)
            {
                throw new
                    InvalidOperationException("AlsalioMultiSelect requires the valid method for 'ItemToString' when the two way binding is in action");
            }
            return ItemToString.Invoke(item);
        }

        private string GetItemKeyIdentifier(T item)
        {
            if (ItemToKey == null)
            {
                throw new
                    InvalidOperationException("AlsalioMultiSelect requires the valid method for 'ItemToKey' when the two way binding is in action");
            }
            return ItemToKey.Invoke(item);
        }

        /// <summary>
        /// Button 0 is the primary and 2 the secondary mouse button; a non-matching button is
        /// ignored only while the list is closed.
        /// </summary>
        public void ToggleMenu(MouseEventArgs args)
        {
            if (IsDisabled)
            {
                return;
            }

            if (ActivationEvent == MouseEvent.LeftClick &&
                args.Button != 0 &&
                !_isOptionListOpen)
            {
                return;
            }

            if (ActivationEvent == MouseEvent.RightClick &&
                args.Button != 2 &&
                !_isOptionListOpen)
            {
                return;
            }

            // With LeftClick activation, a click at OffsetX 50 is ignored and the list stays as it
            // is, while one at OffsetX 150 toggles it.
            if (ActivationEvent == MouseEvent.LeftClick &&
                args.OffsetX < 100)
            {
                return;
            }

            if (_isOptionListOpen)
            {
                ShowOrHideOptionList(false);
            }
            else
            {
                ShowOrHideOptionList();
            }
        }
        #endregion Methods

        #region Rendering

        /// <summary>
        /// Sequence numbers are fixed constants per position so that Blazor's diff can match frames
        /// between renders; reordering them changes how updates are applied.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "m-select-parent");
            builder.OpenComponent<MudPaper>(2);
            builder.AddAttribute(3, "Elevation", 0);
            // Without HideChipsOnField a bottom margin is added; the selection class is appended
            // in both cases.
            builder.AddAttribute(4, "Class", HideChipsOnField ? "m-select-paper " + IsItemSelected() : "mb-3 m-select-paper " + IsItemSelected());
            builder.AddAttribute(5, "Style", "width:100%; background-color:transparent !important;");
            builder.AddAttribute(6, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(0, "div");
                content.AddAttribute(1, "class", _errorStatus ? "error" : "");
                content.OpenComponent<MudPaper>(2);
                content.AddAttribute(3, "Elevation", 0);
                content.AddAttribute(4, "Outlined", !HideChipsOnField);
                content.AddAttribute(5, "Class", _errorStatus ? "errorField" : "");
                content.AddAttribute(6, "Style", "background-color:transparent !important");
                content.AddAttribute(7, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudGrid>(0);
                    paper.AddAttribute(1, "Spacing", 0);
                    paper.AddAttribute(2, "Justify", Justify.FlexStart);
                    paper.AddAttribute(3, "ChildContent", RenderFieldContent());
                    paper.CloseComponent();
                }));
                content.CloseComponent();
                content.CloseElement();

                content.OpenElement(8, "div");
                content.AddAttribute(9, "class", "errorText");
                content.OpenComponent<MudText>(10);
                content.AddAttribute(11, "Color", Color.Error);
                content.AddAttribute(12, "Class", "errorText");
                content.AddAttribute(13, "Typo", Typo.body2);
                // The error text sits below the field inside the outer paper and is empty when
                // there are no errors.
                content.AddAttribute(14, "ChildContent", (RenderFragment)(text => text.AddContent(0, _errorText)));
                content.CloseComponent();
                content.CloseElement();
            }));
            // Keeps a reference to the outer paper component after each render.
            builder.AddComponentReferenceCapture(7, reference => _mudPaper = (MudPaper)reference);
            builder.CloseComponent();

            // The label is rendered after the paper and switches to the error style when
            // validation fails.
            builder.OpenElement(8, "label");
            builder.AddAttribute(9, "class", "m-select-label " + (_errorStatus ? "label-error" : "mb-2"));
            builder.AddContent(10, Label);
            builder.CloseElement();
            builder.CloseElement();
        }

        private RenderFragment RenderFieldContent() => grid =>
        {
            // Chips render only when something is selected and chips are not hidden; Virtualize
            // renders the visible part of the list.
            if (SelectedItems.Count > 0 && !HideChipsOnField)
            {
                grid.OpenComponent<MudItem>(0);
                grid.AddAttribute(1, "ChildContent", (RenderFragment)(gridItem =>
                {
                    gridItem.OpenComponent<MudChipSet<string>>(0);
                    gridItem.AddAttribute(1, "ChildContent", (RenderFragment)(chips =>
                    {
                        chips.OpenComponent<Virtualize<AlsalioMultiSelectItem<T>>>(0);
                        chips.AddAttribute(1, "Items", _selectedItems);
                        chips.AddAttribute(2, "ChildContent", (RenderFragment<AlsalioMultiSelectItem<T>>)RenderSelectedChip);
                        chips.CloseComponent();
                    }));
                    gridItem.CloseComponent();
                }));
                grid.CloseComponent();
            }

            grid.OpenComponent<MudItem>(2);
            grid.AddAttribute(3, "Class", "col-md-auto");
            grid.AddAttribute(4, "Style", "flex: 1 0 0; margin-right:20px");
            grid.AddAttribute(5, "ChildContent", RenderSearchField());
            grid.CloseComponent();

            // The popover and its overlay exist only when editing is allowed, lookup is on and
            // there are options, so an empty fetch result shows nothing.
            if (!ReadOnly && AllowLookup && ItemList.Count > 0)
            {
                grid.OpenComponent<MudPopover>(6);
                grid.AddAttribute(7, "Open", _isOptionListOpen);
                grid.AddAttribute(8, "AnchorOrigin", Origin.BottomCenter);
                grid.AddAttribute(9, "TransformOrigin", Origin.TopCenter);
                grid.AddAttribute(10, "Elevation", 0);
                grid.AddAttribute(11, "Style", HideChipsOnField ? "margin-top:-2px" : "");
                grid.AddAttribute(12, "RelativeWidth", !HideChipsOnField);
                grid.AddAttribute(13, "ChildContent", (RenderFragment)(popover =>
                {
                    popover.OpenComponent<MudPaper>(0);
                    popover.AddAttribute(1, "MinWidth", HideChipsOnField ? "330px" : "400px");
                    popover.AddAttribute(2, "MaxHeight", "700px");
                    popover.AddAttribute(3, "ChildContent", RenderOptionList());
                    popover.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudOverlay>(14);
                // The overlay catches outside clicks and routes them to ToggleMenu, which closes
                // the open list.
                grid.AddAttribute(15, "Visible", _isOptionListOpen && ActivationEvent != MouseEvent.MouseOver);
                grid.AddAttribute(16, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleMenu));
                grid.AddAttribute(17, "LockScroll", false);
                grid.CloseComponent();
            }
        };

        private RenderFragment RenderSelectedChip(AlsalioMultiSelectItem<T> item) => chip =>
        {
            chip.OpenComponent<MudTooltip>(0);
            // The tooltip shows the chip's own validation message only when it is invalid.
            chip.AddAttribute(1, "Text", item.IsValid ? string.Empty : item.ValidationMessage);
            chip.AddAttribute(2, "Color", item.IsValid ? Color.Primary : Color.Error);
            chip.AddAttribute(3, "ChildContent", (RenderFragment)(tooltip =>
            {
                tooltip.OpenComponent<MudChip<string>>(0);
                tooltip.AddAttribute(1, "Class", "mt-3");
                tooltip.AddAttribute(2, "Size", Size.Small);
                tooltip.AddAttribute(3, "Color", item.IsValid ? Color.Default : Color.Error);
                // In read-only mode no close handler is attached, so chips cannot be removed from
                // the field.
                if (!ReadOnly)
                {
                    tooltip.AddAttribute(4, "OnClose", EventCallback.Factory.Create<MudChip<string>>(this, () => RemoveSelectedItem(item.Key)));
                }
                tooltip.AddAttribute(5, "Text", item.Name);
                tooltip.CloseComponent();
            }));
            chip.CloseComponent();
        };

        private RenderFragment RenderSearchField() => field =>
        {
            field.OpenComponent<MudTextField<string>>(0);
            // A new Guid is generated on every render, so this attribute value changes each time
            // the field renders.
            field.AddAttribute(1, "autocomplete", "mud-disabled-" + Guid.NewGuid());
            field.AddAttribute(2, "Class", HideChipsOnField ? "" : "mat-input");
            // Immediate makes ValueChanged fire on each input, so _searchText is current when a
            // key-up handler runs.
            field.AddAttribute(3, "Immediate", true);
            field.AddAttribute(4, "FullWidth", true);
            field.AddAttribute(5, "Margin", Margin.Dense);
            field.AddAttribute(6, "Underline", false);
            field.AddAttribute(7, "Variant", HideChipsOnField ? Variant.Outlined : Variant.Text);
            field.AddAttribute(8, "Adornment", Adornment.End);
            field.AddAttribute(9, "AdornmentIcon", _searchIcon);
            field.AddAttribute(10, "OnKeyUp", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnSearchTextKeyUp));
            field.AddAttribute(11, "OnAdornmentClick", EventCallback.Factory.Create<MouseEventArgs>(this, OnAdornmentClick));
            field.AddAttribute(12, "ReadOnly", ReadOnly);
            field.AddAttribute(13, "OnBlur", EventCallback.Factory.Create<FocusEventArgs>(this, OnSearchTextBlur));
            field.AddAttribute(14, "Value", _searchText);
            field.AddAttribute(15, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _searchText = value));
            // The captured search field is stored in the ReferenceText parameter property.
            field.AddComponentReferenceCapture(16, reference => ReferenceText = (MudTextField<string>)reference);
            field.CloseComponent();
        };

        private RenderFragment RenderOptionList() => list =>
        {
            if (ItemList.Count > 0)
            {
                list.OpenComponent<MudList<AlsalioMultiSelectItem<T>>>(0);
                // The header shows the current filter text and a close button that also clears the
                // search text.
                list.AddAttribute(2, "ChildContent", (RenderFragment)(options =>
                {
                    options.OpenComponent<MudListSubheader>(0);
                    options.AddAttribute(1, "ChildContent", (RenderFragment)(header =>
                    {
                        header.OpenComponent<MudGrid>(0);
                        header.AddAttribute(1, "ChildContent", (RenderFragment)(headerGrid =>
                        {
                            headerGrid.OpenComponent<MudItem>(0);
                            headerGrid.AddAttribute(1, "sm", 10);
                            headerGrid.AddAttribute(2, "ChildContent", (RenderFragment)(filter =>
                            {
                                filter.AddContent(0, "Filter: ");
                                filter.AddContent(1, _searchText);
                            }));
                            headerGrid.CloseComponent();

                            headerGrid.OpenComponent<MudItem>(3);
                            headerGrid.AddAttribute(4, "sm", 2);
                            headerGrid.AddAttribute(5, "Class", "d-flex justify-end");
                            headerGrid.AddAttribute(6, "ChildContent", (RenderFragment)(close =>
                            {
                                close.OpenComponent<MudIconButton>(0);
                                close.AddAttribute(1, "Size", Size.Small);
                                close.AddAttribute(2, "Icon", Icons.Material.Filled.Close);
                                close.AddAttribute(3, "aria-label", "delete");
                                close.AddAttribute(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ClosePopover));
                                close.CloseComponent();
                            }));
                            headerGrid.CloseComponent();
                        }));
                        header.CloseComponent();
                    }));
                    options.CloseComponent();

                    // Options are virtualized over ItemList, each rendered by RenderOptionItem.
                    options.OpenComponent<Virtualize<AlsalioMultiSelectItem<T>>>(2);
                    options.AddAttribute(3, "Items", ItemList);
                    options.AddAttribute(4, "ChildContent", (RenderFragment<AlsalioMultiSelectItem<T>>)RenderOptionItem);
                    options.CloseComponent();
                }));
                list.CloseComponent();
            }
        };

        private RenderFragment RenderOptionItem(AlsalioMultiSelectItem<T> item) => option =>
        {
            option.OpenComponent<MudListItem<AlsalioMultiSelectItem<T>>>(0);
            option.AddAttribute(1, "Value", item);
            option.AddAttribute(2, "ChildContent", (RenderFragment)(listItem =>
            {
                listItem.OpenComponent<MudCheckBox<bool>>(0);
                listItem.AddAttribute(1, "Dense", true);
                // The checkbox reflects the stored IsSelected flag; ticking or unticking it goes
                // through OnOptionSelectionChanged.
                listItem.AddAttribute(2, "Value", item.IsSelected);
                listItem.AddAttribute(3, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => OnOptionSelectionChanged(item, value)));
                listItem.AddAttribute(4, "ChildContent", (RenderFragment)(checkBox =>
                {
                    checkBox.OpenComponent<AlsalioText>(0);
                    checkBox.AddAttribute(1, "Class", "ml-3");
                    checkBox.AddAttribute(2, "ChildContent", (RenderFragment)(text => text.AddContent(0, item.Name + (item.IsNew ? " (New label)" : ""))));
                    checkBox.CloseComponent();

                    // The first extra chip is always rendered when additional info is on, while
                    // the second appears only when AdditionalData2 is not blank.
                    if (ShowAdditionalInfo)
                    {
                        checkBox.OpenElement(3, "div");
                        checkBox.AddAttribute(4, "style", "display:flex;");
                        checkBox.OpenComponent<MudChip<string>>(5);
                        checkBox.AddAttribute(6, "Color", Color.Primary);
                        checkBox.AddAttribute(7, "Size", Size.Small);
                        checkBox.AddAttribute(8, "ChildContent", (RenderFragment)(info => info.AddContent(0, item.AdditionalData1)));
                        checkBox.CloseComponent();
                        if (!string.IsNullOrWhiteSpace(item.AdditionalData2))
                        {
                            checkBox.OpenComponent<MudChip<string>>(9);
                            checkBox.AddAttribute(10, "Color", Color.Primary);
                            checkBox.AddAttribute(11, "Size", Size.Small);
                            checkBox.AddAttribute(12, "ChildContent", (RenderFragment)(info => info.AddContent(0, item.AdditionalData2)));
                            checkBox.CloseComponent();
                        }
                        checkBox.CloseElement();
                    }
                }));
                listItem.CloseComponent();
            }));
            option.CloseComponent();
        };

        #endregion Rendering
    }
}
