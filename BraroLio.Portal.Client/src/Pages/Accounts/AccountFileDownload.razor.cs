/*
 * Renders the account file download page. The page content sits inside a secure-page wrapper that
 * is given the org code, read permission and the "/org/account" resource. The wrapper holds a wide
 * container with a title, a subtitle naming the account number and job id, and a paper panel that
 * hosts the file download request control in account mode. The content reaches the wrapper as its
 * ChildContent fragment, so the wrapper decides whether that content is shown. Apart from its
 * route parameters and the injected navigation manager, the component keeps no state.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Portal.Client.Pages.Accounts.DataContent;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;

namespace BraroLio.Portal.Client.Pages.Accounts
{
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Org/{OrgCode}/Account/{AccountNumber}/FileDownload/{JobId}")]
    public class AccountFileDownload : ComponentBase
    {
        [Inject]
        private NavigationManager NavManager { get; set; } = default!;

        [Parameter]
        public required string OrgCode { get; set; } = string.Empty;

        [Parameter]
        public required string AccountNumber { get; set; } = string.Empty;

        [Parameter]
        public required string JobId { get; set; } = string.Empty;

        /// <summary>
        /// Each nested RenderFragment lambda continues the numbering from its parent, running 0 to
        /// 19, so every frame has a distinct, fixed sequence number for diffing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioSecurePage>(0);
            builder.AddComponentParameter(1, "Org", OrgCode);
            builder.AddComponentParameter(2, "Permission", Permission.Read);
            builder.AddComponentParameter(3, "Resource", "/org/account");
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<AlsalioContainer>(5);
                page.AddComponentParameter(6, "MaxWidth", MaxWidth.ExtraExtraLarge);
                page.AddAttribute(7, "ChildContent", (RenderFragment)(container =>
                {
                    container.OpenElement(8, "div");
                    container.AddAttribute(9, "style", "margin: 12px 0");
                    container.OpenComponent<AlsalioPageTitle>(10);
                    container.AddComponentParameter(11, "Title", "Account File Download");
                    // For AccountNumber 12345 and JobId 77, the subtitle reads "AccountNumber:
                    // 12345;   JobId: 77", keeping the spacing exactly as written.
                    container.AddComponentParameter(12, "SubTitle", $"AccountNumber: {AccountNumber};   JobId: {JobId}");
                    container.CloseComponent();
                    container.CloseElement();
                    container.AddMarkupContent(13, "\r\n\r\n        ");
                    container.OpenComponent<MudPaper>(14);
                    container.AddComponentParameter(15, "Style", "padding: 20px");
                    container.AddAttribute(16, "ChildContent", (RenderFragment)(paper =>
                    {
                        paper.OpenComponent<AlsalioFileDownloadRequest>(17);
                        // The download control receives the account request type and a false
                        // DateRangeWithInterval flag. The account number and job id are not passed
                        // to it from this page.
                        paper.AddComponentParameter(18, "RequestType", FileRequestType.Account);
                        paper.AddComponentParameter(19, "DateRangeWithInterval", false);
                        paper.CloseComponent();
                    }));
                    container.CloseComponent();
                }));
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
