/*
 * Shows the notes tab for one site by building its render tree by hand. An AlsalioNotes component
 * is nested inside an AlsalioSecurePage, and both get the organisation code from
 * AlsalioPortalService. The notes component also gets the parent-supplied EntityRef, the fixed
 * entity type "Site", the portal service and the login user.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.WebAssembly.Hosting;
using System.Net.Http;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Components.Authorization;

using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Helpers;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Sites.Tabs
{
    /// <summary>
    /// The page requires an authenticated user, and AlsalioSecurePage adds the note-read check for
    /// the current organisation.
    /// </summary>
    [Authorize]
    public class SiteNotes : MenuPageComponentBase
    {
        /// <summary>
        /// The sequence numbers 0 to 12 are fixed constants so the renderer can match frames
        /// between renders, so keep each one unchanged when editing.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioSecurePage>(0);
            builder.AddComponentParameter(1, "Org", AlsalioPortalService.OrgCode);
            builder.AddComponentParameter(2, "Resource", "/org/note");
            builder.AddComponentParameter(3, "Permission", Permission.Read);
            // The notes markup goes in as the ChildContent fragment instead of being rendered
            // directly, so the secure page decides where it appears.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenElement(5, "div");
                content.AddAttribute(6, "style", "margin:32px 0; min-height: 900px");
                content.OpenComponent<AlsalioNotes>(7);
                content.AddComponentParameter(8, "EntityRef", EntityRef);
                content.AddComponentParameter(9, "EntityType", "Site");
                content.AddComponentParameter(10, "OrgCode", AlsalioPortalService.OrgCode);
                // The cast selects the IService parameter type that AlsalioNotes expects.
                content.AddComponentParameter(11, "PortalService", (IService)PortalService);
                content.AddComponentParameter(12, "LoginUser", LoginUser);
                content.CloseComponent();
                content.CloseElement();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Defaults to empty when the parent passes nothing, and is handed unchanged to the notes
        /// component.
        /// </summary>
        [Parameter]
        public string LoginUser { get; set; } = string.Empty;

		/// <summary>
		/// EditorRequired only makes tooling warn about a missing value, and at run time an omitted
		/// EntityRef stays the empty default.
		/// </summary>
		[Parameter, EditorRequired]
		public string EntityRef { get; set; } = string.Empty;

	}
}
