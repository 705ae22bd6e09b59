/*
 * Builds the personal-details form by hand. It has a status row (chip, last login and activation
 * switch), five text fields bound straight to the User view model, an error line when HasError is
 * set, and a Save button. Typing writes into User immediately; Save then invokes
 * UpdateProfileInfo. While that call runs, _saving makes every field read-only and disables Save.
 * The activation switch is drawn from User.Status and only reports the requested state through
 * SetActive.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.User;
using BraroLio.Portal.Model.Entities;

namespace BraroLio.Portal.Client.Components.UI.Profile;

/// <summary>
/// The personal details of a profile: status, names and mobile, edited in place and saved through
/// <see cref="PortalProfileDetailParameters.UpdateProfileInfo"/>; the activation switch goes
/// through <see cref="PortalProfileDetailParameters.ActivateUser"/> (not on one's own profile).
/// </summary>
[Authorize]
public class AlsalioProfilePersonalDetails : ComponentBase
{
    /// <summary>
    /// Field setters write into this object directly, so the parent's instance holds the edits
    /// before Save is pressed. It defaults to an empty view model.
    /// </summary>
    [Parameter] public UserViewModel User { get; set; } = new();
    /// <summary>
    /// Only MyProfile changes behaviour here: it disables the activation switch.
    /// </summary>
    [Parameter] public ProfileContentType Type { get; set; }
    [Parameter] public PortalProfileDetailParameters? ProfileDetailParameters { get; set; }
    /// <summary>
    /// Set by the parent only; this component never changes it.
    /// </summary>
    [Parameter] public bool HasError { get; set; }

    private bool _saving;

    /// <summary>
    /// Does nothing when no UpdateProfileInfo is supplied. The finally block clears _saving even if
    /// the save throws, so the form does not stay read-only; the exception still propagates to the
    /// caller.
    /// </summary>
    private async Task Save()
    {
        if (ProfileDetailParameters?.UpdateProfileInfo == null) return;
        _saving = true;
        try { await ProfileDetailParameters.UpdateProfileInfo(); }
        finally { _saving = false; }
    }

    /// <summary>
    /// Only forwards the requested state. The switch's Value stays tied to User.Status, so it shows
    /// the old state again on the next render unless the parent changes User.Status.
    /// </summary>
    private async Task SetActive(bool active)
    {
        if (ProfileDetailParameters?.ActivateUser != null)
            await ProfileDetailParameters.ActivateUser(active);
    }

    /// <summary>
    /// Uses eight sequence numbers, seq to seq+7, which is why callers space their seq values 10
    /// apart. A field is also read-only while a save is running.
    /// </summary>
    private void TextField(RenderTreeBuilder builder, int seq, string label, string? value, Action<string> set, bool readOnly = false)
    {
        builder.OpenComponent<MudTextField<string>>(seq);
        builder.AddComponentParameter(seq + 1, "Label", label);
        builder.AddComponentParameter(seq + 2, "Value", value);
        builder.AddComponentParameter(seq + 3, "ValueChanged", EventCallback.Factory.Create<string>(this, set));
        builder.AddComponentParameter(seq + 4, "Variant", Variant.Outlined);
        builder.AddComponentParameter(seq + 5, "Margin", Margin.Dense);
        builder.AddComponentParameter(seq + 6, "ReadOnly", readOnly || _saving);
        builder.AddComponentParameter(seq + 7, "Class", "mb-3");
        builder.CloseComponent();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudPaper>(0);
        builder.AddComponentParameter(1, "Elevation", 0);
        builder.AddComponentParameter(2, "Class", "pa-4");
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(paper =>
        {
            paper.OpenComponent<MudStack>(4);
            paper.AddComponentParameter(5, "Row", true);
            paper.AddComponentParameter(6, "AlignItems", AlignItems.Center);
            paper.AddComponentParameter(7, "Class", "mb-4");
            paper.AddComponentParameter(8, "ChildContent", (RenderFragment)(row =>
            {
                // Any status other than Active or Disabled is shown as Pending, in the warning
                // colour.
                var (status, colour) = User.Status switch
                {
                    LoginStatus.Active => ("Active", Color.Primary),
                    LoginStatus.Disabled => ("Disabled", Color.Default),
                    _ => ("Pending", Color.Warning)
                };
                row.OpenComponent<MudChip<string>>(9);
                row.AddComponentParameter(10, "Size", Size.Small);
                row.AddComponentParameter(11, "Color", colour);
                row.AddComponentParameter(12, "Text", status);
                row.CloseComponent();
                // A default LastLogin is treated as never logged in, and the line is omitted.
                // Otherwise the stored value is labelled UTC and converted, so 09:00 stored shows
                // as 11:00 where local time is UTC+2.
                if (User.LastLogin != default)
                {
                    row.OpenComponent<MudText>(13);
                    row.AddComponentParameter(14, "Typo", Typo.body2);
                    row.AddComponentParameter(15, "ChildContent", (RenderFragment)(t =>
                        t.AddContent(16, $"Last logged in: {DateTime.SpecifyKind(User.LastLogin, DateTimeKind.Utc).ToLocalTime()}")));
                    row.CloseComponent();
                }
                row.OpenComponent<MudSpacer>(17);
                row.CloseComponent();
                row.OpenComponent<MudSwitch<bool>>(18);
                row.AddComponentParameter(19, "Value", User.Status == LoginStatus.Active);
                row.AddComponentParameter(20, "ValueChanged", EventCallback.Factory.Create<bool>(this, SetActive));
                row.AddComponentParameter(21, "Label", "Active");
                row.AddComponentParameter(22, "Color", Color.Primary);
                // Disabled on one's own profile and whenever the parent supplies no ActivateUser.
                row.AddComponentParameter(23, "Disabled", Type == ProfileContentType.MyProfile || ProfileDetailParameters?.ActivateUser == null);
                row.CloseComponent();
            }));
            paper.CloseComponent();

            TextField(paper, 30, "First name", User.FirstName, v => User.FirstName = v);
            TextField(paper, 40, "Last name", User.LastName, v => User.LastName = v);
            TextField(paper, 50, "User name", User.Name, v => User.Name = v);
            // Email is always read-only, even when no save is running.
            TextField(paper, 60, "Email", User.Email, v => User.Email = v, readOnly: true);
            TextField(paper, 70, "Mobile", User.Mobile, v => User.Mobile = v);

            if (HasError)
            {
                paper.OpenComponent<MudText>(80);
                paper.AddComponentParameter(81, "Color", Color.Error);
                paper.AddComponentParameter(82, "ChildContent", (RenderFragment)(t => t.AddContent(83, "The details could not be saved.")));
                paper.CloseComponent();
            }

            paper.OpenComponent<MudButton>(90);
            paper.AddComponentParameter(91, "Variant", Variant.Filled);
            paper.AddComponentParameter(92, "Color", Color.Primary);
            // Save stays disabled while a save runs and when there is nothing to call.
            paper.AddComponentParameter(93, "Disabled", _saving || ProfileDetailParameters?.UpdateProfileInfo == null);
            paper.AddComponentParameter(94, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            paper.AddComponentParameter(95, "ChildContent", (RenderFragment)(t => t.AddContent(96, "Save")));
            paper.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
