/*
 * A sample page that requires a signed-in user. After the base parameter handling, it pins the
 * organisation code and, when org user data exists, fills a list of named permissions from the
 * client security service.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using System.Collections.Generic;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.Pages.Admin.Developer;

[Authorize]
public partial class SampleNormalUser : MenuPageComponentBase 
{
    List<(string, Permission)>? _permissions = new();
    protected override async Task OnParametersSetAsync()
    {
        await base.OnParametersSetAsync();
        this.OrgCode = "ixnevia";
        // With no OrgUserData the list keeps its last value, empty at first.
        if( this.OrgUserData != null) 
        {
            var securityInfo = this.ClientSecurity.GetSecurityInfo(this.OrgUserData);

            // A null security result resets the list to empty rather than keeping the previous
            // permissions.
            _permissions = securityInfo?.Permissions.ToList() ??
                new List<(string, Permission)>();
        }
    }
}
