/*
 * Payment grid code-behind: the parent supplies rows and a loading flag, the selection is kept
 * only in a private list without notifying the parent, and helpers build org-scoped payment and
 * account links.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Globalization;
using BraroLio.Portal.Controls.ViewModels.Finance;

namespace BraroLio.Portal.Controls
{
    public partial class AlsalioPaymentGrid
    {
        [Parameter]
        public List<PaymentViewModel> Items { get; set; }

        [Parameter]
        public bool Loading { get; set; }

        private List<PaymentViewModel> _itemSelected = new();

        private CultureInfo _cultureInfo = new("en-AU");

        private void OnSelectedItemsChanged(IEnumerable<PaymentViewModel> items)
        {
            _itemSelected = items.ToList();
        }

        private string GetPaymentUrl(string paymentName)
        {
            return $"/Org/{OrgCode}/Finance/Payment/{paymentName}";
        }

        private string GetAccountUrl(string accountNumber)
        {
            // Account links end in "/General", so account "1001" under org "A1" gives
            // "/Org/A1/Account/1001/General".
            return $"/Org/{OrgCode}/Account/{accountNumber}/General";
        }
    }
}
