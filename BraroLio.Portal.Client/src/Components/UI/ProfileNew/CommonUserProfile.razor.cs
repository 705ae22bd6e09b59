/*
 * Renders a profile form for a user or a login, with an avatar panel beside it, and saves it
 * through one of three update endpoints chosen by ContentType. OnParametersSetAsync waits for the
 * cascaded OrgService, loads the default home options, splits the stored mobile into country code
 * and number, and decides whether editing is allowed. BuildRenderTree and its helpers then lay out
 * the fields from the shared DisplayUser model and the private flags. Edits write straight into
 * DisplayUser, and each field is checked through LoginModelValidator.ValidateValue. OnSave joins
 * the mobile back together, posts the model, and hands the reply to SetModelFromData, which
 * replaces DisplayUser and notifies the parent. Image changes from upload, robot generation or
 * reset live only in DisplayUser.ImageUrl until Save persists them.
 */
using Microsoft.AspNetCore.Authorization;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Configurations;using FS = BraroLio.Settlements.FrontEnd;
using NUS = BraroLio.Taldaza.FrontEnd;
using System.Linq.Expressions;
using Blazored.LocalStorage;
using FluentValidation;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Forms;
using MudBlazor;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Settlements.FrontEnd.ClientService;
using BraroLio.Portal.Model.Interface;
using BraroLio.Portal.Model.Entities;
using BraroLio.Portal.Client.ViewModel.Org;
using BraroLio.Portal.Client.ViewModel;
using BraroLio.Portal.Client.ViewModel.Event;

namespace BraroLio.Portal.Client.Components.UI.ProfileNew
{
    /// <summary>
    /// Requires an authenticated user when this component is reached through routing; when it is
    /// used as a child component, access rests on the page that hosts it.
    /// </summary>
    [Authorize]
    public class CommonUserProfile : ComponentBase
    {
        /// <summary>
        /// SVG path markup passed to MudBlazor as an icon string; it is the verified check shown at
        /// the end of the Email and Mobile fields.
        /// </summary>
        private const string CheckIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M9 16.17L4.83 12l-1.42 1.41L9 19 21 7l-1.41-1.41z\"/>";
        /// <summary>
        /// SVG path markup used as the start icon of the upload button in RenderAvatarActions.
        /// </summary>
        private const string UploadIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19.35 10.04C18.67 6.59 15.64 4 12 4 9.11 4 6.6 5.64 5.35 8.04 2.34 8.36 0 10.91 0 14c0 3.31 2.69 6 6 6h13c2.76 0 5-2.24 5-5 0-2.64-2.05-4.78-4.65-4.96zM14 13v4h-4v-4H7l5-5 5 5h-3z\"/>";

        /// <summary>
        /// Awaited on every parameter update. While it is null, OnParametersSetAsync returns before
        /// loading anything, so on a first pass the form stays disabled and read-only.
        /// </summary>
        [CascadingParameter] public Task<OrgService>? OrgServiceProvider { get; set; }

        /// <summary>
        /// Supplies DefaultHomeOptions, which serves both as the filter passed to
        /// GetDefaultHomeOptions and as the fallback list for a stored home that is not offered.
        /// </summary>
        [CascadingParameter] public ClientConfig ClientConfig { get; set; } = null!;
        [CascadingParameter] public required Task<AuthenticationState> AuthState { get; set; }
        [Inject] private NavigationManager Navigation { get; set; } = null!;
        /// <summary>
        /// Used to update logins through the core API, and to refresh the cached login data after a
        /// user saves their own profile.
        /// </summary>
        [Inject] private AlsalioPortalService AlsalioPortalService { get; set; } = null!;
        [Parameter] public string OrgCode { get; set; } = string.Empty;
        /// <summary>
        /// Decides the title, the column split, the edit-rights check, how Reset behaves and which
        /// endpoint OnSave calls.
        /// </summary>
        [Parameter] public required ProfileContentType ContentType { get; set; }

        /// <summary>
        /// Every field binds to this model and edits it in place. After a successful save,
        /// SetModelFromData replaces it with the server's copy.
        /// </summary>
        [Parameter] public required UserDisplay DisplayUser { get; set; } = new UserDisplay();

        [Parameter] public bool EnableHeader { get; set; }
        /// <summary>
        /// Raised with the saved model after each save outside MyProfile, so the parent can pick up
        /// the change.
        /// </summary>
        [Parameter] public EventCallback<UserDisplay> GetUserList { get; set; }
        /// <summary>
        /// Each component instance owns its own validator, because CanEditProfile is set on it
        /// separately for each instance.
        /// </summary>
        private LoginModelValidator _validationRules = new LoginModelValidator();
        /// <summary>
        /// Number of columns out of 12 given to the details panel at md and lg; the avatar panel
        /// gets the rest. It starts at 8 and becomes 12 for any ContentType other than MyProfile,
        /// which leaves 0 columns for the avatar item at those sizes.
        /// </summary>
        private int screenSize = 8;
        /// <summary>
        /// The image URL as loaded or as last saved. Reset in non-MyProfile views returns to it,
        /// and ResetImage compares the claim picture against it.
        /// </summary>
        private string _existingImageUrl = string.Empty;
        /// <summary>
        /// Options returned by the org service. When the list is empty, the Default Home select is
        /// not rendered at all.
        /// </summary>
        private List<DefaultHomeOption> _defaultHomes = new List<DefaultHomeOption>();

        /// <summary>
        /// Builds the layout by hand with fixed sequence numbers, so Blazor can diff frames between
        /// renders: a title, then a grid with RenderDetails and RenderAvatarPanel side by side.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "MaxWidth", "1200px");
            builder.AddComponentParameter(2, "Class", "px-6");
            builder.AddComponentParameter(3, "MinHeight", "520px");
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudText>(5);
                paper.AddComponentParameter(6, "Typo", Typo.h6);
                paper.AddComponentParameter(7, "Class", "pt-6");
                paper.AddComponentParameter(8, "ChildContent", (RenderFragment)(title =>
                    title.AddContent(9, ContentType.ToString().Replace("My", string.Empty) + " Details")));
                paper.CloseComponent();

                paper.OpenComponent<MudGrid>(10);
                paper.AddComponentParameter(11, "Spacing", 3);
                paper.AddComponentParameter(12, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(13);
                    grid.AddComponentParameter(14, "xs", 12);
                    grid.AddComponentParameter(15, "sm", 12);
                    // With the default of 8 the split is 8 and 4 columns. The xl split is fixed at
                    // 8 and 4 whatever screenSize is, and xs and sm always stack both panels at
                    // full width.
                    grid.AddComponentParameter(16, "md", screenSize);
                    grid.AddComponentParameter(17, "lg", screenSize);
                    grid.AddComponentParameter(18, "xl", 8);
                    grid.AddComponentParameter(19, "ChildContent", (RenderFragment)RenderDetails);
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(20);
                    grid.AddComponentParameter(21, "xs", 12);
                    grid.AddComponentParameter(22, "sm", 12);
                    grid.AddComponentParameter(23, "md", 12 - screenSize);
                    grid.AddComponentParameter(24, "lg", 12 - screenSize);
                    grid.AddComponentParameter(25, "xl", 4);
                    grid.AddComponentParameter(26, "ChildContent", (RenderFragment)RenderAvatarPanel);
                    grid.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Wraps the fields in a MudForm. Readonly follows edit rights, Disabled follows data
        /// readiness, and the Validation delegate asks LoginModelValidator about one property at a
        /// time.
        /// </summary>
        private void RenderDetails(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudPaper>(0);
            builder.AddComponentParameter(1, "Class", "");
            builder.AddComponentParameter(2, "Elevation", 0);
            builder.AddComponentParameter(3, "Outlined", false);
            builder.AddComponentParameter(4, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudForm>(5);
                paper.AddComponentParameter(6, "Readonly", !_canEditProfile);
                paper.AddComponentParameter(7, "Disabled", !_dataReady);
                paper.AddComponentParameter(8, "Model", DisplayUser);
                // ValidateValue runs only the rules for the named property, and it returns no
                // messages when editing is not allowed.
                paper.AddComponentParameter(9, "Validation", _validationRules.ValidateValue);
                // A delay of 0 makes validation run on each change instead of waiting for the user
                // to pause.
                paper.AddComponentParameter(10, "ValidationDelay", 0);
                paper.AddComponentParameter(11, "ChildContent", (RenderFragment)RenderFormFields);
                // Captures the form so that IsSaveDisabled can read IsValid and OnSave can call
                // Validate.
                paper.AddComponentReferenceCapture(12, value => _mainForm = (MudForm)value);
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Renders the fields. Each field writes its value straight into DisplayUser through
        /// ValueChanged, and For ties it to the property name the validator checks.
        /// </summary>
        private void RenderFormFields(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudTextField<string>>(0);
            builder.AddComponentParameter(1, "ReadOnly", true);
            builder.AddComponentParameter(2, "Label", "User name");
            builder.AddComponentParameter(3, "Margin", Margin.Dense);
            builder.AddComponentParameter(4, "Variant", Variant.Outlined);
            builder.AddComponentParameter(5, "Class", "my-6");
            // The end adornment is set only for MyProfile. No AdornmentIcon is passed here, unlike
            // the Email and Mobile fields.
            builder.AddComponentParameter(6, "Adornment", ContentType != ProfileContentType.MyProfile ? Adornment.None : Adornment.End);
            builder.AddComponentParameter(7, "For", (Expression<Func<string>>)(() => DisplayUser.UserName));
            builder.AddComponentParameter(8, "Immediate", true);
            builder.AddComponentParameter(9, "MaxLength", 50);
            builder.AddComponentParameter(10, "Value", DisplayUser.UserName);
            builder.AddComponentParameter(11, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DisplayUser.UserName = value));
            builder.CloseComponent();

            builder.OpenComponent<MudStack>(12);
            builder.AddComponentParameter(13, "Row", true);
            builder.AddComponentParameter(14, "Class", "my-6");
            builder.AddComponentParameter(15, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudTextField<string>>(16);
                // TextChanged fires alongside ValueChanged and rebuilds the read-only Name from
                // both parts; for example, first "Ann" and last "Lee" give Name "Ann Lee".
                stack.AddComponentParameter(17, "TextChanged", EventCallback.Factory.Create<string>(this, OnFirstNameChanged));
                stack.AddComponentParameter(18, "Label", "First Name");
                stack.AddComponentParameter(19, "Margin", Margin.Dense);
                stack.AddComponentParameter(20, "Variant", Variant.Outlined);
                stack.AddComponentParameter(21, "For", (Expression<Func<string>>)(() => DisplayUser.FirstName));
                stack.AddComponentParameter(22, "Immediate", true);
                stack.AddComponentParameter(23, "MaxLength", 128);
                stack.AddComponentParameter(24, "Value", DisplayUser.FirstName);
                stack.AddComponentParameter(25, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DisplayUser.FirstName = value));
                stack.CloseComponent();

                stack.OpenComponent<MudTextField<string>>(26);
                stack.AddComponentParameter(27, "TextChanged", EventCallback.Factory.Create<string>(this, OnLastNameChanged));
                stack.AddComponentParameter(28, "Label", "Last Name");
                stack.AddComponentParameter(29, "Margin", Margin.Dense);
                stack.AddComponentParameter(30, "Variant", Variant.Outlined);
                stack.AddComponentParameter(31, "For", (Expression<Func<string>>)(() => DisplayUser.LastName));
                stack.AddComponentParameter(32, "Immediate", true);
                stack.AddComponentParameter(33, "MaxLength", 128);
                stack.AddComponentParameter(34, "Value", DisplayUser.LastName);
                stack.AddComponentParameter(35, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DisplayUser.LastName = value));
                stack.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(36);
            // Read-only because Name is derived from the first and last name handlers rather than
            // typed.
            builder.AddComponentParameter(37, "ReadOnly", true);
            builder.AddComponentParameter(38, "Label", "Name");
            builder.AddComponentParameter(39, "Margin", Margin.Dense);
            builder.AddComponentParameter(40, "Variant", Variant.Outlined);
            builder.AddComponentParameter(41, "Class", "my-6");
            builder.AddComponentParameter(42, "For", (Expression<Func<string>>)(() => DisplayUser.Name));
            builder.AddComponentParameter(43, "Immediate", true);
            builder.AddComponentParameter(44, "MaxLength", 128);
            builder.AddComponentParameter(45, "Value", DisplayUser.Name);
            builder.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DisplayUser.Name = value));
            builder.CloseComponent();

            builder.OpenComponent<MudTextField<string>>(47);
            builder.AddComponentParameter(48, "Label", "Email");
            builder.AddComponentParameter(49, "Margin", Margin.Dense);
            builder.AddComponentParameter(50, "Variant", Variant.Outlined);
            builder.AddComponentParameter(51, "Class", "my-6");
            // AdornmentEmail shows the check only when EmailVerified is true.
            builder.AddComponentParameter(52, "Adornment", DisplayUser.AdornmentEmail);
            builder.AddComponentParameter(53, "AdornmentIcon", CheckIcon);
            builder.AddComponentParameter(54, "AdornmentAriaLabel", "Email Verified");
            builder.AddComponentParameter(55, "AdornmentColor", Color.Success);
            builder.AddComponentParameter(56, "HelperText", "Note this is email the system will use to contact you. If you have use your email as the username - then the username will not be changed.");
            builder.AddComponentParameter(57, "For", (Expression<Func<string>>)(() => DisplayUser.Email));
            builder.AddComponentParameter(58, "Immediate", true);
            builder.AddComponentParameter(59, "MaxLength", 128);
            builder.AddComponentParameter(60, "Value", DisplayUser.Email);
            builder.AddComponentParameter(61, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DisplayUser.Email = value));
            builder.CloseComponent();

            builder.OpenComponent<MudGrid>(62);
            builder.AddComponentParameter(63, "Spacing", 3);
            builder.AddComponentParameter(64, "Class", "gap-0 mb-4");
            builder.AddComponentParameter(65, "ChildContent", (RenderFragment)(grid =>
            {
                grid.OpenComponent<MudItem>(66);
                grid.AddComponentParameter(67, "xs", 3);
                grid.AddComponentParameter(68, "ChildContent", (RenderFragment)(item =>
                {
                    // Value "" is the "Select a country" entry. The validator requires a non-empty
                    // code whenever a mobile is entered. Both listed codes are three characters
                    // long, which is exactly what SetMobileCountryCode cuts off the front of a
                    // stored number.
                    item.OpenComponent<MudSelect<string>>(69);
                    item.AddComponentParameter(70, "Label", "Country Code");
                    item.AddComponentParameter(71, "Margin", Margin.Dense);
                    item.AddComponentParameter(72, "Variant", Variant.Outlined);
                    item.AddComponentParameter(73, "Value", DisplayUser.CountryCode);
                    item.AddComponentParameter(74, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DisplayUser.CountryCode = value));
                    item.AddComponentParameter(75, "ChildContent", (RenderFragment)(select =>
                    {
                        select.OpenComponent<MudSelectItem<string>>(76);
                        select.AddComponentParameter(77, "Value", "");
                        select.AddComponentParameter(78, "ChildContent", (RenderFragment)(text => text.AddContent(79, "Select a country")));
                        select.CloseComponent();

                        select.OpenComponent<MudSelectItem<string>>(80);
                        select.AddComponentParameter(81, "Value", "+61");
                        select.AddComponentParameter(82, "ChildContent", (RenderFragment)(text => text.AddContent(83, "Aus (+61)")));
                        select.CloseComponent();

                        select.OpenComponent<MudSelectItem<string>>(84);
                        select.AddComponentParameter(85, "Value", "+64");
                        select.AddComponentParameter(86, "ChildContent", (RenderFragment)(text => text.AddContent(87, "NZ (+64)")));
                        select.CloseComponent();
                    }));
                    item.CloseComponent();
                }));
                grid.CloseComponent();

                grid.OpenComponent<MudItem>(88);
                grid.AddComponentParameter(89, "xs", 7);
                grid.AddComponentParameter(90, "ChildContent", (RenderFragment)(item =>
                {
                    item.OpenComponent<MudTextField<string>>(91);
                    item.AddComponentParameter(92, "Label", "Mobile Phone Number");
                    item.AddComponentParameter(93, "Margin", Margin.Dense);
                    item.AddComponentParameter(94, "Variant", Variant.Outlined);
                    // Shows the check only when MobileVerified is true.
                    item.AddComponentParameter(95, "Adornment", DisplayUser.AdornmentMobile);
                    item.AddComponentParameter(96, "AdornmentIcon", CheckIcon);
                    item.AddComponentParameter(97, "AdornmentColor", Color.Success);
                    item.AddComponentParameter(98, "Placeholder", "Phone");
                    item.AddComponentParameter(99, "For", (Expression<Func<string>>)(() => DisplayUser.Mobile));
                    item.AddComponentParameter(100, "Immediate", true);
                    // Groups the entry as four, three and three digits, so "0412345678" shows as
                    // "0412 345 678"; OnSave removes the spaces again before sending.
                    item.AddComponentParameter(101, "Mask", DisplayUser.MobileMask);
                    item.AddComponentParameter(102, "MaxLength", 50);
                    item.AddComponentParameter(103, "Value", DisplayUser.Mobile);
                    item.AddComponentParameter(104, "ValueChanged", EventCallback.Factory.Create<string>(this, value => DisplayUser.Mobile = value));
                    item.CloseComponent();
                }));
                grid.CloseComponent();
            }));
            builder.CloseComponent();

            // Rendered only when the org service returned at least one option.
            if (_defaultHomes.Count != 0)
            {
                builder.OpenComponent<MudSelect<DefaultHomeOption>>(105);
                builder.AddComponentParameter(106, "Label", "Default Home");
                builder.AddComponentParameter(107, "Variant", Variant.Outlined);
                // Read-only when the stored home was found only in the config list and not among
                // the options the org service returned.
                builder.AddComponentParameter(108, "ReadOnly", _defaultHomeReadOnly);
                builder.AddComponentParameter(109, "ValueChanged", EventCallback.Factory.Create<DefaultHomeOption>(this, OnDefaultHomeChanged));
                builder.AddComponentParameter(110, "Value", DisplayUser.DefaultHomeOption);
                builder.AddComponentParameter(111, "Margin", Margin.Dense);
                builder.AddComponentParameter(112, "AnchorOrigin", Origin.BottomCenter);
                builder.AddComponentParameter(113, "ChildContent", (RenderFragment)(select =>
                {
                    // Every option reuses sequence 114, as items built in a loop do, and each
                    // item's value is the option object itself.
                    foreach (var option in _defaultHomes)
                    {
                        select.OpenComponent<MudSelectItem<DefaultHomeOption>>(114);
                        select.AddComponentParameter(115, "Value", option);
                        select.CloseComponent();
                    }
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudStack>(116);
            builder.AddComponentParameter(117, "Row", true);
            builder.AddComponentParameter(118, "Class", "my-4");
            builder.AddComponentParameter(119, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<AlsalioProcessButton>(120);
                stack.AddComponentParameter(121, "ExceptionDetail", false);
                stack.AddComponentParameter(122, "Text", "Save");
                stack.AddComponentParameter(123, "Color", Color.Primary);
                stack.AddComponentParameter(124, "OnClick", new Func<Task<bool>>(OnSave));
                // The Save button reflects the form's most recent validation state.
                stack.AddComponentParameter(125, "Disabled", IsSaveDisabled());
                stack.AddComponentParameter(126, "Success", "Saved successfully");
                // Kept so that OnParametersSetAsync can reset the button when a different login is
                // loaded.
                stack.AddComponentReferenceCapture(127, value => saveButtonRef = (AlsalioProcessButton)value);
                stack.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Shows the current image next to the avatar actions, plus a reminder whenever the image
        /// has changed but has not yet been saved.
        /// </summary>
        private void RenderAvatarPanel(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MudStack>(0);
            builder.AddComponentParameter(1, "Style", "align-items:center");
            builder.AddComponentParameter(2, "Row", true);
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(stack =>
            {
                stack.OpenComponent<MudImage>(4);
                // Shows DisplayUser.ImageUrl, so an uploaded, generated or reset image appears
                // here before it is saved.
                stack.AddComponentParameter(5, "Src", DisplayUser.ImageUrl);
                stack.AddComponentParameter(6, "Width", 150);
                stack.AddComponentParameter(7, "Height", 150);
                stack.AddComponentParameter(8, "ObjectFit", ObjectFit.Cover);
                stack.CloseComponent();

                stack.OpenComponent<MudStack>(9);
                stack.AddComponentParameter(10, "Row", false);
                stack.AddComponentParameter(11, "ChildContent", (RenderFragment)RenderAvatarActions);
                stack.CloseComponent();
            }));
            builder.CloseComponent();

            // Set by upload, robot generation and Reset. It is cleared on load, when Reset returns
            // to the loaded image, and after a save.
            if (_imageUrlUpdated)
            {
                builder.OpenComponent<MudAlert>(12);
                builder.AddComponentParameter(13, "Severity", MudBlazor.Severity.Info);
                builder.AddComponentParameter(14, "ChildContent", (RenderFragment)(alert => alert.AddContent(15, "Image changed - Hit SAVE to update")));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Renders nothing when editing is not allowed, so users without edit rights see no image
        /// controls and no Reset button.
        /// </summary>
        private void RenderAvatarActions(RenderTreeBuilder builder)
        {
            if (!_canEditProfile)
                return;

            // While an upload runs, a spinner replaces the upload control, so a second file cannot
            // be chosen until the first finishes.
            if (_processingUpdateFileRequest)
            {
                builder.OpenComponent<MudProgressCircular>(0);
                builder.AddComponentParameter(1, "Class", "ms-n1");
                builder.AddComponentParameter(2, "Size", Size.Small);
                builder.AddComponentParameter(3, "Indeterminate", true);
                builder.CloseComponent();

                builder.OpenComponent<MudText>(4);
                builder.AddComponentParameter(5, "Class", "ms-2");
                builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(text => text.AddContent(7, "Processing")));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudFileUpload<IBrowserFile>>(8);
                builder.AddComponentParameter(9, "FilesChanged", EventCallback.Factory.Create<IBrowserFile>(this, OnUploadNewAvatar));
                builder.AddComponentParameter(10, "Accept", ".png, .jpg, .gif");
                builder.AddComponentParameter(11, "Style", "margin-top:0px");
                builder.AddComponentParameter(12, "ActivatorContent", (RenderFragment)(button =>
                {
                    button.OpenComponent<MudButton>(13);
                    button.AddComponentParameter(15, "StartIcon", UploadIcon);
                    button.AddComponentParameter(17, "Color", Color.Primary);
                    button.AddComponentParameter(18, "Style", "width:100%;");
                    button.AddComponentParameter(19, "Variant", Variant.Filled);
                    button.AddComponentParameter(20, "ChildContent", (RenderFragment)(text => text.AddContent(21, "Upload new photo")));
                    button.CloseComponent();
                }));
                builder.CloseComponent();
            }

            builder.OpenComponent<MudText>(22);
            builder.AddComponentParameter(23, "Typo", Typo.body1);
            builder.AddComponentParameter(24, "ChildContent", (RenderFragment)(text =>
                text.AddMarkupContent(25, "Allowed JPG, JPEG, GIF, BMP, PNG or WEBP. Max size of 500KB")));
            builder.CloseComponent();

            // OnUploadNewAvatar reports its failures through the control captured here.
            builder.OpenComponent<AlsalioException>(26);
            builder.AddComponentParameter(27, "ShowDetail", false);
            builder.AddComponentReferenceCapture(28, value => _saveFileExceptionControl = (AlsalioException)value);
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(29);
            // Disabled while a robot image is being generated, so repeated clicks must wait out
            // the one-second pause.
            builder.AddComponentParameter(30, "Disabled", _processingRandomRobot);
            builder.AddComponentParameter(31, "Color", Color.Secondary);
            builder.AddComponentParameter(32, "Variant", Variant.Filled);
            builder.AddComponentParameter(33, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, GenRandomRobot));
            builder.AddComponentParameter(34, "ChildContent", (RenderFragment)(content =>
            {
                // The early return leaves only the spinner and the "Processing" text inside the
                // button.
                if (_processingRandomRobot)
                {
                    content.OpenComponent<MudProgressCircular>(35);
                    content.AddComponentParameter(36, "Class", "ms-n1");
                    content.AddComponentParameter(37, "Size", Size.Small);
                    content.AddComponentParameter(38, "Indeterminate", true);
                    content.CloseComponent();

                    content.OpenComponent<MudText>(39);
                    content.AddComponentParameter(40, "Class", "ms-2");
                    content.AddComponentParameter(41, "ChildContent", (RenderFragment)(text => text.AddContent(42, "Processing")));
                    content.CloseComponent();
                    return;
                }

                content.OpenComponent<MudText>(43);
                content.AddComponentParameter(44, "ChildContent", (RenderFragment)(text => text.AddContent(45, "Random Robot")));
                content.CloseComponent();
            }));
            builder.CloseComponent();

            builder.OpenComponent<MudButton>(46);
            // Enabled only when the login's picture claim differs from the displayed image; see
            // ResetButtonDisabled.
            builder.AddComponentParameter(47, "Disabled", ResetButtonDisabled());
            builder.AddComponentParameter(48, "Variant", Variant.Filled);
            builder.AddComponentParameter(49, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, ResetImage));
            builder.AddComponentParameter(50, "ChildContent", (RenderFragment)(text => text.AddContent(51, "Reset")));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs on every parameter update. It reloads the default homes and edit rights each time,
        /// but splits the mobile and resets the Save button only when a new login arrives.
        /// </summary>
        protected override async Task OnParametersSetAsync()
        {
            await base.OnParametersSetAsync();

            // Returns before any flag is set. On a first pass this leaves _dataReady and
            // _canEditProfile false, so the form is disabled, read-only and cannot be saved.
            if (OrgServiceProvider is null) return;

            // Cleared first so that a later profile whose home is offered is not left read-only.
            _defaultHomeReadOnly = false;
            _orgService = await OrgServiceProvider;

            if (_orgService is not null)
            {
                // The signed-in user's name from claims, which CanResetUserName compares with
                // UserName.
                DisplayUser.LoginUserName = _orgService.ClaimsPrincipal.Name();

                // Snapshot taken before any edits, so Reset and the change banner both start from
                // the loaded image.
                _existingImageUrl = DisplayUser.ImageUrl;
                _imageUrlUpdated = false;
                _dataReady = true;
                _defaultHomes = await _orgService.GetDefaultHomeOptions(ClientConfig.DefaultHomeOptions);
                // Picks the offered option whose Path equals the stored DefaultHome, or null when
                // none matches.
                var selectedOption = _defaultHomes.FirstOrDefault(x => x.Path.Equals(DisplayUser.DefaultHome));

                // A stored home that is not offered is looked up in the config list instead and
                // shown read-only, so the user sees it but cannot pick another. If neither list
                // has it, the selection stays null.
                if (selectedOption is null && DisplayUser.DefaultHome.HasValue())
                {
                    selectedOption = ClientConfig.DefaultHomeOptions.FirstOrDefault(x => x.Path.Equals(DisplayUser.DefaultHome));
                    _defaultHomeReadOnly = true;
                }

                DisplayUser.DefaultHomeOption = selectedOption;
            }

            // Only when a different login is loaded is the stored mobile split into country code
            // and number. Doing this again on the same profile would split a number that has
            // already been split, so a profile whose country code is already set (split by an
            // earlier instance, e.g. before a tab switch) is not split again.
            if (_profileId != DisplayUser.LoginId)
            {
                // An empty code means the number has not been split yet. Only a 13-character
                // number containing "+" is split; otherwise the code is set to empty.
                if (string.IsNullOrEmpty(DisplayUser.CountryCode)) SetMobileCountryCode(DisplayUser);
                // Returns the Save button to its starting state, so a result from the previous
                // login is not shown for this one.
                saveButtonRef?.ResetButton();
                _profileId = DisplayUser.LoginId;
            }

            if (ContentType != ProfileContentType.MyProfile)
                screenSize = 12;
            
            if (ContentType == ProfileContentType.User)
            {
                // Editing another user requires Edit permission on /org/user, and without an org
                // service it is denied.
                _canEditProfile = _orgService is not null && await _orgService.AllowedAccess("/org/user", Permission.Edit, true);
            }
            else
            {
                // Every other ContentType, including MyProfile and Login, is treated as editable
                // here.
                _canEditProfile = true;
            }
            // With editing off, ValidateValue returns no messages even for invalid values, so a
            // read-only form shows no errors.
            _validationRules.CanEditProfile = _canEditProfile;
        }

        private void OnFirstNameChanged(string value)
        {
            DisplayUser.FirstName = value;
            // Name is always first name, a space, then last name, so "Ann" with an empty last name
            // gives "Ann " with a trailing space.
            DisplayUser.Name = DisplayUser.FirstName + " " + DisplayUser.LastName;
        }

        private void OnLastNameChanged(string value)
        {
            DisplayUser.LastName = value;
            DisplayUser.Name = DisplayUser.FirstName + " " + DisplayUser.LastName;
        }

        /// <summary>
        /// Stores the path, since that is what both update DTOs send, and keeps the option object
        /// so the select shows it.
        /// </summary>
        private void OnDefaultHomeChanged(DefaultHomeOption selected)
        {
            DisplayUser.DefaultHome = selected.Path;
            DisplayUser.DefaultHomeOption = selected;
        }

        /// <summary>
        /// Sets a newly generated image URL and shows a spinner for one second. The image is kept
        /// only if the user then saves.
        /// </summary>
        private async Task GenRandomRobot()
        {
            _processingRandomRobot = true;
            // A fresh GUID makes each generated URL different from the last one.
            DisplayUser.ImageUrl = $"https://robohash.org/{Guid.NewGuid()}?set=any&bgset=any";
            _imageUrlUpdated = true;
            // Renders now so the spinner shows during the delay. The event callback renders again
            // once the method finishes, which clears it.
            StateHasChanged();
            await Task.Delay(1000);
            _processingRandomRobot = false;
        }

        /// <summary>
        /// For MyProfile, returns to the picture in the login's claims and flags a change only if
        /// it differs from the loaded image. For other views, returns to the loaded image. Example:
        /// loaded image A and claim picture B give B with the save reminder shown.
        /// </summary>
        private void ResetImage()
        {
            if (ContentType == ProfileContentType.MyProfile)
            {
                // With no org service, Reset does nothing in MyProfile.
                if (_orgService is not null)
                {
                    var imageUrl = _orgService.ClaimsPrincipal?.Picture() ?? string.Empty;

                    if (imageUrl == _existingImageUrl)
                    {
                        DisplayUser.ImageUrl = imageUrl;
                        _imageUrlUpdated = false;
                        return;
                    }

                    DisplayUser.ImageUrl = imageUrl;
                    _imageUrlUpdated = true;
                }
            }
            else
            {
                DisplayUser.ImageUrl = _existingImageUrl;
                _imageUrlUpdated = false;
            }
        }

        /// <summary>
        /// Enabled only when the claim picture is non-empty and differs from the displayed image.
        /// With no org service or no picture claim, the button stays disabled.
        /// </summary>
        private bool ResetButtonDisabled()
        {
            if (_orgService is not null)
            {
                var image = _orgService.ClaimsPrincipal?.Picture() ?? string.Empty;

                if (image != string.Empty && image != DisplayUser.ImageUrl)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Disabled for users without edit rights as well as for an invalid form.
        /// </summary>
        private bool IsSaveDisabled()
        {
            return !_canEditProfile || !_mainForm.IsValid;
        }

        /// <summary>
        /// Returns false to AlsalioProcessButton, so no success message appears, when data is not
        /// ready, there is no org service, or the form is invalid.
        /// </summary>
        private async Task<bool> OnSave()
        {
            if (!_dataReady)
            {
                return false;
            }

            if (_orgService is null)
            {
                return false;
            }

            // Validates every field, not only the ones the user touched, before anything is sent.
            await _mainForm.Validate();
            if (!_mainForm.IsValid)
            {
                return false;
            }

            // Taken as the new baseline before the call, so Reset in other views returns to the
            // image now being saved.
            _existingImageUrl = DisplayUser.ImageUrl;

            // Joins the country code to the mobile with spaces removed. For example, "+61" and
            // "0412 345 678" become "+610412345678", 13 characters, which is the length
            // SetMobileCountryCode splits on. When the number is empty, the mobile is left as it
            // is.
            DisplayUser.Mobile = string.IsNullOrEmpty(DisplayUser.Mobile) ? DisplayUser.Mobile : DisplayUser.CountryCode + DisplayUser.Mobile?.Replace(" ", "");

            var response = new UserDisplay();
            // Editing your own login from any view goes through the Me endpoint. MyLoginData is
            // then called on the memory cache API for that login.
            if (ContentType == ProfileContentType.MyProfile || DisplayUser.LoginId == _orgService.UserDataDto!.LoginId)
            {
                response = (UserDisplay)await _orgService.Api.Me.UpdateAsync((UserUpdateDto)DisplayUser);

                await AlsalioPortalService.MemoryCacheApi.MyLoginData(response.LoginId.ToString(), true);
            }
            else if (ContentType == ProfileContentType.User)
            {
                // Another user's profile is updated by UserId through the org API, using the user
                // update DTO.
                response = (UserDisplay)await _orgService.Api.User[DisplayUser.UserId].UpdateAsync((UserUpdateDto)DisplayUser);
            }
            else if (ContentType == ProfileContentType.Login)
            {
                // A login is updated by LoginId through the core API, using the login update DTO.
                response = (UserDisplay)await AlsalioPortalService.Api.Core.Login[DisplayUser.LoginId].UpdateAsync((LoginUpdateDto)DisplayUser);
            }

            // Clears the unsaved-image banner before the model is replaced with the reply.
            _imageUrlUpdated = false;

            SetModelFromData(response);

            return true;
        }

        private void OnRefreshCLicked()
        {
            Navigation.NavigateTo(Navigation.GetOrgUrl("Admin/logins/Profile"), true);
        }

        /// <summary>
        /// Reads the chosen file, sends it as base64 to the avatar endpoint, and shows the returned
        /// URL. Any failure is shown in the AlsalioException control rather than thrown. The finally
        /// block always clears the processing flag, including on the early returns.
        /// </summary>
        private async Task OnUploadNewAvatar(IBrowserFile? browserFile)
        {
            // Set first so the next render shows the spinner instead of the upload control.
            _processingUpdateFileRequest = true;
            // Clears any previous error so that only this upload's outcome is shown.
            _saveFileExceptionControl.Exception = null;
            try
            {
                if (browserFile is null) return;
                if (_orgService is null)
                    return;
                // 512000 bytes is 500 × 1024, the limit named in the help text. A larger file is
                // reported through the exception control.
                if (browserFile.Size > 512000) throw new Exception("File too large");

                var buffer = new byte[browserFile.Size];
                // The same limit is passed to OpenReadStream, which refuses to read past it.
                await using var stream = browserFile.OpenReadStream(512000);
                var totalRead = 0;
                // Loops because one ReadAsync call may return fewer bytes than requested. A return
                // of 0 ends the loop before the buffer is full.
                while (totalRead < buffer.Length)
                {
                    var read = await stream.ReadAsync(buffer.AsMemory(totalRead));
                    if (read == 0) break;
                    totalRead += read;
                }
                string? content = Convert.ToBase64String(buffer);
                if (content is null) throw new Exception("File could not be converted");

                // Sends the base64 image through the Me API. A blank URL in reply is treated as a
                // failure.
                var avatarUrl = await _orgService.Api.Me.CreateAvatar(content);
                if (!string.IsNullOrWhiteSpace(avatarUrl))
                {
                    DisplayUser.ImageUrl = avatarUrl;
                    _imageUrlUpdated = true;
                }
                else
                {
                    throw new Exception("Could not create avatar - try again ");
                }
            }
            catch (Exception e)
            {
                _saveFileExceptionControl.Exception = e;
            }
            finally
            {
                _processingUpdateFileRequest = false;
            }
        }

        /// <summary>
        /// Replaces DisplayUser with the server's copy. The org, group and event lists are carried
        /// over from the old model so they survive the swap.
        /// </summary>
        private void SetModelFromData(UserDisplay data)
        {
            var orgList = DisplayUser.OrgList;
            var groupList = DisplayUser.GroupList;
            var eventList = DisplayUser.EventList;
            DisplayUser = data;

            DisplayUser.OrgList = orgList;
            DisplayUser.GroupList = groupList;
            DisplayUser.EventList = eventList;

            // Splits the reply's mobile again so the country code and number fields are filled.
            SetMobileCountryCode(DisplayUser);

            DisplayUser.LoginUserName =
                _orgService?.ClaimsPrincipal?.Name() ?? string.Empty;

            // Re-selects the option by the returned DefaultHome path, searching only among the
            // offered homes.
            DisplayUser.DefaultHomeOption = _defaultHomes.FirstOrDefault(x => x.Path.Equals(data.DefaultHome));
            _dataReady = true;

            // Only views other than MyProfile notify the parent, and only when it has bound a
            // handler.
            if (ContentType != ProfileContentType.MyProfile)
            {
                if (GetUserList.HasDelegate)
                {
                    GetUserList.InvokeAsync(DisplayUser);
                }
            }

            // Forces a render so the fields show the values the server returned.
            StateHasChanged();
        }

        /// <summary>
        /// Splits a 13-character number: "+610412345678" gives CountryCode "+61" and Mobile
        /// "0412345678". Any other value, including empty, leaves Mobile unchanged and clears
        /// CountryCode. The parameter shadows the DisplayUser property inside this method.
        /// </summary>
        private void SetMobileCountryCode(UserDisplay DisplayUser)
        {
            if (!string.IsNullOrEmpty(DisplayUser.Mobile) &&
                DisplayUser.Mobile.Trim().Length == 13 && DisplayUser.Mobile.Contains("+"))
            {
                DisplayUser.CountryCode = DisplayUser.Mobile.Substring(0, 3);
                DisplayUser.Mobile = DisplayUser.Mobile.Substring(3, DisplayUser.Mobile.Length - 3);
            }
            else
            {
                DisplayUser.CountryCode = "";
            }
        }

        /// <summary>
        /// Set from the cascaded task and null until it resolves; org calls check it first.
        /// </summary>
        private OrgService? _orgService;
        /// <summary>
        /// False until the org service has loaded. Until then the form is disabled and OnSave
        /// returns false.
        /// </summary>
        private bool _dataReady;
        /// <summary>
        /// Assigned by the reference capture in RenderDetails.
        /// </summary>
        private MudForm _mainForm = null!;
        /// <summary>
        /// True while an avatar upload is being read and sent.
        /// </summary>
        private bool _processingUpdateFileRequest;
        private bool _imageUrlUpdated;
        /// <summary>
        /// True during the one-second pause after a robot image is generated.
        /// </summary>
        private bool _processingRandomRobot;
        private AlsalioException _saveFileExceptionControl = null!;
        /// <summary>
        /// Its value is copied to this instance's LoginModelValidator, which reads it in
        /// ValidateValue.
        /// </summary>
        private bool _canEditProfile;
        /// <summary>
        /// Assigned by the reference capture on the Save button, and null until that button
        /// renders.
        /// </summary>
        private AlsalioProcessButton? saveButtonRef;
        /// <summary>
        /// Records the last login loaded by this instance of the component.
        /// </summary>
        private int _profileId;
        /// <summary>
        /// True when the stored home came only from the config list, which locks the select.
        /// </summary>
        private bool _defaultHomeReadOnly;

        /// <summary>
        /// View model shared by the form and the APIs. Its explicit operators convert from the two
        /// server DTOs and into the two update DTOs.
        /// </summary>
        public class UserDisplay
        {
            public string LoginUserName { get; set; } = string.Empty;
            public string UserName { get; set; } = string.Empty;
            public string FirstName { get; set; } = string.Empty;
            public string LastName { get; set; } = string.Empty;

            public string Name { get; set; } = string.Empty;
            public string Email { get; set; } = string.Empty;
            public string Mobile { get; set; } = string.Empty;
            public string CountryCode { get; set; } = "";
            public IMask EmailMask => RegexMask.Email("Ex. user@domain.com");
            /// <summary>
            /// Four, three and three digits, matching the ten-digit minimum in the validator.
            /// </summary>
            public IMask MobileMask => new PatternMask("0000 000 000");
            public string ImageUrl { get; set; } = string.Empty;
            public string LastLogin { get; set; } = string.Empty;
            public bool MobileVerified { get; set; }
            public bool EmailVerified { get; set; }
            public bool IsAdmin { get; set; }
            public bool IsOwner { get; set; }
            public bool IsError { get; set; }
            public bool IsSuperAdmin { get; set; }
            public bool IsActive { get; set; }
            public LoginStatus LoginStatus { get; set; }

            /// <summary>
            /// True when the claims name is set and differs from UserName; for example, signed in
            /// as "ann1" while viewing "ann2" gives true.
            /// </summary>
            public bool CanResetUserName => !string.IsNullOrWhiteSpace(LoginUserName) && LoginUserName != UserName;
            public Adornment AdornmentUserName => CanResetUserName ? Adornment.End : Adornment.None;
            public Adornment AdornmentEmail => !EmailVerified ? Adornment.None : Adornment.End;
            public Adornment AdornmentMobile => !MobileVerified ? Adornment.None : Adornment.End;
            public DefaultHomeOption? DefaultHomeOption { get; set; }

            /// <summary>
            /// Path sent in both update DTOs and matched against option paths on load and after a
            /// save.
            /// </summary>
            public string? DefaultHome { get; set; }

            public List<LoginDataDto.LoginOrgUser>? OrgList { get; set; }
            public List<PortalGroupViewModel>? GroupList { get; set; }
            public List<EventViewModel>? EventList { get; set; }
            public List<UserDataDto.CustomerItem>? CustomerList { get; set; }
            /// <summary>
            /// Public fields rather than properties, filled by the conversion operators.
            /// </summary>
            public string UserIdentifier = string.Empty;
            public int UserId;
            public int LoginId;

            /// <summary>
            /// Carries admin, owner, active and user id, which the LoginDataDto conversion below
            /// leaves unset.
            /// </summary>
            public static explicit operator UserDisplay(UserDataDto source)
            {
                return new UserDisplay
                {
                    UserName = source.UserName,
                    FirstName = source.GivenName,
                    LastName = source.FamilyName,
                    Name = source.Name,
                    Email = source.Email,
                    Mobile = (source.Mobile?.FormatAsPhoneNumber() ?? "")!,
                    ImageUrl = source.PictureUrl,
                    IsAdmin = source.IsAdmin,
                    IsOwner = source.IsOwner,
                    EmailVerified = source.EmailVerified,
                    MobileVerified = source.MobileVerified,
                    IsSuperAdmin = source.IsSystemAdmin,
                    LoginStatus = source.Status,
                    LastLogin = source.LastLogin.ToAlsalioLocalDateAndTime(),
                    IsActive = source.IsActive,
                    UserIdentifier = source.UserIdentifier,
                    LoginId = source.LoginId,
                    UserId = source.UserId,
                    DefaultHome = source.DefaultHome
                };
            }

            /// <summary>
            /// Leaves IsAdmin, IsOwner and IsActive false and UserId 0, so a model built from a
            /// login has no user id.
            /// </summary>
            public static explicit operator UserDisplay(LoginDataDto source)
            {
                return new UserDisplay
                {
                    UserName = source.UserName,
                    FirstName = source.GivenName,
                    LastName = source.FamilyName,
                    Name = source.Name,
                    Email = source.Email,
                    Mobile = (source.Mobile?.FormatAsPhoneNumber() ?? "")!,
                    ImageUrl = source.PictureUrl,
                    MobileVerified = source.MobileVerified,
                    EmailVerified = source.EmailVerified,
                    IsSuperAdmin = source.IsAlsalioAdmin,
                    LoginStatus = source.Status,
                    LoginId = source.LoginId,
                    LastLogin = source.LastLogin.ToAlsalioLocalDateAndTime(),
                    UserIdentifier = source.UserIdentifier,
                    DefaultHome = source.DefaultHome
                };
            }

            /// <summary>
            /// Blank text becomes null, except Email and DefaultHome, which pass through unchanged;
            /// for example, a whitespace-only Name is sent as null.
            /// </summary>
            public static explicit operator UserUpdateDto(UserDisplay source)
            {
                return new UserUpdateDto
                {
                    UserName = string.IsNullOrWhiteSpace(source.UserName) ? null : source.UserName,
                    FamilyName = string.IsNullOrWhiteSpace(source.LastName) ? null : source.LastName,
                    GivenName = string.IsNullOrWhiteSpace(source.FirstName) ? null : source.FirstName,
                    Name = string.IsNullOrWhiteSpace(source.Name) ? null : source.Name,
                    Email = source.Email,
                    Mobile = string.IsNullOrWhiteSpace(source.Mobile) ? null : source.Mobile,
                    PictureUrl = string.IsNullOrWhiteSpace(source.ImageUrl) ? null : source.ImageUrl,
                    DefaultHome = source.DefaultHome
                };
            }

            /// <summary>
            /// Same mapping as the UserUpdateDto conversion, for the core login endpoint.
            /// </summary>
            public static explicit operator LoginUpdateDto(UserDisplay source)
            {
                return new LoginUpdateDto
                {
                    UserName = string.IsNullOrWhiteSpace(source.UserName) ? null : source.UserName,
                    FamilyName = string.IsNullOrWhiteSpace(source.LastName) ? null : source.LastName,
                    GivenName = string.IsNullOrWhiteSpace(source.FirstName) ? null : source.FirstName,
                    Name = string.IsNullOrWhiteSpace(source.Name) ? null : source.Name,
                    Email = source.Email,
                    Mobile = string.IsNullOrWhiteSpace(source.Mobile) ? null : source.Mobile,
                    PictureUrl = string.IsNullOrWhiteSpace(source.ImageUrl) ? null : source.ImageUrl,
                    DefaultHome = source.DefaultHome
                };
            }
        }

        /// <summary>
        /// Rules checked through ValidateValue one property at a time, both while typing and when
        /// OnSave calls Validate.
        /// </summary>
        public class LoginModelValidator : AbstractValidator<UserDisplay>
        {
            public bool CanEditProfile { get; set; }

            public LoginModelValidator()
            {
                RuleFor(x => x.FirstName).NotEmpty().MaximumLength(128);
                RuleFor(x => x.LastName).NotEmpty().MaximumLength(128);
                RuleFor(x => x.Name).NotEmpty().MaximumLength(128);
                // UserName must be between 10 and 128 characters.
                RuleFor(x => x.UserName).NotEmpty().MaximumLength(128).MinimumLength(10);
                // Email must be 5 to 128 characters and pass IsValidEmailAddress; that last
                // failure reads "Invalid Email Domain".
                RuleFor(x => x.Email).NotEmpty().MaximumLength(128).MinimumLength(5).Must(x => x is not null && x.IsValidEmailAddress()).WithMessage("Invalid Email Domain");
                // Counts characters after removing spaces: "0412 345 678" counts 10 and passes the
                // length part, while "0412 345" counts 7 and the message reports 7.
                // IsValidMobileNumber must also pass.
                RuleFor(x => x.Mobile).Must(x => string.IsNullOrEmpty(x) ||((x.Replace(" ", "").Length >= 10) && x.IsValidMobileNumber())).WithMessage(x => $"The length of 'Mobile' must be at least 10 characters. You entered {x.Mobile?.Replace(" ", "").Length} characters.").When(x => !string.IsNullOrEmpty(x.Mobile));
                // The country code is required only when a mobile has been entered.
                RuleFor(x => x.CountryCode).NotEmpty().When(x => !string.IsNullOrEmpty(x.Mobile)).WithMessage("Country code is required");
            }

            /// <summary>
            /// Matches MudForm's Validation signature of model and property name. IncludeProperties
            /// limits each run to that one property's rules.
            /// </summary>
            public Func<object, string, Task<IEnumerable<string>>> ValidateValue => async (model, propertyName) =>
            {
                var result = await ValidateAsync(ValidationContext<UserDisplay>.CreateWithOptions((UserDisplay)model, x => x.IncludeProperties(propertyName)));
                if (result.IsValid)
                    return Array.Empty<string>();
                // An invalid value yields no messages when editing is off.
                return !CanEditProfile ? Enumerable.Empty<string>() : result.Errors.Select(e => e.ErrorMessage);
            };
        }
    }
}
