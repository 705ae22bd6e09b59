/*
 * Shows one account's details as three MudBlazor cards in a grid: account details, primary contact
 * and business information. The account and contact cards each swap between a read-only view and
 * an AccountDetailEditor. A per-card flag picks the view, and both the card's edit button and the
 * editor's callback toggle it through the same switch handler. The editor saves through
 * UpdateAccount, which asks for confirmation, sends the update through OrgService's API and stores
 * the returned account in AccountData, so the read-only cards show it once edit mode is left.
 */
using Blazored.LocalStorage;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Pages.Accounts.Tabs.EditComponents;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Controls;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Accounts.Tabs;

[Authorize]
public class AccountGeneral : ComponentBase
{
    /// <summary>
    /// Inline SVG path markup given to MudIconButton's Icon parameter, used by the header button in
    /// both the read-only and the edit version of a card.
    /// </summary>
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
    /// <summary>
    /// Shown by RenderParentAccount in place of a link when the account has no parent.
    /// </summary>
    private const string CheckBoxIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.11 0 2-.9 2-2V5c0-1.1-.89-2-2-2zm-9 14l-5-5 1.41-1.41L10 14.17l7.59-7.59L19 8l-9 9z\"/>";

    /// <summary>
    /// Used only by UpdateAccount, to ask for confirmation before anything is sent.
    /// </summary>
    [Inject] public IDialogService DialogService { get; set; }
    /// <summary>
    /// Read by every card, and also reassigned inside this component after a save or an editor
    /// callback, so the cards show new data before the parent supplies any.
    /// </summary>
    [Parameter] public AccountDetailViewModel AccountData { get; set; }
    /// <summary>
    /// Supplies both the URL builder for the parent-account link and the API client that
    /// UpdateAccount calls.
    /// </summary>
    [CascadingParameter]
    public required OrgService OrgService
    {
        get;
        set;
    }
    [Parameter] public EventCallback<string> ChangeAccount { get; set; }
        
    private string _singleLineAddress = "";
    // The shown account's first PrimaryContact (null when none), so a saved account's contact shows at once.
    private ContactDataDto? _primaryContact => AccountData?.Contacts?.FirstOrDefault(item => item.ContactType == ContactType.PrimaryContact);

    /// <summary>
    /// Each card has its own flag, so the account and contact cards can be in edit mode at the same
    /// time.
    /// </summary>
    private bool _accountEditMode;

    private bool _contactEditMode;

    /// <summary>
    /// Each card sits in a MudItem with md=6, so from the medium breakpoint up the first two cards
    /// fill a row and the business card wraps onto the next.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudGrid>(0);
        builder.AddComponentParameter(1, "Justify", Justify.FlexStart);
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(3);
            grid.AddComponentParameter(4, "md", 6);
            grid.AddAttribute(5, "ChildContent", (RenderFragment)RenderAccountCard);
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(6);
            grid.AddComponentParameter(7, "md", 6);
            grid.AddAttribute(8, "ChildContent", (RenderFragment)RenderContactCard);
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(9);
            grid.AddComponentParameter(10, "md", 6);
            grid.AddAttribute(11, "ChildContent", (RenderFragment)RenderBusinessCard);
            grid.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAccountCard(RenderTreeBuilder builder)
    {
        if (_accountEditMode)
        {
            // The region gives RenderEditCard a separate sequence-number space, so its numbers
            // from 0 to 26 cannot clash with the read-only branch's numbers. The early return
            // keeps the two branches exclusive.
            builder.OpenRegion(0);
            RenderEditCard(builder, "Account Details", "Account", OnSwitchAccountEditMode, "margin-top:10px;");
            builder.CloseRegion();
            return;
        }

        builder.OpenComponent<AlsalioDashboardCard>(1);
        builder.AddComponentParameter(2, "Height", "250px");
        builder.AddComponentParameter(3, "Title", "Account Details");
        builder.AddComponentParameter(4, "Style", "background-color: #FAFAFA; padding: 4px");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(10, "div");
            content.AddAttribute(11, "style", "margin-top:10px");
            AddLabelValuePair(content, 20, "Account Status:", AccountData?.AccountStatus);

            content.OpenComponent<AlsalioLabelValuePair>(30);
            content.AddComponentParameter(31, "Label", "Parent Account:");
            content.AddAttribute(32, "ValueContent", (RenderFragment)RenderParentAccount);
            content.CloseComponent();

            // The site nickname, NMI and supply address rows appear only when the account has a
            // non-empty SiteCode; otherwise the card lists only status, parent and billing rows.
            if (!string.IsNullOrEmpty(AccountData?.SiteCode))
            {
                AddLabelValuePair(content, 40, "Site Nickname:", AccountData?.NickName);
                AddLabelValuePair(content, 50, "NMI (Site Code):", AccountData?.SiteCode);
                AddLabelValuePair(content, 60, "Supply Address:", AccountData?.SupplyAddress);
            }

            AddLabelValuePair(content, 70, "Billing Addressee:", AccountData?.BillingAddressee);
            AddLabelValuePair(content, 80, "Billing Address:", AccountData?.SingleLineBillingAddress);
            content.CloseElement();
        }));
        // In read-only mode the header button opens this card's editor through the account switch
        // handler.
        builder.AddAttribute(6, "RightIcon", EditButton(OnSwitchAccountEditMode));
        builder.CloseComponent();
    }

    private void RenderParentAccount(RenderTreeBuilder builder)
    {
        // The check is on ParentAccountId, but the link below is built from ParentAccountNumber.
        if (AccountData?.ParentAccountId == null)
        {
            builder.OpenComponent<MudIcon>(0);
            builder.AddComponentParameter(1, "Class", "ml-2");
            builder.AddComponentParameter(2, "Icon", CheckBoxIcon);
            builder.AddComponentParameter(3, "Size", Size.Small);
            builder.AddComponentParameter(4, "Color", Color.Default);
            builder.CloseComponent();
            return;
        }

        builder.OpenComponent<MudLink>(5);
        builder.AddComponentParameter(6, "Class", "ml-2");
        builder.AddComponentParameter(7, "Typo", Typo.body1);
        // The URL is built by OrgService.Url, so a parent account number such as 1234 produces a
        // link to that account's General tab.
        builder.AddComponentParameter(8, "Href", OrgService.Url($"/Account/{AccountData.ParentAccountNumber}/General"));
        builder.AddAttribute(9, "ChildContent", (RenderFragment)(link => link.AddContent(10, AccountData.ParentAccountNumber)));
        builder.CloseComponent();
    }

    private void RenderContactCard(RenderTreeBuilder builder)
    {
        if (_contactEditMode)
        {
            builder.OpenRegion(0);
            RenderEditCard(builder, "Contact Information", "Contact", OnSwitchContactEditMode, null);
            builder.CloseRegion();
            return;
        }

        builder.OpenComponent<AlsalioDashboardCard>(1);
        builder.AddComponentParameter(2, "Height", "250px");
        builder.AddComponentParameter(3, "Title", "Contact Information");
        builder.AddComponentParameter(4, "Style", "background-color: #FAFAFA;padding:4px");
        builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderPrimaryContact);
        builder.AddAttribute(6, "RightIcon", EditButton(OnSwitchContactEditMode));
        builder.CloseComponent();
    }

    /// <summary>
    /// The read-only card's header button: it opens the card's editor (the edit card shows the same
    /// icon disabled).
    /// </summary>
    private RenderFragment EditButton(Action<AccountDetailViewModel> onSwitch) => icon =>
    {
        icon.OpenComponent<MudIconButton>(0);
        icon.AddComponentParameter(1, "Icon", EditIcon);
        icon.AddComponentParameter(2, "Size", Size.Small);
        // The closure captures the card's own switch handler, so each card's button flips only
        // that card's flag.
        icon.AddComponentParameter(3, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => onSwitch(null!)));
        icon.CloseComponent();
    };

    private void RenderPrimaryContact(RenderTreeBuilder builder)
    {
        // Shows "-" both when there is no primary contact and when the contact has no preferred
        // method.
        var preferredContactMethod = _primaryContact?.PreferredContactMethod == null
            ? "-"
            : _primaryContact.PreferredContactMethod.ToString();

        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "style", "margin-top:10px");
        AddLabelValuePair(builder, 10, "Contact Type:", _primaryContact?.ContactType.ToString());
        // string.Concat treats null parts as empty, so a missing first name gives "Ms  Lee" with
        // two spaces. With no primary contact at all, the row shows just the two spaces.
        AddLabelValuePair(builder, 20, "Full Name:", string.Concat(_primaryContact?.Title, " ", _primaryContact?.FirstName, " ", _primaryContact?.LastName));
        AddLabelValuePair(builder, 30, "Preferred Contact Method:", preferredContactMethod);
        AddLabelValuePair(builder, 40, "Landline Phone:", _primaryContact?.Landline);
        AddLabelValuePair(builder, 50, "Mobile Phone:", _primaryContact?.Mobile);
        AddLabelValuePair(builder, 60, "Email:", _primaryContact?.Email);
        AddLabelValuePair(builder, 70, "Address:", _primaryContact?.FullAddress);
        builder.CloseElement();
    }

    private void RenderBusinessCard(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AlsalioDashboardCard>(0);
        builder.AddComponentParameter(1, "Title", "Business Information");
        builder.AddComponentParameter(2, "Style", "background-color: #FAFAFA;padding:4px");
        builder.AddAttribute(3, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(10, "div");
            content.AddAttribute(11, "style", "margin-top:10px");
            AddLabelValuePair(content, 20, "Business Name:", AccountData?.BusinessName);
            AddLabelValuePair(content, 30, "ABN/ACN:", AccountData?.AbnAcn);
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds the editor version used by both the account and the contact card. The editCardType
    /// string tells AccountDetailEditor which section to edit, and onCancel is the card's switch
    /// handler, so leaving the editor flips the card back.
    /// </summary>
    private void RenderEditCard(RenderTreeBuilder builder, string title, string editCardType, Action<AccountDetailViewModel> onCancel, string? divStyle)
    {
        builder.OpenComponent<AlsalioDashboardCard>(0);
        builder.AddComponentParameter(1, "Title", title);
        builder.AddComponentParameter(2, "Style", "background-color: #FAFAFA;padding:4px");
        // The same edit icon, disabled, keeps the header looking alike while the editor is open.
        builder.AddAttribute(3, "RightIcon", (RenderFragment)(icon =>
        {
            icon.OpenComponent<MudIconButton>(10);
            icon.AddComponentParameter(11, "Disabled", true);
            icon.AddComponentParameter(12, "Icon", EditIcon);
            icon.AddComponentParameter(13, "Size", Size.Small);
            icon.CloseComponent();
        }));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(content =>
        {
            content.OpenElement(20, "div");
            // Only the account card passes a style. The contact card passes null, so its div gets
            // no style attribute.
            if (divStyle != null)
            {
                content.AddAttribute(21, "style", divStyle);
            }
            content.OpenComponent<AccountDetailEditor>(22);
            // The editor calls this to save. The model it gets back is either the saved account or
            // an empty one.
            content.AddComponentParameter(23, "UpdateAccount", new Func<AccountUpdateDto, Task<AccountDetailViewModel>>(UpdateAccount));
            content.AddComponentParameter(24, "OnCancel", EventCallback.Factory.Create<AccountDetailViewModel>(this, onCancel));
            content.AddComponentParameter(25, "SelectedAccount", AccountData);
            content.AddComponentParameter(26, "EditCardType", editCardType);
            content.CloseComponent();
            content.CloseElement();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Uses three consecutive sequence numbers: a call with 20 uses 20, 21 and 22. Callers
    /// therefore space their calls ten apart.
    /// </summary>
    private static void AddLabelValuePair(RenderTreeBuilder builder, int sequence, string label, string? value)
    {
        builder.OpenComponent<AlsalioLabelValuePair>(sequence);
        builder.AddComponentParameter(sequence + 1, "Label", label);
        builder.AddComponentParameter(sequence + 2, "Value", value);
        builder.CloseComponent();
    }

    /// <summary>
    /// The editor passes the saved model, or on a cancel the copy it started from (null only toggles).
    /// Either way the flag toggles, so this handler both enters and leaves edit mode.
    /// </summary>
    private void OnSwitchAccountEditMode(AccountDetailViewModel accountData)
    {
        if (accountData != null)
        {
            AccountData = accountData;
            _singleLineAddress = accountData.BillingAddressDetail.SingleLineAddress;
        }

        _accountEditMode = !_accountEditMode;
            
        // Queues a re-render, so the card switches between its read-only and edit versions.
        StateHasChanged();
    }

    private void OnSwitchContactEditMode(AccountDetailViewModel accountData)
    {
        if (accountData != null)
        {
            AccountData = accountData;
        }

        _contactEditMode = !_contactEditMode;
            
        StateHasChanged();
    }

    protected override void OnInitialized()
    {
        _singleLineAddress = AccountData?.BillingAddressDetail.SingleLineAddress ?? "";
        base.OnInitialized();
    }

    /// <summary>
    /// Runs on every parameter update, so a new AccountData from the parent replaces any locally
    /// saved copy.
    /// </summary>
    protected override void OnParametersSet()
    {
        _singleLineAddress = AccountData?.BillingAddressDetail.SingleLineAddress ?? "";

        base.OnParametersSet();
    }
        
    /// <summary>
    /// Returns the saved account on success. On a declined confirmation, a null result or an
    /// exception, it returns a new empty AccountDetailViewModel and leaves AccountData unchanged.
    /// </summary>
    private async Task<AccountDetailViewModel> UpdateAccount(AccountUpdateDto updateDto)
    {
        try
        {
            // Declining stops here, before any request is sent.
            if (!await DialogService.ConfirmCreate())
            {
                return new AccountDetailViewModel();
            }
            
            // The API is addressed by the current AccountData's account number, and the result is
            // the server's copy of the updated account.
            var updatedAccount = await OrgService.Api.Account[AccountData?.AccountNumber].UpdateAsync(updateDto);

            if (updatedAccount != null)
            {
                // The converted model replaces AccountData, so the cards show the saved values,
                // and the same instance goes back to the editor.
                AccountData = updatedAccount.ToAccountDetailViewModel();
                _singleLineAddress = AccountData.BillingAddressDetail.SingleLineAddress;
                return AccountData;
            }
        }
        catch (Exception ex)
        {
            // The exception is only written to the console and is not rethrown. Control falls
            // through to the empty result below.
            Console.WriteLine(ex);
        }

        return new AccountDetailViewModel();
    }
}
