/*
 * Declares an authorised, routed report page under the org path. All of its behaviour comes from
 * MenuPageComponentBase.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Shared;

namespace BraroLio.Portal.Client.Pages.Report
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Org/{OrgCode}/Report/SampleReport")]
    public class SampleReport : MenuPageComponentBase
    {

    }
}
