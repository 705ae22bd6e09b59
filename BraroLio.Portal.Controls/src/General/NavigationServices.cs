/*
 * Wraps NavigationManager together with the parent's Configuration to build client configuration,
 * infer the org from the host and navigate to the org home page.
 */
using System;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Controls.Extensions;


namespace BraroLio.Portal.Controls.General
{
    public class NavigationServices
    {
        private readonly NavigationManager _manager;
        private readonly AlsalioPortalService _parent;

        public NavigationServices(
            AlsalioPortalService parent,
            NavigationManager manager)
        {
            _manager = manager;
            _parent = parent;
        }

        public NavigationManager Manager { get => _manager; }

        public ClientConfig ClientConfig()
        {
            // Only the host and org from the current URL are passed on.
            var (host, org, siteCode) = _manager.Components();
            return _parent.Configuration.ClientConfig(host, org);
        }

        public bool OrgAvailable => _manager.OrgAvailable(_parent.Configuration);
        /// <summary>
        /// This uses host inference only, unlike the parent's OrgCode, which checks the URL
        /// parameter first.
        /// </summary>
        public string Org => _manager.InferOrgFromHost(_parent.Configuration);

        public void GoHome(bool hard = false)
        {
            Console.WriteLine($"GoHome {hard}");
            _manager.NavigateToOrg(Org, hard);
        }
    }

}
