/*
 * Hands descendant components a cascading task that resolves the organisation service for the
 * current org code. On initialisation the org code comes from a login call when the portal service
 * has none and the user is signed in, and from the portal service otherwise. After each navigation
 * the handler compares the portal service's org code with the stored one. On a real change it
 * starts a new lookup and re-renders. Dispose removes that handler again.
 */
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Components.Pages;

[Authorize]
public class AlsalioAuthenticationState : ComponentBase,IDisposable
{
    [CascadingParameter] public required Task<AuthenticationState> AuthState { get; set; }
    [Parameter] public RenderFragment ChildContent { get; set; }
    [Inject] private AlsalioPortalService AlsalioPortalService { get; set; }
    /// <summary>
    /// Null until initialisation reaches the assignment below, and the render tree shows none of
    /// ChildContent while it is null. It is replaced on each org change and never set back to null.
    /// </summary>
    private Task<OrgService>? _orgServiceProvider;
    private string _orgCode = string.Empty;
    
    public async Task<OrgService> GetOrgService()
    {
        var user = (await AuthState).User;
        try
        {
            return await AlsalioPortalService.AuthenticatedAlsalio(user).OrgAsync(_orgCode);
        }
        catch (Exception e)
        {
            Console.WriteLine("GetOrgService [" + _orgCode + "] - fail - " + e.Message);
            // Any failure of the authenticated lookup is retried once with a null user for the
            // same org code. An exception from this second call reaches whoever awaits the task.
            return await AlsalioPortalService.AuthenticatedAlsalio(null).OrgAsync(_orgCode);
        }
        
    }
    

    public void Dispose()
    {
        Console.WriteLine("GetOrgService - dispose  ");
        AlsalioPortalService.Navigation().Manager.LocationChanged -= NavManager_LocationChanged;
    }

    protected override async Task OnInitializedAsync()
    {
        var authState = await AuthState;
        if (string.IsNullOrEmpty(AlsalioPortalService.OrgCode) && authState.User.IsAuthenticated())
        {
            // Runs only when the portal service has no org code yet and the user is signed in. The
            // login result supplies the org to open and stores it, together with the default home,
            // in the static fields of NavigationExtensions.
            var loginInfo = await AlsalioPortalService.LoginAsync(authState.User, false);
            _orgCode = loginInfo.LastOrg;
            NavigationExtensions.LastOrg = _orgCode;
            NavigationExtensions.DefaultHome=loginInfo.DefaultHome;

        }
        else
        {
            _orgCode = AlsalioPortalService.OrgCode;
        }
        AlsalioPortalService.Navigation().Manager.LocationChanged += NavManager_LocationChanged;
        // Started without awaiting, so children receive the pending task and can await it
        // themselves.
        _orgServiceProvider = GetOrgService();  
        // Saves the chosen org as the user's last org: a login returning LastOrg "abc" leads to an
        // update with "abc". A blank code, or exactly "unknown", is not sent.
        if (!String.IsNullOrWhiteSpace(_orgCode) && _orgCode != "unknown" && authState.User.IsAuthenticated())
        {
            Console.WriteLine("Update lastOrg to [" + _orgCode + "]");
            await AlsalioPortalService.Api.Me.UpdateMeAsync(new LoginUpdateDto { LastOrg = _orgCode });
        }

        Console.WriteLine("GetOrgService [" + _orgCode + "]- initialise  ");

        await base.OnInitializedAsync();
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        Console.WriteLine("GetOrgService  [" + _orgCode + "] - OnParametersSet");
    }

    protected override void OnAfterRender(bool firstRender)
    {
        base.OnAfterRender(firstRender);
        Console.WriteLine($"GetOrgService [{_orgCode}] - OnAfterRender {firstRender}");
    }


    private void NavManager_LocationChanged(object sender, LocationChangedEventArgs e)
    {
        var  selectedOrgCode = AlsalioPortalService.OrgCode;
        // Reacts only when the portal service reports a different, non-empty org code other than
        // "unknown" in any letter case. Navigation within the same org leaves the cascaded task
        // untouched.
        if ((selectedOrgCode != _orgCode) && (!String.IsNullOrEmpty(selectedOrgCode)) &&
            (!selectedOrgCode.Equals("unknown", StringComparison.OrdinalIgnoreCase)))
        {
            _orgCode = selectedOrgCode;
            Console.WriteLine("GetOrgService [" +_orgCode + "] - OrgChange  ");
            _orgServiceProvider = GetOrgService();
            StateHasChanged();
        }
    }
 
    protected override void BuildRenderTree(RenderTreeBuilder __builder)
    {
        __builder.OpenComponent(0, typeof(global::Microsoft.AspNetCore.Components.CascadingValue<Task<OrgService>>));
        __builder.AddComponentParameter(1, "Value", global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::System.Threading.Tasks.Task<OrgService>>(this._orgServiceProvider));
        __builder.AddAttribute(2, "ChildContent", (global::Microsoft.AspNetCore.Components.RenderFragment)((__builder2) => {
            if (_orgServiceProvider != null)
            {
                __builder2.AddContent(3, this.ChildContent);
            }
            }
        ));
        __builder.CloseComponent();
    }
}
