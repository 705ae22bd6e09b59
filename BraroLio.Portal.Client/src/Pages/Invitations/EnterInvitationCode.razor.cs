/*
 * Shows the invitation-code page by handing an org code and the cached organization list to
 * RedirectToNoOrg, which does all of the rendering. On every parameter set it first loads the
 * organizations. It then replaces OrgCode with the value NavManager.OrgCode() derives from
 * navigation, and requests a re-render so the child receives both values.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;
namespace BraroLio.Portal.Client.Pages.Invitations
{
    [Authorize()]
    [AllowAnonymous()]
    [Route("/org/{OrgCode}/invitation-code")]
    [Route("/invitation-code")]
    public class EnterInvitationCode : ComponentBase
    {
        [Parameter]
        public string OrgCode { get; set; } = string.Empty;

        [Inject]
        private AlsalioPortalService AlsalioPortalService { get; set; }
        [Inject]
        private NavigationManager NavManager { get; set; }

        [Inject]

        private TenantConfig TenantConfig { get; set; }

        private List<OrgItemDto> Orgs { get; set; } = new();
        private string InvitationCode { get; set; } = string.Empty;
        private string ErrorMessage { get; set; } = string.Empty;

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<RedirectToNoOrg>(0);
            builder.AddComponentParameter(1, "OrgCode", OrgCode);
            builder.AddComponentParameter(2, "Orgs", Orgs);
            builder.CloseComponent();
        }

        protected override async Task OnParametersSetAsync()
        {
            Orgs = await OnFetchOrgData(string.Empty, 0);
            // The route value is overwritten with the value derived from navigation. This also
            // gives the /invitation-code route, which has no OrgCode segment, a value to pass on.
            OrgCode = NavManager?.OrgCode()!;
            StateHasChanged();
            await base.OnParametersSetAsync();
        }
        private async Task<List<OrgItemDto>> OnFetchOrgData(string input, int i)
        {
            // A null result from the cached API falls back to a new, empty QueryResult.
            var orgs = await AlsalioPortalService?.MemoryCacheApi.GetOrganizations() ?? new QueryResult<OrgItemDto>();

            return orgs.Items;
        }

    }
}
