/*
 * Renders a Blazor dialog where a trader splits a nomination's requested volume into several
 * accepted volume and price pairs. Existing offer items come in as parameters, and the form adds
 * new ones. Each pair is tracked in a local list that keeps the running accepted total and the
 * remaining volume up to date. Saved pairs can be edited or deleted through the nomination API,
 * and new pairs are sent together on Submit. After each server change the list is rebuilt from the
 * returned nomination data, and the parent is notified through the NominationDtoChanged callback.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.ClientSecurityService;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Dialogs;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Trader.Nominations
{
    [Authorize]
    public class PartialAcceptNomination : ComponentBase
    {
        [Inject] private ISnackbar Snackbar { get; set; }
        [Inject] protected IDialogService Dialog { get; set; } = default!;
        /// <summary>
        /// Shown in the dialog title and used as the key for every ContractNomination API call.
        /// </summary>
        [Parameter] public string NominationNumber { get; set; } = string.Empty;
        /// <summary>
        /// Awaited once at the end of initialization, and the result is kept in _orgService, which
        /// every API call uses.
        /// </summary>
        [CascadingParameter] public Task<OrgService> OrgServiceProvider { get; set; }
        /// <summary>
        /// Truncated to an int wherever the remaining volume is computed, so a requested 100.7
        /// allows at most 100 MW in total.
        /// </summary>
        [Parameter] public decimal RequestedVolume { get; set; }
        [Parameter] public decimal RequestedPrice { get; set; }
        /// <summary>
        /// Offer items already stored on the nomination. It is reassigned after each save or
        /// delete, and its count is compared with the local list to decide whether Submit has
        /// anything new to send.
        /// </summary>
        [Parameter] public List<NominationOfferItemDto> PartiallyAcceptedItems { get; set; } = new();
        /// <summary>
        /// Invoked with the nomination data returned by the server after a create, update or
        /// delete, so the parent can refresh its copy.
        /// </summary>
        [Parameter] public Action<ContractNominationDataDto> NominationDtoChanged { get; set; }

        /// <summary>
        /// Cards shown in the right-hand list. It mixes saved items (IsNew false) with items added
        /// locally but not yet submitted (IsNew true).
        /// </summary>
        private List<PartiallyAcceptedQuantity> _partiallyAcceptedQuantities = new();
        /// <summary>
        /// Bound values of the two numeric inputs. Both are cleared after an add or a cancel and
        /// filled from a card when editing starts.
        /// </summary>
        private int? _volume;
        private decimal? _price;
        /// <summary>
        /// Remaining volume that may still be entered, computed as the requested volume minus
        /// _totalAcceptedVolume. It is the upper bound used by ValidateVolume.
        /// </summary>
        private int? _maxVolume;
        /// <summary>
        /// Running sum of the Volume of every card in the list. It is rebuilt from scratch on init
        /// and after each save.
        /// </summary>
        private static int? _totalAcceptedVolume;
        /// <summary>
        /// Next value handed out as PartiallyAcceptedQuantity.Index. That index is the only key
        /// that lets an unsaved card be found and removed.
        /// </summary>
        private static int _index;
        private OrgService _orgService;
        private string _dialogText;
        /// <summary>
        /// Captured process-button references, used only to call ResetButton before another click.
        /// </summary>
        private AlsalioProcessButton _saveButtonRef;
        private AlsalioProcessButton _updateButtonRef;
        /// <summary>
        /// True while a saved card is being edited. It swaps the Add button for Cancel and Update
        /// and hides Submit.
        /// </summary>
        private bool _isEdit;
        /// <summary>
        /// AcceptanceId of the card being edited, sent as OfferId by Update.
        /// </summary>
        private int _selectedItemId;
        /// <summary>
        /// Set by the validators on each validation pass and read while rendering to disable the
        /// Add and Update buttons.
        /// </summary>
        private bool _volumeValidationFailed;
        private bool _priceValidationFailed;

        /// <summary>
        /// Hand-built render tree for the dialog. The header shows the title and the requested
        /// volume and price. Below it, the left side holds the input form and the right side holds
        /// the card list. The footer carries the Submit button. Sequence numbers are fixed per call
        /// site, as Blazor's diffing requires.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudDialog>(0);
            builder.AddComponentParameter(1, "Style", "min-width:900px; min-height: 480px;");
            builder.AddAttribute(2, "DialogContent", (RenderFragment)(content =>
            {
                content.OpenComponent<MudPaper>(3);
                content.AddComponentParameter(4, "Elevation", 0);
                content.AddComponentParameter(5, "Class", "pa-5");
                content.AddAttribute(6, "ChildContent", (RenderFragment)(paper =>
                {
                    paper.OpenComponent<MudGrid>(7);
                    paper.AddComponentParameter(8, "Spacing", 3);
                    paper.AddComponentParameter(9, "Class", "gap-0");
                    paper.AddAttribute(10, "ChildContent", (RenderFragment)(headerGrid =>
                    {
                        headerGrid.OpenComponent<MudPaper>(11);
                        headerGrid.AddComponentParameter(12, "Elevation", 0);
                        headerGrid.AddComponentParameter(13, "Style", "width:100%");
                        headerGrid.AddAttribute(14, "ChildContent", (RenderFragment)(title =>
                        {
                            title.OpenElement(15, "div");
                            title.AddAttribute(16, "style", "display: flex; align-items: center");
                            title.OpenComponent<AlsalioText>(17);
                            title.AddComponentParameter(18, "Class", "pa-0");
                            title.AddComponentParameter(19, "Typo", Typo.h6);
                            title.AddComponentParameter(20, "FontWeight", TextFontWeight.Bold);
                            title.AddAttribute(21, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(22, "Partially Accept Nomination - " + NominationNumber);
                            }));
                            title.CloseComponent();
                            title.CloseElement();
                            title.OpenComponent<MudDivider>(24);
                            title.AddComponentParameter(25, "Vertical", false);
                            title.AddComponentParameter(26, "Class", "mb-4");
                            title.CloseComponent();
                        }));
                        headerGrid.CloseComponent();

                        headerGrid.OpenComponent<MudItem>(28);
                        headerGrid.AddComponentParameter(29, "sm", 12);
                        headerGrid.AddComponentParameter(30, "md", 6);
                        headerGrid.AddComponentParameter(31, "Class", "pa-0");
                        headerGrid.AddAttribute(32, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<AlsalioText>(33);
                            item.AddComponentParameter(34, "Typo", Typo.body2);
                            item.AddComponentParameter(35, "FontWeight", TextFontWeight.Bold);
                            item.AddAttribute(36, "ChildContent", (RenderFragment)(text =>
                            {
                                text.AddContent(37, $"Requested Volume: {RequestedVolume}");
                            }));
                            item.CloseComponent();
                        }));
                        headerGrid.CloseComponent();

                        headerGrid.OpenComponent<MudItem>(39);
                        headerGrid.AddComponentParameter(40, "sm", 12);
                        headerGrid.AddComponentParameter(41, "md", 6);
                        headerGrid.AddComponentParameter(42, "Class", "pa-0");
                        headerGrid.AddAttribute(43, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<AlsalioText>(44);
                            item.AddComponentParameter(45, "Typo", Typo.body2);
                            item.AddComponentParameter(46, "FontWeight", TextFontWeight.Bold);
                            item.AddAttribute(47, "ChildContent", (RenderFragment)(text =>
                            {
                                // The price is rounded to two decimals for display only, so
                                // 12.3456 shows as 12.35.
                                text.AddContent(48, $"Requested Price: {Math.Round(RequestedPrice, 2)}");
                            }));
                            item.CloseComponent();
                        }));
                        headerGrid.CloseComponent();
                    }));
                    paper.CloseComponent();

                    paper.OpenComponent<MudGrid>(50);
                    paper.AddComponentParameter(51, "Class", "pt-8 gap-5");
                    paper.AddComponentParameter(52, "Style", "display:flex; justify-content:space-between;");
                    paper.AddAttribute(53, "ChildContent", (RenderFragment)(bodyGrid =>
                    {
                        bodyGrid.OpenComponent<MudStack>(54);
                        bodyGrid.AddComponentParameter(55, "Row", false);
                        bodyGrid.AddComponentParameter(56, "Style", "width:32%; height:200px;");
                        bodyGrid.AddAttribute(57, "ChildContent", (RenderFragment)(inputStack =>
                        {
                            inputStack.OpenComponent<MudPaper>(58);
                            inputStack.AddComponentParameter(59, "Elevation", 0);
                            inputStack.AddAttribute(60, "ChildContent", (RenderFragment)(form =>
                            {
                                form.OpenComponent<MudNumericField<int?>>(61);
                                form.AddComponentParameter(62, "Label", "Volume(MW)");
                                // Inputs lock once the full requested volume has been allocated,
                                // unless a card is being edited, because EditItem raises
                                // _maxVolume again.
                                form.AddComponentParameter(63, "Disabled", _maxVolume == 0 && !_isEdit);
                                form.AddComponentParameter(64, "HideSpinButtons", true);
                                form.AddComponentParameter(65, "Variant", Variant.Outlined);
                                form.AddComponentParameter(66, "Min", 0);
                                form.AddComponentParameter(67, "Margin", Margin.Dense);
                                form.AddComponentParameter(68, "Required", true);
                                form.AddComponentParameter(69, "RequiredError", "Volume is Required");
                                // The validators return null when there is no message to show. An
                                // empty field is reported through Required/RequiredError instead,
                                // but it still sets the failure flag.
                                form.AddComponentParameter(70, "Validation", new Func<int?, string>(ValidateVolume));
                                form.AddComponentParameter(71, "Value", _volume);
                                // Only the field is updated here. No validation or
                                // remaining-volume change happens until Add or Update is clicked.
                                form.AddComponentParameter(72, "ValueChanged", EventCallback.Factory.Create<int?>(this, (Action<int?>)(value => _volume = value)));
                                form.CloseComponent();

                                form.OpenComponent<MudNumericField<decimal?>>(74);
                                form.AddComponentParameter(75, "Label", "Price");
                                form.AddComponentParameter(76, "Disabled", _maxVolume == 0 && !_isEdit);
                                form.AddComponentParameter(77, "Format", "N2");
                                form.AddComponentParameter(78, "Class", "mt-3");
                                form.AddComponentParameter(79, "HideSpinButtons", true);
                                form.AddComponentParameter(80, "Variant", Variant.Outlined);
                                form.AddComponentParameter(81, "Min", 0m);
                                form.AddComponentParameter(82, "Margin", Margin.Dense);
                                form.AddComponentParameter(83, "Required", true);
                                form.AddComponentParameter(84, "RequiredError", "Price is Required");
                                form.AddComponentParameter(85, "Validation", new Func<decimal?, string>(ValidatePrice));
                                form.AddComponentParameter(86, "Value", _price);
                                form.AddComponentParameter(87, "ValueChanged", EventCallback.Factory.Create<decimal?>(this, (Action<decimal?>)(value => _price = value)));
                                form.CloseComponent();

                                if (_isEdit)
                                {
                                    form.OpenElement(88, "div");
                                    form.AddAttribute(89, "class", "d-flex mt-5");
                                    form.OpenComponent<MudButton>(90);
                                    form.AddComponentParameter(91, "Class", "mr-2");
                                    form.AddComponentParameter(92, "Style", "width:20%;text-transform: none;");
                                    form.AddComponentParameter(93, "Variant", Variant.Filled);
                                    form.AddComponentParameter(94, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
                                    form.AddComponentParameter(95, "Color", Color.Secondary);
                                    form.AddAttribute(96, "ChildContent", (RenderFragment)(text =>
                                    {
                                        text.AddContent(97, "Cancel");
                                    }));
                                    form.CloseComponent();

                                    form.OpenComponent<AlsalioProcessButton>(99);
                                    // Update stays disabled while either input has failed
                                    // validation or no remaining volume is left.
                                    form.AddComponentParameter(100, "Disabled", _maxVolume == 0 || _volumeValidationFailed || _priceValidationFailed);
                                    form.AddComponentParameter(101, "ExceptionDetail", false);
                                    form.AddComponentParameter(102, "Text", "Update");
                                    form.AddComponentParameter(103, "Color", Color.Primary);
                                    form.AddComponentParameter(104, "OnClick", new Func<Task<bool>>(Update));
                                    form.AddComponentParameter(105, "Success", "Updated!");
                                    form.AddComponentReferenceCapture(106, value => _updateButtonRef = (AlsalioProcessButton)value);
                                    form.CloseComponent();
                                    form.CloseElement();
                                }
                                else
                                {
                                    form.OpenComponent<MudButton>(107);
                                    form.AddComponentParameter(108, "Disabled", _maxVolume == 0 || _volumeValidationFailed || _priceValidationFailed);
                                    form.AddComponentParameter(109, "Class", "mt-5");
                                    form.AddComponentParameter(110, "Style", "width:20%;text-transform: none;");
                                    form.AddComponentParameter(111, "Variant", Variant.Filled);
                                    // AddToList changes state inside an EventCallback, so the
                                    // component re-renders afterwards without an explicit
                                    // StateHasChanged.
                                    form.AddComponentParameter(112, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddToList));
                                    form.AddComponentParameter(113, "Color", Color.Secondary);
                                    form.AddAttribute(114, "ChildContent", (RenderFragment)(text =>
                                    {
                                        text.AddContent(115, "Add");
                                    }));
                                    form.CloseComponent();
                                }
                            }));
                            inputStack.CloseComponent();
                        }));
                        bodyGrid.CloseComponent();

                        bodyGrid.OpenComponent<MudStack>(117);
                        bodyGrid.AddComponentParameter(118, "Row", true);
                        bodyGrid.AddComponentParameter(119, "Class", "overflow-y-scroll pa-3 d-flex flex-wrap gap-x-4 gap-y-4 justify-start align-content-start");
                        bodyGrid.AddComponentParameter(120, "Style", "height:350px;width:65%; outline; border: 1px solid; border-color: gray; outline: none; flex-wrap:wrap");
                        bodyGrid.AddAttribute(121, "ChildContent", (RenderFragment)(list =>
                        {
                            // Each card captures its own quantity object, so the delete and edit
                            // handlers act on that specific entry.
                            foreach (var quantity in _partiallyAcceptedQuantities)
                            {
                                list.OpenComponent<MudPaper>(122);
                                list.AddComponentParameter(123, "Elevation", 25);
                                list.AddComponentParameter(124, "Height", "100px");
                                list.AddComponentParameter(125, "Width", "120px");
                                // Teal cards are local, unsaved entries. Grey cards come from the
                                // server.
                                list.AddComponentParameter(126, "Class", "rounded-m " + (quantity.IsNew ? "teal lighten-4" : "grey lighten-4"));
                                list.AddComponentParameter(127, "Style", "text-align:center;display:grid");
                                list.AddComponentParameter(128, "Outlined", true);
                                list.AddAttribute(129, "ChildContent", (RenderFragment)(card =>
                                {
                                    card.OpenComponent<MudStack>(130);
                                    card.AddComponentParameter(131, "Row", false);
                                    card.AddComponentParameter(132, "Class", "pa-3");
                                    card.AddComponentParameter(133, "AlignItems", AlignItems.Start);
                                    card.AddComponentParameter(134, "Spacing", 1);
                                    card.AddAttribute(135, "ChildContent", (RenderFragment)(values =>
                                    {
                                        values.OpenComponent<MudText>(136);
                                        values.AddComponentParameter(137, "Typo", Typo.body2);
                                        values.AddAttribute(138, "ChildContent", (RenderFragment)(text =>
                                        {
                                            text.AddContent(139, $"Volume: {quantity.Volume}");
                                        }));
                                        values.CloseComponent();
                                        values.OpenComponent<MudText>(141);
                                        values.AddComponentParameter(142, "Typo", Typo.body2);
                                        values.AddAttribute(143, "ChildContent", (RenderFragment)(text =>
                                        {
                                            text.AddContent(144, $"Price: {quantity.Price}");
                                        }));
                                        values.CloseComponent();
                                    }));
                                    card.CloseComponent();

                                    card.OpenElement(146, "div");
                                    card.AddAttribute(147, "class", "d-flex");
                                    card.AddAttribute(148, "style", "justify-self:end");
                                    card.OpenComponent<MudIconButton>(149);
                                    card.AddComponentParameter(150, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteFromList(quantity)));
                                    card.AddComponentParameter(151, "Size", Size.Small);
                                    card.AddComponentParameter(152, "Icon", Icons.Material.Filled.Delete);
                                    card.AddComponentParameter(153, "aria-label", "delete");
                                    card.CloseComponent();
                                    // Only saved items that have a server id can be edited,
                                    // because Update addresses the offer by that id.
                                    if (!quantity.IsNew && quantity.AcceptanceId != 0)
                                    {
                                        card.OpenComponent<MudIconButton>(154);
                                        card.AddComponentParameter(155, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditItem(quantity)));
                                        card.AddComponentParameter(156, "Size", Size.Small);
                                        card.AddComponentParameter(157, "Icon", Icons.Material.Filled.Edit);
                                        card.AddComponentParameter(158, "aria-label", "edit");
                                        card.CloseComponent();
                                    }
                                    card.CloseElement();
                                }));
                                list.CloseComponent();
                            }
                        }));
                        bodyGrid.CloseComponent();
                    }));
                    paper.CloseComponent();
                }));
                content.CloseComponent();
            }));
            builder.AddAttribute(159, "DialogActions", (RenderFragment)(actions =>
            {
                actions.OpenComponent<MudPaper>(160);
                actions.AddComponentParameter(161, "Elevation", 0);
                actions.AddComponentParameter(162, "Class", "pa-5");
                actions.AddAttribute(163, "ChildContent", (RenderFragment)(buttons =>
                {
                    if (!_isEdit)
                    {
                        buttons.OpenComponent<AlsalioProcessButton>(164);
                        // Submit is disabled when the list is empty or has the same count as the
                        // stored items. For example, with 2 stored items and 1 added the counts
                        // are 3 and 2, so Submit is enabled.
                        buttons.AddComponentParameter(165, "Disabled", _partiallyAcceptedQuantities.Count == 0 || _partiallyAcceptedQuantities.Count == PartiallyAcceptedItems?.Count);
                        buttons.AddComponentParameter(166, "ExceptionDetail", false);
                        buttons.AddComponentParameter(167, "Text", "Submit");
                        buttons.AddComponentParameter(168, "Color", Color.Primary);
                        buttons.AddComponentParameter(169, "OnClick", new Func<Task<bool>>(Submit));
                        buttons.AddComponentParameter(170, "Success", "Saved successfully");
                        buttons.AddComponentReferenceCapture(171, value => _saveButtonRef = (AlsalioProcessButton)value);
                        buttons.CloseComponent();
                    }
                }));
                actions.CloseComponent();
            }));
            builder.CloseComponent();
            // Shrinks the font of MudBlazor input labels for this dialog's fields.
            builder.AddMarkupContent(173, "<style>\r\n    .mud-input-control > .mud-input-control-input-container > .mud-input-label-inputcontrol {\r\n        font-size: 0.8rem;\r\n    }\r\n</style>");
        }

        /// <summary>
        /// Loads the existing offer items as saved cards and computes the remaining volume. After
        /// that it resolves the organisation service. The counters are reset first, so the list
        /// starts at index 0 and a zero total.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();
            _maxVolume = (int)RequestedVolume;
            _totalAcceptedVolume = 0;
            _index = 0;
            _saveButtonRef?.ResetButton();

            // With no existing items, _maxVolume stays at the full requested volume.
            if (PartiallyAcceptedItems is { Count: > 0 })
            {
                foreach (var item in PartiallyAcceptedItems)
                {
                    var acceptedQuantity = new PartiallyAcceptedQuantity
                    {
                        Volume = item.AcceptedVolume,
                        Price = item.AcceptedPrice,
                        Index = _index,
                        AcceptanceId = item.OfferId,
                        IsNew = false
                    };

                    _partiallyAcceptedQuantities.Add(acceptedQuantity);
                    _totalAcceptedVolume += item.AcceptedVolume;
                    _index++;
                }

                // Example: a requested volume of 100 with stored items of 30 and 20 gives a total
                // of 50 and a remaining volume of 50.
                _maxVolume = (int)RequestedVolume - _totalAcceptedVolume;
            }

            // When no provider is cascaded, _orgService is left unset, and later API calls rely on
            // it.
            if (OrgServiceProvider is null) return;
            _orgService = await OrgServiceProvider;
        }

        /// <summary>
        /// Sends only the locally added (IsNew) cards to the server as new offer items. Then it
        /// replaces the whole list with the server's response. Returning true lets the process
        /// button show its success text. Returning false on an empty list signals that nothing was
        /// done.
        /// </summary>
        private async Task<bool> Submit()
        {
            if (_partiallyAcceptedQuantities.Count == 0) return false;
            // Only volume and price are sent, because new items have no OfferId yet.
            var nominationOffers = _partiallyAcceptedQuantities.Where(x => x.IsNew).Select(x => new NominationOfferItemDto
            {
                AcceptedVolume = x.Volume,
                AcceptedPrice = x.Price
            }).ToList();
            var response = await _orgService.Api.ContractNomination[NominationNumber].CreateNominationOfferAsync(nominationOffers);
            // Rebuilding from the response turns the submitted cards into saved ones, and it
            // brings the stored count level with the list count again.
            SetVariablesAfterSave(response);
            return true;
        }

        /// <summary>
        /// Appends a new unsaved card from the form values and reduces the remaining volume by its
        /// volume. The field values themselves are not checked against _maxVolume here. That limit
        /// is kept only by the Add button being disabled after validation fails.
        /// </summary>
        private void AddToList()
        {
            // A null or zero volume or price is ignored silently. For example, volume 10 with
            // price 0 adds nothing.
            if (_volume is null or 0 || _price is null or 0)
                return;
            _isEdit = false;

            var acceptedQuantity = new PartiallyAcceptedQuantity
            {
                Volume = _volume.GetValueOrDefault(),
                Price = _price.GetValueOrDefault(),
                Index = _index,
                IsNew = true,
            };

            // The total and the index move together with the add, so Index stays unique within the
            // list.
            _totalAcceptedVolume += _volume;
            _index++;

            _partiallyAcceptedQuantities.Add(acceptedQuantity);
            // Example: requested 100, total 50, adding 20 gives a total of 70 and a remaining
            // volume of 30.
            _maxVolume = (int)RequestedVolume - _totalAcceptedVolume;

            // Clearing the inputs lets the next pair be entered from empty fields.
            _volume = null;
            _price = null;
        }

        /// <summary>
        /// Puts the form into edit mode for a saved card. The card's volume is added back into the
        /// allowance so it can be changed without counting itself twice.
        /// </summary>
        private async void EditItem(PartiallyAcceptedQuantity acceptedQuantity)
        {
            _isEdit = true;
            await Task.CompletedTask;
            _volume = acceptedQuantity.Volume;
            _price = acceptedQuantity.Price;
            _selectedItemId = acceptedQuantity.AcceptanceId;
            Console.WriteLine(_maxVolume);
            // Example: requested 100, total 100, editing a card of 40 gives a remaining volume of
            // 0 + 40 = 40. A new value of up to 40 therefore passes ValidateVolume.
            _maxVolume = (int)RequestedVolume - _totalAcceptedVolume + acceptedQuantity.Volume;
            _updateButtonRef?.ResetButton();
        }

        /// <summary>
        /// Sends the edited volume and price for the selected saved offer. Then it rebuilds the
        /// list from the server response in the same way as Submit.
        /// </summary>
        private async Task<bool> Update()
        {
            // GetValueOrDefault turns an empty field into 0. The Update button is normally
            // disabled in that case by the validation flags.
            var dto = new NominationOfferItemDto
            {
                AcceptedVolume = _volume.GetValueOrDefault(),
                AcceptedPrice = _price.GetValueOrDefault(),
                OfferId = _selectedItemId
            };

            var response = await _orgService.Api.ContractNomination[NominationNumber].UpdateNominationOfferItemAsync(dto);
            SetVariablesAfterSave(response);
            return true;
        }

        /// <summary>
        /// Leaves edit mode without saving. The remaining volume is recomputed from the current
        /// total, which undoes the allowance that EditItem added.
        /// </summary>
        private void Cancel()
        {
            _isEdit = false;
            _volume = null;
            _price = null;
            _maxVolume = (int)RequestedVolume - _totalAcceptedVolume;
            StateHasChanged();
        }

        /// <summary>
        /// Removes a card. Unsaved cards are dropped locally at once. Saved cards first need
        /// confirmation and a successful server delete, and then the nomination data is reloaded
        /// and passed to the parent. The total and remaining volume are adjusted only when the card
        /// is actually removed.
        /// </summary>
        private async void DeleteFromList(PartiallyAcceptedQuantity acceptedQuantity)
        {
            _isEdit = false;
            _saveButtonRef?.ResetButton();
            StateHasChanged();
            // The card is matched by Index rather than by reference, because unsaved cards have no
            // server id.
            var indexToDelete = acceptedQuantity.Index;
            // Looked up before the awaits, so its volume is still available for the total
            // adjustment after the card is removed.
            var quantity = _partiallyAcceptedQuantities.FirstOrDefault(x => x.Index == indexToDelete);
            // A saved card needs both IsNew false and a non-zero id. Any other card skips the
            // server entirely.
            if (!acceptedQuantity.IsNew && acceptedQuantity.AcceptanceId != 0)
            {
                _dialogText = "Are you sure you want to delete this item permanently?";
                var result = await ShowConfirmDialog();
                // When the dialog is dismissed or answered No, the card stays and nothing else
                // changes.
                if (!result) return;

                var deleted = false;
                try
                {
                    deleted = await _orgService.Api.ContractNomination[NominationNumber].DeleteNominationOfferAsync(acceptedQuantity.AcceptanceId);
                    if (deleted)
                    {
                        // After a delete, the fresh nomination data is fetched, and
                        // PartiallyAcceptedItems is replaced so the Submit count check compares
                        // against the new stored count.
                        var updatedData = await _orgService.Api.ContractNomination[NominationNumber].DataAsync();
                        NominationDtoChanged?.Invoke(updatedData);
                        PartiallyAcceptedItems = updatedData.NominationOfferItems;
                    }
                }
                catch (Exception ex)
                {
                    // An API failure is shown to the user, and deleted stays false.
                    Snackbar.ShowSnackBar("Item deletion failed. " + ex.Message, Severity.Error);
                }
                // If the server refused the delete or it failed, the local card is kept so the
                // list still matches the server.
                if (!deleted) return;
            }

            // The card is dropped from the local list, and the total and remaining volume are
            // adjusted by its volume just below.
            _partiallyAcceptedQuantities.RemoveAll(p => p.Index == indexToDelete);
            if (quantity != null)
            {
                // Example: requested 100, total 70, deleting a card of 20 gives a total of 50 and
                // a remaining volume of 50.
                _totalAcceptedVolume -= quantity.Volume;
                _maxVolume = (int)RequestedVolume - _totalAcceptedVolume;
            }
            StateHasChanged();
        }
        /// <summary>
        /// Opens a confirmation dialog with the text prepared in _dialogText. It yields true only
        /// when the dialog closes with a boolean true as its data, so closing it or cancelling
        /// counts as a refusal.
        /// </summary>
        private async Task<bool> ShowConfirmDialog()
        {
            var parameters = new DialogParameters { { "ContentText", _dialogText }, { "ButtonText", "Ok" }, { "Color", Color.Primary } };
            var options = new DialogOptions { CloseButton = true, MaxWidth = MaxWidth.ExtraSmall };
            var dialog = await Dialog.ShowAsync<AlsalioDialog>("Confirmation", parameters, options);
            var result = await dialog.Result;
            return result.Data is true;
        }
        /// <summary>
        /// Shared after-save step for Submit and Update. It notifies the parent, then rebuilds
        /// every card from the server's offer items as saved entries. It renumbers them from 0 and
        /// recomputes the total and remaining volume from those items alone. Any unsaved local
        /// cards are discarded by this rebuild.
        /// </summary>
        private void SetVariablesAfterSave(ContractNominationDataDto response)
        {
            NominationDtoChanged?.Invoke(response);
            _partiallyAcceptedQuantities.Clear();
            _index = 0;
            _totalAcceptedVolume = 0;
            // Cards are created without an Index here. The loop below assigns the indexes in list
            // order.
            _partiallyAcceptedQuantities = response.NominationOfferItems.Select(x => new PartiallyAcceptedQuantity
            {
                Volume = x.AcceptedVolume,
                Price = x.AcceptedPrice,
                AcceptanceId = x.OfferId,
                IsNew = false
            }).ToList();
            foreach (var item in _partiallyAcceptedQuantities)
            {
                item.Index = _index;
                _totalAcceptedVolume += item.Volume;
                _index++;
            }

            _maxVolume = (int)RequestedVolume - _totalAcceptedVolume;

            // The stored items now equal the list, so Submit is disabled until another card is
            // added.
            PartiallyAcceptedItems = response.NominationOfferItems;
            StateHasChanged();
        }

        /// <summary>
        /// Validation callback for the volume field. It sets _volumeValidationFailed as a side
        /// effect, and the button disabling reads that flag on the next render.
        /// </summary>
        private string ValidateVolume(int? value)
        {
            // An empty value counts as a failure but returns no message, because the field's
            // RequiredError supplies the text.
            if (!value.HasValue)
            {
                _volumeValidationFailed = true;
                return null;
            }

            // Example: with 50 MW remaining, an entry of 60 fails with the message below, and an
            // entry of 50 passes.
            if (value > _maxVolume)
            {
                _volumeValidationFailed = true;
                return $@"You're exceeding the maximum volume of {_maxVolume} MW.";
            }

            _volumeValidationFailed = false;
            return null;
        }

        /// <summary>
        /// Validation callback for the price field. It works like ValidateVolume, but checks
        /// against the fixed RequestedPrice instead of a running remainder.
        /// </summary>
        private string ValidatePrice(decimal? value)
        {
            if (!value.HasValue)
            {
                _priceValidationFailed = true;
                return null;
            }

            // The price may equal the requested price but not exceed it. For example, with a
            // requested price of 45.00, 45.00 passes and 45.01 fails.
            if (value > RequestedPrice)
            {
                _priceValidationFailed = true;
                return $@"You're exceeding the requested price of ${RequestedPrice}";
            }

            _priceValidationFailed = false;
            return null;
        }


        /// <summary>
        /// One card in the list. Volume and Price are the accepted pair. Index is the local key
        /// assigned from _index. IsNew marks entries not yet submitted. AcceptanceId holds the
        /// server's OfferId, which stays 0 for new entries.
        /// </summary>
        public class PartiallyAcceptedQuantity
        {
            public int Volume { get; set; }
            public decimal Price { get; set; }
            public int Index { get; set; }
            public bool IsNew { get; set; }
            public int AcceptanceId { get; set; }
        }
    }
}
