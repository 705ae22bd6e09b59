/*
 * Lets a trader build a list of counter-offers, each a volume and a price, against a nomination,
 * keeping their combined volume within the requested volume. On initialization, existing offers
 * from OfferItems are copied into a local list. AddToList adds unsaved rows, EditItem and Update
 * change one saved row, and DeleteFromList removes rows, asking for confirmation and calling the
 * API for saved ones. Submit and Update send data through the organization service API, and
 * SetVariablesAfterSave rebuilds the local list from the server response and passes that response
 * to NominationDtoChanged. The validators read _maxVolume, which most changes recompute as
 * RequestedVolume minus the summed volumes.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using BraroLio.Common;
using BraroLio.Portal.Client.Components.UI;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Dialogs;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Interface.ProgressivePurchasing;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Admin.ProgressivePurchasing.Trader.Nominations
{
    [Authorize]
    public partial class CounterOfferNomination : ComponentBase
    {
        [Inject] protected IDialogService Dialog { get; set; }

        [CascadingParameter]
        public Task<OrgService> OrgServiceProvider { get; set; }

        [Parameter]
        public string NominationNumber { get; set; } = string.Empty;
        [Parameter] public decimal RequestedVolume { get; set; }
        [Parameter] public decimal RequestedPrice { get; set; }

        #region Dialog

        /// <summary>
        /// Volume and price being entered or edited; AddToList and Cancel clear them back to null.
        /// </summary>
        private int? _volume;
        private decimal? _price;
        /// <summary>
        /// Remaining volume allowed for the next entry: RequestedVolume minus the summed volumes of
        /// listed offers, raised by the edited row's volume while editing.
        /// </summary>
        private int? _maxVolume;
        /// <summary>
        /// Running sum of listed offer volumes and the next row index; both are static, so they are
        /// reset at initialization and after each save.
        /// </summary>
        private static int? _totalAcceptedVolume;
        private static int _index;

        #endregion

        [Parameter] public Action<ContractNominationDataDto> NominationDtoChanged { get; set; }

        [Parameter]
        public List<NominationOfferItemDto> OfferItems { get; set; } = new List<NominationOfferItemDto>();
        List<OfferItem> _counterOfferItems = new();
        private OrgService _orgService;

        protected override async Task OnInitializedAsync()
        {
            await base.OnInitializedAsync();


            // Starts with the whole requested volume, truncated to int, as the limit, then
            // subtracts each existing offer's volume; for example, requested 100 with offers 30
            // and 20 gives _totalAcceptedVolume 50 and _maxVolume 50.
            _maxVolume = (int)RequestedVolume;
            _totalAcceptedVolume = 0;
            _index = 0;
            _saveButtonRef?.ResetButton();
            if (OfferItems != null && OfferItems.Count > 0)
            {
                foreach (var item in OfferItems)
                {
                    OfferItem counterOffer = new OfferItem
                    {
                        Volume = item.OfferVolume.GetValueOrDefault(),
                        Price = item.OfferPrice.GetValueOrDefault(),
                        Index = _index,
                        AcceptanceId = item.OfferId,
                        IsNew = false
                    };


                    _counterOfferItems.Add(counterOffer);

                    _totalAcceptedVolume = _totalAcceptedVolume + item.OfferVolume.GetValueOrDefault();
                    _index = _index + 1;
                }


                _maxVolume = (int)RequestedVolume - _totalAcceptedVolume;
            }

            // Without a cascaded provider _orgService stays null, and the API calls in Submit,
            // Update and DeleteFromList go through it.
            if (OrgServiceProvider == null)
            {
                return;
            }

            _orgService = await OrgServiceProvider;
           

        }

        /// <summary>
        /// Sends only rows marked IsNew, so rows already loaded from the server are not resent.
        /// Returns false only when the list is empty, and true after the response has been applied.
        /// </summary>
        private async Task<bool> Submit()
        {
            if (_counterOfferItems.Count == 0)
            {
                return false;
            }



            var data = _counterOfferItems
                .Where(x => x.IsNew)
                .Select(x => new NominationOfferItemDto
                {
                    OfferVolume = x.Volume,
                    OfferPrice = x.Price
                }).ToList();

            var response = await _orgService.Api.ContractNomination[NominationNumber].CreateNominationOfferAsync(data);
            SetVariablesAfterSave(response);
            return true;
        }



        /// <summary>
        /// Ignores the entry when volume or price is missing or zero. The new row gets the next
        /// local index and stays unsaved (IsNew) until Submit.
        /// </summary>
        private void AddToList()
        {
            if (_volume == null || _volume == 0 || _price == null || _price == decimal.Zero)
            {
                return;
            }

            _isEdit = false;

            OfferItem counterOffer = new OfferItem
            {
                Volume = _volume.GetValueOrDefault(),
                Price = _price.GetValueOrDefault(),
                Index = _index,
                IsNew = true
            };

            _totalAcceptedVolume = _totalAcceptedVolume + _volume;
            _index = _index + 1;

            _counterOfferItems.Add(counterOffer);
            _maxVolume = (int)RequestedVolume - _totalAcceptedVolume;
            _volume = null;
            _price = null;
        }

        /// <summary>
        /// Loads a saved row into the entry fields and remembers its server id for Update. The
        /// row's own volume is added back to _maxVolume so that re-entering it passes
        /// ValidateVolume: with 50 remaining and a 30 row selected, the limit becomes 80. Both
        /// validity flags are set so the form starts valid.
        /// </summary>
        private async void EditItem(OfferItem offer)
        {
            _isEdit = true;
            await Task.CompletedTask;
            _volume = offer.Volume;
            _price = offer.Price;
            _selectedItemId = offer.AcceptanceId;
            Console.WriteLine(_maxVolume);
            _maxVolume = _maxVolume + offer.Volume;
            _isValidPrice = true;
            _isValidVolume = true;
            _updateButtonRef?.ResetButton();
        }

        /// <summary>
        /// Sends the edited values under the remembered offer id, then rebuilds local state from
        /// the returned nomination.
        /// </summary>
        private async Task<bool> Update()
        {
            var data = new NominationOfferItemDto
            {
                OfferVolume = _volume.GetValueOrDefault(),
                OfferPrice = _price.GetValueOrDefault(),
                OfferId = _selectedItemId
            };
            var response = await _orgService.Api.ContractNomination[NominationNumber].UpdateNominationOfferItemAsync(data);
            SetVariablesAfterSave(response);
            return true;
        }

        /// <summary>
        /// Leaves edit mode and recomputes _maxVolume from the running total, undoing the increase
        /// made by EditItem.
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
        /// Rows that exist on the server (not new and with a nonzero AcceptanceId) need
        /// confirmation and a delete call; declining returns before anything is removed. After a
        /// successful delete the nomination is reloaded and passed to NominationDtoChanged.
        /// </summary>
        private async void DeleteFromList(OfferItem item)
        {
            _isEdit = false;
            _saveButtonRef?.ResetButton();
            StateHasChanged();
            int indexToDelete = item.Index;


            // Looked up before RemoveAll so its volume can still be subtracted from the total
            // afterwards.
            var q = _counterOfferItems.FirstOrDefault(x => x.Index == indexToDelete);

            if (!item.IsNew && item.AcceptanceId != 0)
            {
                _dialogText = "Are you sure you want to delete this item permanently?";

                var showConfirm = await ShowConfirmDialog();

                if (!showConfirm)
                {
                    return;
                }

                var response = await _orgService.Api.ContractNomination[NominationNumber]
                    .DeleteNominationOfferAsync(item.AcceptanceId);
                if (response)
                {
                    var nominationData = await _orgService.Api.ContractNomination[NominationNumber].DataAsync();
                    NominationDtoChanged?.Invoke(nominationData);
                    OfferItems = nominationData.NominationOfferItems;
                }
            }

            _counterOfferItems.RemoveAll(p => p.Index == indexToDelete);
            if (q != null)
            {
                _totalAcceptedVolume = _totalAcceptedVolume - q.Volume;
                _maxVolume = (int)RequestedVolume - _totalAcceptedVolume;
            }

            StateHasChanged();
        }

        private string _dialogText;

        /// <summary>
        /// Shows a confirmation dialog and reads its result data as a bool; a result without data,
        /// such as closing the dialog, counts as no.
        /// </summary>
        private async Task<bool> ShowConfirmDialog()
        {
            var parameters = new DialogParameters
            {
                { "ContentText", _dialogText },
                { "ButtonText", "Ok" },
                { "Color", Color.Primary }
            };
            var options = new DialogOptions
            {
                CloseButton = true,
                MaxWidth = MaxWidth.ExtraSmall
            };
            var dialog = await Dialog.ShowAsync<AlsalioDialog>("Confirmation", parameters, options);
            var result = await dialog.Result;
            if (result.Data == null) return false;
            return (bool)result.Data;
        }

        /// <summary>
        /// Replaces the local list with the server's offers, all marked as saved. It then numbers
        /// them from 0 and sums their volumes so that _index, _totalAcceptedVolume and _maxVolume
        /// match the server state.
        /// </summary>
        private void SetVariablesAfterSave(ContractNominationDataDto response)
        {
            NominationDtoChanged?.Invoke(response);
            _counterOfferItems.Clear();
            _index = 0;
            _totalAcceptedVolume = 0;
            _counterOfferItems = response.NominationOfferItems
                .Select(x => new OfferItem
                {
                    Volume = x.OfferVolume.GetValueOrDefault(),
                    Price = x.OfferPrice.GetValueOrDefault(),
                    AcceptanceId = x.OfferId,
                    IsNew = false
                }).ToList();
            foreach (var offer in _counterOfferItems)
            {
                offer.Index = _index;
                _totalAcceptedVolume = _totalAcceptedVolume + offer.Volume;
                _index++;
            }
            _maxVolume = (int)RequestedVolume - _totalAcceptedVolume;

            OfferItems = response.NominationOfferItems;
            StateHasChanged();
        }

        bool _isEdit;
        int _selectedItemId;
        bool _isValidPrice;
        bool _isValidVolume;

        /// <summary>
        /// Returns an error message, or null for valid input, and records the outcome in
        /// _isValidVolume. An empty value is invalid but shows no message; a value above
        /// _maxVolume, such as 60 when 50 remain, shows the limit.
        /// </summary>
        private string ValidateVolume(int? value)
        {
            if (value == null)
            {
                _isValidVolume = false;
                return null;
            }

            if (value > _maxVolume)
            {
                _isValidVolume = false;
                return $"You're exceeding the maximum volume of {_maxVolume} MW.";
            }

            _isValidVolume = true; return null;
        }

        /// <summary>
        /// Only records whether a price is present; it never returns a message.
        /// </summary>
        private string ValidatePrice(decimal? value)
        {
            _isValidPrice = value != null;
            return null;

        }



        AlsalioProcessButton _saveButtonRef;
        AlsalioProcessButton _updateButtonRef;

        /// <summary>
        /// One row in the local list. Index is the local key used to find and remove rows;
        /// AcceptanceId holds the server offer id and is 0 for rows not yet saved.
        /// </summary>
        public class OfferItem
        {
            public int Volume { get; set; }
            public decimal Price { get; set; }
            public int Index { get; set; }
            public bool IsNew { get; set; }
            public int AcceptanceId { get; set; }
        }
    }
}
