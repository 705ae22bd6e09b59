/*
 * Code-behind for a charges table that hides charges with group number 50 or above until the user
 * chooses to show all. Each parameter update reapplies the current filter, and footer totals are
 * formatted as currency.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Controls.Helpers;
using BraroLio.Settlements.FrontEnd.Models;

namespace BraroLio.Settlements.FrontEnd.Pages.CaseComponents;

[Authorize]
public partial class CaseCharges
{
    [Parameter]
    [EditorRequired]
    public List<SettlementCaseCharge> Charges { get; set; } = new();
    [Parameter]
    public bool IsDataLoading { get; set; }

    /// <summary>
    /// Filtered, sorted list that is displayed; rebuilt by OnShowAllChanged without changing
    /// Charges.
    /// </summary>
    private List<SettlementCaseCharge> _charges = new();

    private bool _showAll = false;
    /// <summary>
    /// Cutoff: group 49 is shown by default, group 50 only when _showAll is true.
    /// </summary>
    private int _energyChargeGroupNumber = 50;

    private string _cellStyle = "text-align: right;";

    /// <summary>
    /// An empty sequence sums to 0, so the footer still shows a formatted zero.
    /// </summary>
    private  string GetSumFooterTemplate<T>
       (IEnumerable<T> items, Func<T, decimal> selector)
    {
        return CurrencyHelper.FormatCurrency(
           items.Sum(selector), "C");
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Rebuilds the list on every parameter update according to _showAll.
        OnShowAllChanged(_showAll);
    }
    private void OnShowAllChanged(bool showAll)
    {
        _showAll = showAll;
        if (_showAll)
        {
            // OrderBy is stable, so charges sharing a group number keep their input order.
            _charges = Charges.OrderBy(x => x.ChargeGroupNumber).ToList();
        }
        else
        {
            _charges = Charges.Where(x => x.ChargeGroupNumber < _energyChargeGroupNumber)
                .OrderBy(x => x.ChargeGroupNumber).ToList();
        }
    }
}
