/*
 * Renders a sample page that shows, resource by resource, whether the current user holds given
 * permissions within an organisation. The page draws its tree by hand in two AlsalioSecurePage
 * wrappers. The first wraps the main sample content, and the second wraps a single check on the
 * user resource. Each check is an AlsalioSecureComponent that receives a resource path and a
 * permission, plus one markup string for when access is granted and an optional one for when it is
 * not. OnParametersSetAsync fixes the org code and fills the permission list that the bottom of
 * the sample page prints.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.Pages.Admin.Developer
{
    [Authorize]
    [Layout(typeof(MenuLayout))]
    [Route("/Orgs/Developer/SampleAlsalioOrgComponent")]
    public class SampleAlsalioOrgComponent : MenuPageComponentBase
    {
        /// <summary>
        /// Starts empty, so the permission list renders no items until OnParametersSetAsync
        /// replaces it with the user's security info.
        /// </summary>
        private List<(string Resource,Permission Permission)> _permissions = new();

        /// <summary>
        /// Sequence numbers are fixed literals so that Blazor's diff can match frames between
        /// renders. The two secure pages are siblings and take sequences 0–4 and 5–9.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioSecurePage>(0);
            // This wrapper gets an empty org and resource and Permission.None, unlike the second
            // wrapper, which gets OrgCode, "/org/user" and Permission.Read.
            builder.AddComponentParameter(1, "Org", string.Empty);
            builder.AddComponentParameter(2, "Resource", string.Empty);
            builder.AddComponentParameter(3, "Permission", Permission.None);
            builder.AddAttribute(4, "ChildContent", (RenderFragment)BuildSamplePage);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioSecurePage>(5);
            builder.AddComponentParameter(6, "Org", OrgCode);
            builder.AddComponentParameter(7, "Resource", "/org/user");
            builder.AddComponentParameter(8, "Permission", Permission.Read);
            // Sequence numbers start again at 0 inside this fragment, because each RenderFragment
            // writes to its own builder.
            builder.AddAttribute(9, "ChildContent", (RenderFragment)(content =>
                AddSecureComponent(content, 0, "/org/user/{user}", Permission.Read,
                    "<h1>You have read access to /org/user/{user}</h1>",
                    "<h1>You Don't have read access to /org/user/{user}</h1>")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Writes a heading and the current OrgCode, then seventeen permission checks at sequences
        /// 4–20, then a list of every permission held in _permissions.
        /// </summary>
        private void BuildSamplePage(RenderTreeBuilder content)
        {
            content.AddMarkupContent(0, "<h3>4.Sample Org Component Page</h3>");
            content.OpenElement(1, "h1");
            content.AddContent(2, "The Org is ");
            content.AddContent(3, OrgCode);
            content.CloseElement();

            // Each call gets its own outer sequence, and AddSecureComponent opens a region with
            // it. That keeps the inner sequences 0–5 from clashing between calls.
            AddSecureComponent(content, 4, "/org/user", Permission.Read,
                "<h1>You have read access to /org/user</h1>\r\n<button>AA</button>",
                "<h1>You Don/t have read access to /org/user </h1>");

            // Passing null for the denied markup means no NotPermitted fragment is set for this
            // check.
            AddSecureComponent(content, 5, "/org/user/{user}", Permission.Read_Write,
                "<h1>You have read/write  access to /org/user/{user} </h1>", null);

            AddSecureComponent(content, 6, "/org/user/{user}/audits", Permission.Read_Write,
                "<h1>You have read/write  access to /org/user/{user}/audits </h1>", null);

            AddSecureComponent(content, 7, "/org/user/{user}/deactivate", Permission.Read,
                "<h1>You have read access to  /org/user/{user}/deactivate </h1>",
                "<h1>You Don't have read access to /org/user/{user}/deactivate </h1>");

            AddSecureComponent(content, 8, "/org/user/{user}/subscriptions", Permission.All_Stripped,
                "<h1>You have all access to /org/user/{user}/subscriptions </h1>",
                "<h1>You Don't have all access to /org/user/{user}/subscriptions </h1>");

            AddSecureComponent(content, 9, "/org/resource", Permission.All_Stripped,
                "<h1>You have all access to /org/resource </h1>",
                "<h1>You Don't have all access to /org/resource </h1>");

            // "/org/resource" is also checked at sequence 9 with All_Stripped. The two checks are
            // separate components, so each can show a different result for the same resource.
            AddSecureComponent(content, 10, "/org/resource", Permission.Read,
                "<h1>You have read access to /org/resource </h1>",
                "<h1>You Don't have at least read access to /org/resource </h1>");

            AddSecureComponent(content, 11, "/org/group", Permission.Read,
                "<h1>You have read access to /org/group </h1>",
                "<h1>You Don't have at least read access to /org/group </h1>");

            AddSecureComponent(content, 12, "/org/account", Permission.Read,
                "<h1>You have read access to /org/account </h1>",
                "<h1>You Don't have at least read access to /org/account </h1>");

            AddSecureComponent(content, 13, "/org/alert", Permission.Read,
                "<h1>You have read access to /org/alert </h1>",
                "<h1>You Don't have at least read access to /org/alert </h1>");

            AddSecureComponent(content, 14, "/org/audit", Permission.Read,
                "<h1>You have read access to /org/audit </h1>",
                "<h1>You Don't have at least read access to /org/audit </h1>");

            AddSecureComponent(content, 15, "/org/invoice", Permission.Read,
                "<h1>You have read access to /org/invoice </h1>",
                "<h1>You Don't have at least read access to /org/invoice </h1>");

            AddSecureComponent(content, 16, "/org/invitation", Permission.Read,
                "<h1>You have read access to /org/invitation </h1>",
                "<h1>You Don't have at least read access to /org/invitation </h1>");

            AddSecureComponent(content, 17, "/org/membership", Permission.Read,
                "<h1>You have read access to /org/membership </h1>",
                "<h1>You Don't have at least read access to /org/membership </h1>");

            AddSecureComponent(content, 18, "/org/payment", Permission.Read,
                "<h1>You have read access to /org/payment </h1>",
                "<h1>You Don't have at least read access to /org/payment </h1>");

            AddSecureComponent(content, 19, "/org/site", Permission.Read,
                "<h1>You have read access to /org/site </h1>",
                "<h1>You Don't have at least read access to /org/site </h1>");

            AddSecureComponent(content, 20, "/org/product", Permission.Read,
                "<h1>You have read access to /org/product </h1>",
                "<h1>You Don't have at least read access to /org/product </h1>");

            content.AddMarkupContent(21, "<br><br><br><br>\r\n<h2>permissions</h2>");
            content.OpenElement(22, "ul");
            // Each item reuses sequences 23–27. With no key set, Blazor matches list items by
            // their position between renders.
            foreach (var permission in _permissions)
            {
                content.OpenElement(23, "li");
                content.AddContent(24, "Resource: ");
                content.AddContent(25, permission.Resource);
                content.AddContent(26, " Permission: ");
                // Passes the Permission value as an object, so the value's ToString text is
                // rendered.
                content.AddContent(27, permission.Permission);
                content.CloseElement();
            }
            content.CloseElement();
        }

        /// <summary>
        /// Wraps one AlsalioSecureComponent in a region opened at the caller's sequence, so the
        /// inner sequences only need to be unique within this method. The markup strings are
        /// captured by the fragment lambdas and added as raw markup, not as encoded text.
        /// </summary>
        private void AddSecureComponent(RenderTreeBuilder builder, int sequence, string resource, Permission permission, string permittedMarkup, string? notPermittedMarkup)
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<AlsalioSecureComponent>(0);
            builder.AddComponentParameter(2, "Resource", resource);
            builder.AddComponentParameter(3, "Permission", permission);
            // When no denied markup is given, the NotPermitted parameter is left out entirely, and
            // the component keeps whatever value it has when that parameter is not set.
            if (notPermittedMarkup is not null)
            {
                builder.AddAttribute(4, "NotPermitted", (RenderFragment)(fragment => fragment.AddMarkupContent(0, notPermittedMarkup)));
            }
            builder.AddAttribute(5, "ChildContent", (RenderFragment)(fragment => fragment.AddMarkupContent(0, permittedMarkup)));
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Runs the base implementation first, then sets OrgCode and loads the permissions. Both
        /// BuildRenderTree and BuildSamplePage read OrgCode.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // Overwrites OrgCode with a fixed code every time parameters are set, replacing any
            // value held before.
            OrgCode = "sampleorg";

            if (ClientSecurity is not null)
            {
                if (ClientSecurity is not null && OrgUserData is not null)
                {
                    // Reads the security info for the current org user data. It is only reached
                    // when both ClientSecurity and OrgUserData are non-null. Otherwise
                    // _permissions keeps its previous contents.
                    var info = ClientSecurity.GetSecurityInfo(OrgUserData);
                    // A null result gives an empty list, so the list renders no items instead of
                    // throwing.
                    _permissions = info?.Permissions.ToList() ?? new();
                }
            }

        }
    }
}
