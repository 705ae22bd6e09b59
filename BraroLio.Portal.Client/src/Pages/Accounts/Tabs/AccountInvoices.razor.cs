/*
 * Razor component code-behind that lists an account's invoices through a grid page. On
 * initialization it builds the grid parameters: GetTableDataAsync supplies the rows, OnRowClick
 * handles clicks, and InvoiceNumber is the initial search text. GetTableDataAsync returns an empty
 * table with zero items and clears the loading flag. Each row click flips the PDF path between two
 * files and asks for a re-render.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Controls.ViewModels.Finance;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Accounts.Tabs;

[Authorize]
public partial class AccountInvoices
{
    [Parameter] public string OrgCode { get; set; } = string.Empty;
    [Parameter] public string AccountNumber { get; set; } = string.Empty;
    [Parameter] public string InvoiceNumber { get; set; } = string.Empty;
        
    private AlsalioGridPageParameters<InvoiceViewModel>? _gridPageParameters;
    private AlsalioGridPage<InvoiceViewModel>? _alsalioGridPage;
    private bool _isLoading = true;
    [Parameter] public IService PortalService { get; set; } = null!;

    protected override async Task OnInitializedAsync()
    {
        // InitialSearchString takes InvoiceNumber, which defaults to an empty string when the
        // parent passes none.
        _gridPageParameters = new AlsalioGridPageParameters<InvoiceViewModel>()
        {
            ServerDataApiAsync = GetTableDataAsync,
            OnRowClick = OnRowClick,
            InitialSearchString = InvoiceNumber
        };
        await base.OnInitializedAsync();
    }

    private string _pdfUrl = "./PATest2-invoice-1.pdf";
    /// <summary>
    /// Alternates _pdfUrl on every click, whichever row was clicked: the first click sets
    /// invoice-2, the second sets invoice-1 again. StateHasChanged then requests a re-render after
    /// the change.
    /// </summary>
    Task OnRowClick(InvoiceViewModel item)
    {
        if (_pdfUrl == "./PATest2-invoice-1.pdf")
        {
            _pdfUrl = "./PATest2-invoice-2.pdf";
        }
        else
        {
            _pdfUrl = "./PATest2-invoice-1.pdf";
        }
        
 
        
        Console.WriteLine("OnRowClick");
        StateHasChanged();
        return Task.CompletedTask;
    }
    private Task<TableData<InvoiceViewModel>> GetTableDataAsync(TableState state, List<AlsalioGridPageFilterItemViewModel> filterItems)
    {
        // Only null is caught here; the default empty strings pass on to the empty result below.
        if (OrgCode == null || AccountNumber == null)
        {
            return Task.FromResult(new TableData<InvoiceViewModel>());
        }

        // _isLoading starts true and is cleared only here, after the null check, followed by a
        // re-render.
        _isLoading = false;
        StateHasChanged();
            
        return Task.FromResult(new TableData<InvoiceViewModel>()
        {
            Items = new List<InvoiceViewModel>(),  
            TotalItems = 0
        });
    }
}
