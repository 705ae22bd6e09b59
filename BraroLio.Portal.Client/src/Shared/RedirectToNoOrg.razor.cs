/*
 * Lets a signed-in user accept an organization invitation by entering its code, and sends anyone
 * not signed in to RedirectToSignup. When OrgCode is supplied, the org logo is shown and that code
 * is used. Otherwise, a selector listing Orgs lets the user choose one. OnInitializedAsync loads
 * the user's name and picture through AlsalioPortalService for the avatar column. The Accept
 * button runs AcceptInvitation, which validates and accepts the code through PortalService. It
 * then clears two session keys and navigates to the organization. ErrorMessage links the handler
 * to the rendering: the handler sets it, and the next render shows it as an alert.
 */
using Blazored.SessionStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;
namespace BraroLio.Portal.Client.Shared;

[Authorize]
public class RedirectToNoOrg : ComponentBase
{
    /// <summary>
    /// Used only by AcceptInvitation, first to validate the code and then to accept it.
    /// </summary>
    [Inject] IService? PortalService { get; set; }
    [Inject] AlsalioPortalService? AlsalioPortalService { get; set; }
    /// <summary>
    /// Awaited once in OnInitializedAsync. If it is not cascaded, UserName and PictureUrl stay
    /// empty.
    /// </summary>
    [CascadingParameter] Task<AuthenticationState>? AuthenticationState { get; set; }
    /// <summary>
    /// Read only through OrgLogo, which is evaluated only when OrgCode is non-empty.
    /// </summary>
    [CascadingParameter] public ClientConfig? ClientConfig { get; set; }
    /// <summary>
    /// Switches the form between two modes. A non-empty value hides the organization selector and
    /// is used as-is. An empty value makes the user pick from Orgs.
    /// </summary>
    [Parameter] public string OrgCode { get; set; } = string.Empty;
    [Parameter] public List<OrgItemDto> Orgs { get; set; } = new();

    [Inject] ISyncSessionStorageService? SessionStorage { get; set; }
    [Inject] NavigationManager? NavManager { get; set; }
    
    /// <summary>
    /// Two-way bound to the invitation-code text field through its Value and ValueChanged
    /// parameters.
    /// </summary>
    string _invitationCode { get; set; } = string.Empty;
    /// <summary>
    /// Empty means no alert is rendered. Each Accept click resets it before checking again.
    /// </summary>
    string ErrorMessage { get; set; } = string.Empty;
    /// <summary>
    /// Bound to the selector's SelectedValues. AcceptInvitation reads the selection through the
    /// SelectOrg reference instead.
    /// </summary>
    IEnumerable<OrgItemDto> SelectedOrg { get; set; } = new List<OrgItemDto>();

    /// <summary>
    /// Set by the component reference capture when the selector renders, so it stays null while
    /// OrgCode is non-empty.
    /// </summary>
    MudSelect<OrgItemDto>? SelectOrg { get; set; }
    string UserName { get; set; } = string.Empty;
    /// <summary>
    /// Used as the avatar image source. It is empty until OnInitializedAsync fills it for an
    /// authenticated user.
    /// </summary>
    string PictureUrl { get; set; } = string.Empty;
    
    protected string? OrgLogo
    {
        get
        {
            return ClientConfig!.MenuPageLogoWebUrl;
        }
    }

    /// <summary>
    /// Sequence numbers are fixed constants continued across the helper methods, so Blazor's
    /// diffing can match frames between renders.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddAttribute(1, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderInvitationForm));
        builder.AddAttribute(88, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => RenderSignupRedirect));
        builder.CloseComponent();
    }

    void RenderSignupRedirect(RenderTreeBuilder builder)
    {
        builder.OpenComponent<RedirectToSignup>(89);
        builder.CloseComponent();
    }

    /// <summary>
    /// Nests container, paper and grid, then adds the picture column and the code column as the
    /// grid's two items.
    /// </summary>
    void RenderInvitationForm(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioContainer>(2);
        builder.AddComponentParameter(3, "Class", "py-5");
        builder.AddComponentParameter(4, "MaxWidth", MaxWidth.Large);
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(container =>
        {
            container.OpenComponent<MudPaper>(6);
            container.AddComponentParameter(7, "Class", "py-5");
            container.AddAttribute(8, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudGrid>(9);
                paper.AddComponentParameter(10, "Class", "mx-0");
                paper.AddAttribute(11, "ChildContent", (RenderFragment)(grid =>
                {
                    RenderPictureColumn(grid);
                    RenderCodeColumn(grid);
                }));
                paper.CloseComponent();
            }));
            container.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Takes 3 of the grid's 12 medium-breakpoint columns and shows the user's picture in a 100px
    /// square avatar.
    /// </summary>
    void RenderPictureColumn(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(12);
        builder.AddComponentParameter(13, "md", 3);
        builder.AddComponentParameter(14, "Class", "d-flex");
        builder.AddComponentParameter(15, "Style", "justify-content:center !important; align-items:center;border-right: 1px solid #a9a9a9;");
        builder.AddAttribute(16, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudPaper>(17);
            item.AddComponentParameter(18, "Elevation", 0);
            item.AddComponentParameter(19, "Style", "justify-content: center; align-items: center;background-color:transparent;text-align:center;");
            item.AddAttribute(20, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudAvatar>(21);
                paper.AddComponentParameter(22, "Square", true);
                paper.AddComponentParameter(23, "Style", "height:100px; width:100px;");
                paper.AddComponentParameter(24, "Color", Color.Primary);
                paper.AddAttribute(25, "ChildContent", (RenderFragment)(avatar =>
                {
                    avatar.OpenComponent<MudImage>(26);
                    avatar.AddComponentParameter(27, "Src", PictureUrl);
                    avatar.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Takes the remaining 9 columns, since 3 + 9 fills a 12-column row at the medium breakpoint.
    /// </summary>
    void RenderCodeColumn(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudItem>(29);
        builder.AddComponentParameter(30, "md", 9);
        builder.AddComponentParameter(31, "Class", "d-flex");
        builder.AddComponentParameter(32, "Style", "justify-content:center !important;");
        builder.AddAttribute(33, "ChildContent", (RenderFragment)(item =>
        {
            item.OpenComponent<MudGrid>(34);
            item.AddComponentParameter(35, "Class", "d-flex");
            item.AddComponentParameter(36, "Style", "padding:30px; display:flex !important; justify-content:center !important");
            item.AddAttribute(37, "ChildContent", (RenderFragment)RenderCodeContent);
            item.CloseComponent();
        }));
        builder.CloseComponent();
    }

    void RenderCodeContent(RenderTreeBuilder builder)
    {
        // The logo block appears only when the organization is already known through OrgCode.
        if (!string.IsNullOrEmpty(OrgCode))
        {
            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "style", "max-width: 180px; max-height: 50px; background-color:var(--mud-palette-primary); padding:10px;margin-bottom:10px");
            builder.OpenComponent<MudImage>(40);
            builder.AddComponentParameter(41, "Src", OrgLogo);
            builder.AddComponentParameter(42, "Style", "max-width: 150px; max-height: 40px;");
            builder.CloseComponent();
            builder.CloseElement();
        }

        builder.OpenComponent<AlsalioText>(43);
        builder.AddComponentParameter(44, "Typo", Typo.h4);
        builder.AddComponentParameter(45, "FontWeight", TextFontWeight.Bold);
        builder.AddComponentParameter(46, "Style", "text-align:center;width:100%");
        builder.AddAttribute(47, "ChildContent", (RenderFragment)(text => text.AddContent(48, "Enter Your Invitation Code ")));
        builder.CloseComponent();

        builder.OpenComponent<MudForm>(50);
        builder.AddComponentParameter(51, "Style", "width:100%; padding:30px");
        builder.AddAttribute(52, "ChildContent", (RenderFragment)RenderFormFields);
        builder.CloseComponent();
    }

    void RenderFormFields(RenderTreeBuilder builder)
    {
        // The selector appears only when OrgCode is empty, which is the same case in which
        // AcceptInvitation reads SelectOrg.
        if (string.IsNullOrEmpty(OrgCode))
        {
            builder.OpenComponent<MudSelect<OrgItemDto>>(53);
            builder.AddComponentParameter(54, "Class", "mb-5");
            builder.AddComponentParameter(55, "Margin", Margin.Dense);
            builder.AddComponentParameter(56, "Label", "Organization");
            builder.AddComponentParameter(57, "Variant", Variant.Outlined);
            builder.AddComponentParameter(58, "SelectedValues", SelectedOrg);
            builder.AddComponentParameter(59, "SelectedValuesChanged", EventCallback.Factory.Create<IEnumerable<OrgItemDto>>(this, (IEnumerable<OrgItemDto> value) => SelectedOrg = value));
            builder.AddAttribute(60, "ChildContent", (RenderFragment)(select =>
            {
                // A null or empty Orgs list gives a selector with no options. Entries that are
                // null or have a null OrgName are skipped.
                if (Orgs != null && Orgs.Count > 0)
                {
                    foreach (var org in Orgs)
                    {
                        if (org?.OrgName != null)
                        {
                            select.OpenComponent<MudSelectItem<OrgItemDto>>(61);
                            select.AddComponentParameter(62, "Value", org);
                            select.AddAttribute(63, "ChildContent", (RenderFragment)(option => option.AddContent(64, org.OrgName)));
                            select.CloseComponent();
                        }
                    }
                }
            }));
            // This capture is what lets AcceptInvitation read the chosen organization.
            builder.AddComponentReferenceCapture(65, value => SelectOrg = (MudSelect<OrgItemDto>)value);
            builder.CloseComponent();
        }

        builder.OpenComponent<MudTextField<string>>(66);
        builder.AddComponentParameter(67, "Class", "mb-5");
        builder.AddComponentParameter(68, "Label", "Invitation Code");
        builder.AddComponentParameter(69, "Variant", Variant.Outlined);
        builder.AddComponentParameter(70, "Margin", Margin.Dense);
        builder.AddComponentParameter(71, "Value", _invitationCode);
        builder.AddComponentParameter(72, "ValueChanged", EventCallback.Factory.Create<string>(this, (string value) => _invitationCode = value));
        builder.CloseComponent();

        if (!string.IsNullOrEmpty(ErrorMessage))
        {
            builder.OpenComponent<MudAlert>(73);
            builder.AddComponentParameter(74, "Severity", Severity.Error);
            builder.AddComponentParameter(75, "Dense", true);
            builder.AddComponentParameter(76, "Class", "my-2");
            builder.AddAttribute(77, "ChildContent", (RenderFragment)(alert => alert.AddContent(78, ErrorMessage)));
            builder.CloseComponent();
        }

        builder.OpenElement(79, "div");
        builder.AddAttribute(80, "style", "display:flex;width:100%; justify-content:center");
        builder.OpenComponent<MudButton>(81);
        builder.AddComponentParameter(82, "Class", "mt-5");
        builder.AddComponentParameter(83, "Variant", Variant.Filled);
        builder.AddComponentParameter(84, "Color", Color.Secondary);
        // Because the callback's receiver is this component, Blazor re-renders it after
        // AcceptInvitation completes, so any new ErrorMessage is shown.
        builder.AddComponentParameter(85, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AcceptInvitation));
        builder.AddAttribute(86, "ChildContent", (RenderFragment)(button => button.AddContent(87, "Accept")));
        builder.CloseComponent();
        builder.CloseElement();
    }

    protected override async Task OnInitializedAsync()
    {
        if (AuthenticationState is not null)
        {
            var authState = await AuthenticationState;
            // Only an authenticated user's profile is fetched. The name and picture come from the
            // LoginAsync result.
            if (authState.User?.Identity?.IsAuthenticated == true)
            {
                var userInfo = await AlsalioPortalService!.LoginAsync(authState.User!, false);
                UserName = userInfo.Name;
                PictureUrl = userInfo.Picture;
            }
        }

        // Called after the profile load, so the base initialization runs last.
        await base.OnInitializedAsync();
    }
    [Inject]
    NavigationManager? Navigation { get; set; }
    
    public async Task AcceptInvitation()
    {
        // Clears the error from the previous attempt, so an alert is shown only for this click's
        // outcome.
        ErrorMessage = string.Empty;
        // Resolves the organization. With OrgCode "" and a selected org whose OrgCode is "ABC",
        // orgCode becomes "ABC". With nothing selected, FirstOrDefault yields null, orgCode is
        // null, and the next check rejects it.
        string orgCode = string.IsNullOrEmpty(OrgCode) ? SelectOrg?.SelectedValues.FirstOrDefault()?.OrgCode! : OrgCode;
        // Both an organization and a code are required before any service call is made.
        if (string.IsNullOrEmpty(orgCode) || string.IsNullOrEmpty(this._invitationCode))
        {
            ErrorMessage = "Please select organization or input invitation code to continue.";
            return;
        }
        // An invalid code takes the message from the validation result and stops here, so
        // AcceptInvite is never called for it.
        var validationDto = await PortalService?.IsValidInviteCode(orgCode, this._invitationCode);
        ErrorMessage = validationDto.Valid ? string.Empty : validationDto.ErrorMessage;
        if (!string.IsNullOrEmpty(ErrorMessage))
            return;
        var userDataDto = await PortalService!.AcceptInvite(orgCode, this._invitationCode);
        // A null result, or a UserId of zero or less, counts as a failed acceptance.
        if (userDataDto is null || userDataDto.UserId <= 0)
            this.ErrorMessage = "Failed to accept the invitation.";
        if (!string.IsNullOrEmpty(this.ErrorMessage))
        {
            return;
        }
        // These two session keys are removed only after a successful acceptance.
        SessionStorage?.RemoveItems(new[] { "OrgCode", "InvitationToken" });
        // Navigates through the NavigateToOrg extension, using the resolved organization code.
        NavManager?.NavigateToOrg(orgCode,true);
    }
}
