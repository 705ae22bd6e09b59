/*
 * Holds one organisation's context for a signed-in user: the org code, the user's data, claims and
 * the portal service. AllowedAccess first requires the resource to exist in the org's resource
 * list from the parent's MemoryCacheApi (Alsalio admins skip this), then lets
 * ClientSecurityService decide the permission. GetDefaultHomeOptions filters options through
 * AllowedAccess, and the org API comes from the parent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using System.Security.Claims;
using BraroLio.Portal.Model.Configurations;
using BraroLio.Portal.ClientSecurityService;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Controls.Extensions;

namespace BraroLio.Portal.Controls.General;

public class OrgService(
    string org,
    UserDataDto userInfo, 
    AlsalioPortalService parent,  
    ClaimsPrincipal claimsPrincipal,
    ClientSecurityService.ClientSecurityService clientSecurityService)
{
    private readonly AlsalioPortalService _parent = parent;

    public ClaimsPrincipal ClaimsPrincipal { get; } = claimsPrincipal;
    public async Task<bool> AllowedAccess(string resource, Permission permission, bool isAllowOrgAdmin = true)
    {
        if (UserDataDto == null)
        {
            return false;
        }
        resource = resource.Trim().ToLower(); // as the server looks resources up: names are stored lower-cased
        // A resource missing from the org's list is refused even when grants or org-admin rights
        // would allow it.
        if (! clientSecurityService.GetSecurityInfo(UserDataDto).IsAlsalioAdmin)
        {
            var resources = await GetResources();

            if (resources.Items.All(n => n.ResourceName != resource)) // Check that the resource we a re asking about is real.
            {
                return false;
            }
        }

        // GetSecurityInfo builds a new ClientSecurityInfo on each call; with isAllowOrgAdmin true,
        // org admins pass here.
        return clientSecurityService.GetSecurityInfo(UserDataDto).ValidateResource(resource, permission, isAllowOrgAdmin);
    }


    public string Url(string url)
    {
        return _parent.Navigation().Manager.GetOrgUrl(url);
    }

    public AlsalioPortalService Parent => _parent;

    public string Org => org;
    public UserDataDto UserDataDto => userInfo;
    public List<UserDataDto.CustomerItem> Customers => userInfo.Customers ?? new List<UserDataDto.CustomerItem>();


    public async Task<QueryResult<CustomerAccountDto>> AccountsForCustomer(string customer)
    {
        return await _parent.MemoryCacheApi.GetAccountForCustomer(org, customer);
    }
    public async Task<QueryResult<ResourceItemDto>> GetResources(bool isForceReload = false)
    {
        return await _parent.MemoryCacheApi.GetResources(org, isForceReload);

    }

    public async Task<List<DefaultHomeOption>> GetDefaultHomeOptions(List<DefaultHomeOption> options)
    {
        var results = new List<DefaultHomeOption>();
        // Options are checked one after another, each with its own AllowedAccess call, and kept in
        // their input order.
        foreach (var option in options)
        {
            if (await AllowedAccess(option.Resource, Permission.Fetch))
            {
                results.Add(option);
            }
        }
        return results;
    }
    public IOrgInstance Api
    {
        get
        {
            // Indexes the parent's org API by this service's org code.
            return _parent.Api.Org[org];
        }
    }
}
