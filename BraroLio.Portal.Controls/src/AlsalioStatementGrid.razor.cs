/*
 * Blazor grid component for statement rows: it copies the grid's selection into a local list, then
 * forwards it to the parent through a callback. It also builds organisation-scoped links for
 * statements and accounts, and hands view clicks to a parent-supplied action.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using System.Globalization;
using System.Security.Claims;
using BraroLio.Portal.Controls.ViewModels.Finance;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Controls
{
    public partial class AlsalioStatementGrid : AlsalioControlComponentBase
    {
        private List<StatementViewModel> _itemSelected = [];

        private readonly CultureInfo _cultureInfo = new("en-AU");


        [Parameter]
        public List<StatementViewModel> Items { get; set; }

        [Parameter]
        public bool Loading { get; set; }

        [Parameter]
        public Action<string> OpenStatementDialog { get; set; }

        [Parameter]
        public EventCallback<IEnumerable<StatementViewModel>> OnSelectedItemsChange { get; set; }

        private AlsalioDataGrid<StatementViewModel> _alsalioDataGrid = new();

        private void OnSelectedItemsChanged(IEnumerable<StatementViewModel> items)
        {
            // ToList makes a new list, so the parent gets its own copy rather than the grid's
            // sequence.
            _itemSelected = items.ToList();
            // If the parent bound no handler, this default EventCallback does nothing.
            OnSelectedItemsChange.InvokeAsync(_itemSelected);
        }

        private string GetStatementUrl(string statementNumber)
        {
            // With OrgCode "ABC" and statement "S1", this gives "/Org/ABC/Finance/Statement/S1".
            return $"/Org/{OrgCode}/Finance/Statement/{statementNumber}";
        }

        private string GetAccountUrl(string accountNumber)
        {
            return $"/Org/{OrgCode}/Account/{accountNumber}/General";
        }

        private void OnViewClick(string statementNumber)
        {
            // Without a parent action, clicking view does nothing.
            if (OpenStatementDialog != null)
            {
                OpenStatementDialog.Invoke(statementNumber);
            }
        }


        public void ResetSelectedItems()
        {
            // Resetting goes through the grid instance held in this field.
            _alsalioDataGrid.OnResetClick();
        }
    }
}
