/*
 * Holds two navigation callbacks for site tabs; one of them takes a string argument.
 */
using System;
using System.Text.Json;
using BraroLio.Portal.Client.ViewModel.Tenant;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.ViewModel.Site;

public class PortalSiteTabParameters
{
    public Action NavigateToPage { get; set; }
    public Action<string> NavigateToSiteTab { get; set; }
}
