/*
 * Loads the account's "site" diagram when the component initializes and records whether the
 * diagram came back with nodes; with no account number the load is skipped and both flags stay
 * false.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using MudBlazor;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Accounts.Tabs;

[Authorize]
public partial class AccountSite
{
    [Parameter] 
    public string OrgCode { get; set; } = string.Empty;
    [Parameter] 
    public AccountDetailViewModel AccountDetail { get; set; } = null!;
    [CascadingParameter] public required OrgService OrgService { get; set; }
    
    private bool _loading;
    private DiagramDto? _siteDiagramDto;
    private bool _haveSiteValue;

    protected override async Task OnInitializedAsync()
    {
        // AccountDetail may still be null at runtime despite its declaration, so the number falls
        // back to empty and the method returns early.
        var accountNumber = AccountDetail?.AccountNumber ?? string.Empty;
        if(string.IsNullOrWhiteSpace(accountNumber))
        {
            return;
        }
        _loading = true;
        _siteDiagramDto = await OrgService.Api.Account[accountNumber].GetDiagram("site");

        // Only a non-null Nodes collection sets _haveSiteValue; an empty collection still counts.
        if (_siteDiagramDto?.Nodes != null)
        {
            _haveSiteValue = true;
        }
        _loading = false;
    }
}
