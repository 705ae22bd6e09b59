/*
 * Code-behind for an invoice grid: the parent supplies rows, a loading flag and callbacks, and the
 * component builds org-scoped links to sites, invoices and accounts. Selection changes are copied
 * and reported to the parent, and ResetSelectedItems clears the selection through the inner data
 * grid.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Globalization;
using BraroLio.Portal.Controls.ViewModels.Finance;

namespace BraroLio.Portal.Controls
{
    public partial class AlsalioInvoiceGrid
    {
        [Parameter]
        public List<InvoiceViewModel> Items { get; set; }

        [Parameter]
        public bool Loading { get; set; }

        [Parameter]
        public Action<string> OpenInvoiceDialog { get; set; }

        [Parameter]
        public EventCallback<IEnumerable<InvoiceViewModel>> OnSelectedItemsChange { get; set; }

        private List<InvoiceViewModel> _itemSelected = new();
        /// <summary>
        /// Fixed en-AU culture, so values formatted with it do not follow the server's current
        /// culture.
        /// </summary>
        private CultureInfo _cultureInfo = new("en-AU");

        private AlsalioDataGrid<InvoiceViewModel> _alsalioDataGrid = new();

        private const string _previewIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 2H8c-1.1 0-2 .9-2 2v12c0 1.1.9 2 2 2h12c1.1 0 2-.9 2-2V4c0-1.1-.9-2-2-2zm-8.5 7.5c0 .83-.67 1.5-1.5 1.5H9v2H7.5V7H10c.83 0 1.5.67 1.5 1.5v1zm5 2c0 .83-.67 1.5-1.5 1.5h-2.5V7H15c.83 0 1.5.67 1.5 1.5v3zm4-3H19v1h1.5V11H19v2h-1.5V7h3v1.5zM9 9.5h1v-1H9v1zM4 6H2v14c0 1.1.9 2 2 2h14v-2H4V6zm10 5.5h1v-3h-1v3z\"/>";

        private string GetSiteUrl(string siteCode)
        {
            // With OrgCode "A1" and siteCode "S9" this yields "/Org/A1/Site/S9".
            return $"/Org/{OrgCode}/Site/{siteCode}";
        }

        private void OnSelectedItemsChanged(IEnumerable<InvoiceViewModel> items)
        {
            // Copies the grid's selection into a new list before handing it to the parent
            // callback.
            _itemSelected = items.ToList();
            OnSelectedItemsChange.InvokeAsync(_itemSelected);
        }

        private string GetInvoiceUrl(string accountNumber, string invoiceNumber)
        {
            return $"/Org/{OrgCode}/Finance/Invoice/{invoiceNumber}";
        }

        private string GetAccountUrl(string accountNumber)
        {
            return $"/Org/{OrgCode}/Account/{accountNumber}/General";
        }

        private void OnViewClick(string invoiceNumber)
        {
            // If the parent passes no OpenInvoiceDialog, the view action does nothing.
            if (OpenInvoiceDialog != null)
            {
                OpenInvoiceDialog(invoiceNumber);
            }
        }

        public void ResetSelectedItems()
        {
            _alsalioDataGrid.OnResetClick();
        }

    }

}
