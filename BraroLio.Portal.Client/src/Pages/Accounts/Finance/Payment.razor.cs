/*
 * Renders a secured payment detail page, reached by payment name with an optional tab, following
 * the same pattern as the invoice page. AlsalioSecurePage checks read permission on "/org/finance"
 * and then calls OnSecuredAccessAsync. That method loads PaymentDetailsViewModel once, keeps the
 * account number and payment date for the title, and turns each public property into a row of
 * _paymentGeneralInfo for the PaymentMain tab. OnParametersSet rebuilds the breadcrumbs from
 * PaymentName on each parameter change, and OrgCode, passed to the security check, is inherited
 * from MenuPageComponentBase.
 */
using System.Reflection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Pages.Accounts.Finance.PaymentDetailTabs;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.ViewModel.Finance;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Client.Pages.Accounts.Finance;

[Layout(typeof(MainLayout))]
[Authorize]
[Route("/Org/{OrgCode}/Finance/Payment/{PaymentName}")]
[Route("/Org/{OrgCode}/Finance/Payment/{PaymentName}/{TabName}")]
public class Payment : MenuPageComponentBase
{
    [Inject] private NavigationManager NavigationManager { get; set; }

    [Parameter] public string TabName { get; set; }
    /// <summary>
    /// Set from the security callback and null before AlsalioSecurePage grants access.
    /// </summary>
    private OrgService _orgService { get; set; }

    [Parameter]
    public required string AccountNumber { get; set; } = string.Empty;

    [Parameter]
    public required string PaymentName { get; set; } = string.Empty;

    private string _accountNumber { get; set; }
    private string _issueDate { get; set; }
    /// <summary>
    /// Shows PaymentDate exactly as the view model's string holds it, with no local-date
    /// conversion; both parts are empty until the fetch succeeds.
    /// </summary>
    private string _title => $"Payment on {_issueDate} for Account {_accountNumber}";

    private string _errorMessage { get; set; } = string.Empty;

    /// <summary>
    /// Same row shape as on the invoice page, label to (text, optional link), but every row here
    /// has a null link.
    /// </summary>
    private Dictionary<string, (string value, string url)> _paymentGeneralInfo = new();

    private List<BreadcrumbItem> _breadcrumbs { get; set; } = new();

    /// <summary>
    /// Called back by AlsalioSecurePage once access is granted. Any failure sets the apology message,
    /// which hides the title and tabs.
    /// </summary>
    private async Task OnSecuredAccessAsync(OrgService orgService)
    {
        _orgService = orgService;
        try
        {
            // The count guard makes the load run once: if AlsalioSecurePage calls back again after
            // rows exist, the API is not called and the rows stay as they are. A failed fetch that
            // added no rows leaves the count at zero, so a later callback tries again.
            if (_paymentGeneralInfo.Count == 0)
            {
                // A result of another runtime type throws on this cast and is caught below.
                var paymentDetails = (PaymentDetailsViewModel)await _orgService.Api.Payment[PaymentName]
                    .DataAsync();
                _accountNumber = paymentDetails.AccountNumber;
                // The date is stored as text for the title; a null PaymentDate leaves the date
                // part of the title empty.
                _issueDate = paymentDetails.PaymentDate;

                // Every public property becomes a row, including AccountNumber and PaymentDate,
                // which also feed the title.
                foreach (var property in typeof(PaymentDetailsViewModel).GetProperties())
                {
                    var value = property.GetValue(paymentDetails);
                    var propertyName = property.Name;
                    if (!_paymentGeneralInfo.ContainsKey(propertyName))
                    {
                        switch (propertyName)
                        {
                            // Amount and Outstanding are formatted as currency; a null value gives
                            // null text instead of a formatted zero.
                            case "Amount" or "Outstanding":
                                _paymentGeneralInfo.Add(propertyName,
                                    (value?.ToCurrencyString(), null));
                                break;
                            // Other properties use ToString; a null value gives null text.
                            default:
                                _paymentGeneralInfo.Add(propertyName,
                                    (value?.ToString(), null));
                                break;
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
            // Any exception from the fetch, the cast or the mapping lands here. The non-empty
            // message hides the title and tabs.
            _errorMessage =
                "Error fetching payment details. We apologize for any inconvenience this may have caused, please feel free to contact our support team.";
        }
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Rebuilt on every parameter set, so the last crumb follows PaymentName. The true argument
        // disables the Finance crumb and the current payment crumb, leaving Home and Payments
        // clickable.
        _breadcrumbs = new List<BreadcrumbItem>
        {
            new("Home", NavigationManager.GetOrgUrl($"/Home")),
            new("Finance", NavigationManager.GetOrgUrl("/Finance"), true),
            new("Payments", NavigationManager.GetOrgUrl("/Finance/Payments")),
            new(PaymentName ?? "", NavigationManager.GetOrgUrl($"/Finance/Payment/{PaymentName}"), true)
        };
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers are fixed literals for Blazor's diffing and must stay unique per source
        // position; the page content is ChildContent of AlsalioSecurePage.
        builder.OpenComponent<AlsalioSecurePage>(0);
        builder.AddComponentParameter(1, "Org", OrgCode);
        builder.AddComponentParameter(2, "Resource", "/org/finance");
        builder.AddComponentParameter(3, "Permission", Permission.Read);
        builder.AddComponentParameter(4, "OnSecuredAsync", new Func<OrgService, Task>(OnSecuredAccessAsync));
        builder.AddAttribute(5, "ChildContent", (RenderFragment)(pageBuilder =>
        {
            pageBuilder.OpenComponent<AlsalioContainer>(6);
            pageBuilder.AddAttribute(7, "ChildContent", (RenderFragment)(containerBuilder =>
            {
                containerBuilder.OpenComponent<AlsalioBreadCrumb>(8);
                containerBuilder.AddComponentParameter(9, "Breadcrumbs", _breadcrumbs);
                containerBuilder.CloseComponent();

                containerBuilder.OpenComponent<AlsalioErrorMessage>(11);
                containerBuilder.AddComponentParameter(12, "Message", _errorMessage);
                containerBuilder.AddComponentParameter(13, "Size", AlsalioErrorMessage.ErrorSize.Medium);
                // The error component is always present and only toggled, while the title and tabs
                // are omitted when a message is set.
                containerBuilder.AddComponentParameter(14, "Visible", !string.IsNullOrEmpty(_errorMessage));
                containerBuilder.CloseComponent();

                if (string.IsNullOrEmpty(_errorMessage))
                {
                    containerBuilder.OpenElement(15, "div");
                    containerBuilder.AddAttribute(16, "class", "mb-4");
                    containerBuilder.OpenComponent<AlsalioPageTitle>(17);
                    containerBuilder.AddComponentParameter(18, "Title", _title);
                    containerBuilder.CloseComponent();
                    containerBuilder.CloseElement();

                    containerBuilder.OpenComponent<AlsalioTabSet>(20);
                    // TabName comes from the optional route segment and is null on the shorter
                    // route. IdList names five ids, while the child content builds a single
                    // AlsalioTab, Main; AlsalioTabSet decides how the other ids are handled.
                    containerBuilder.AddComponentParameter(21, "ActiveId", TabName);
                    containerBuilder.AddComponentParameter(22, "IdList",
                        new[] { "Main", "Charges", "Related", "Payments", "Data" });
                    containerBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(tabSetBuilder =>
                    {
                        tabSetBuilder.OpenComponent<AlsalioTab>(24);
                        tabSetBuilder.AddComponentParameter(25, "Title", "Main");
                        tabSetBuilder.AddComponentParameter(26, "Id", "Main");
                        tabSetBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(tabBuilder =>
                        {
                            tabBuilder.OpenComponent<PaymentMain>(28);
                            tabBuilder.AddComponentParameter(29, "PaymentData", _paymentGeneralInfo);
                            tabBuilder.CloseComponent();
                        }));
                        tabSetBuilder.CloseComponent();
                    }));
                    containerBuilder.CloseComponent();
                }
            }));
            pageBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
