/*
 * Renders a secured invoice detail page. AlsalioSecurePage checks read permission on
 * "/org/finance" for the route's org and then calls OnSecuredAccessAsync. That method fetches the
 * invoice through the OrgService API and flattens every public property of InvoiceDetailViewModel
 * into _invoiceGeneralInfo, as label to (display text, optional link) pairs. BuildRenderTree hands
 * that dictionary to the InvoiceMain tab and shows either the title and tabs or the apology
 * message, never both. OnParametersSet rebuilds the breadcrumb trail from InvoiceNumber on each
 * parameter change, separately from the data fetch.
 */
using System.Reflection;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Pages.Accounts.Finance.InvoiceDetailTabs;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.ViewModel.Finance;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Accounts.Finance;

/// <summary>
/// Page for one invoice, reached by invoice number with an optional tab name. Data loads only after
/// AlsalioSecurePage grants read access to the org finance resource.
/// </summary>
[Layout(typeof(MainLayout))]
[Authorize]
[Route("/Org/{OrgCode}/Finance/Invoice/{InvoiceNumber}")]
[Route("/Org/{OrgCode}/Finance/Invoice/{InvoiceNumber}/{TabName}")]
public class Invoice : ComponentBase
{
    [Inject] private NavigationManager NavigationManager { get; set; }

    [Inject] private NavigationManager NavManager { get; set; }

    [Parameter] public string TabName { get; set; }
    /// <summary>
    /// Set only inside the security callback, so it is null until AlsalioSecurePage grants access;
    /// it builds the link URLs for the account and payment rows.
    /// </summary>
    private OrgService _orgService { get; set; }

    [Parameter]
    public required string OrgCode { get; set; } = string.Empty;

    [Parameter]
    public required string AccountNumber { get; set; } = string.Empty;

    [Parameter]
    public required string InvoiceNumber { get; set; } = string.Empty;

    private string _accountNumber { get; set; }
    /// <summary>
    /// Computed on each read, so it shows the account number only after the fetch sets
    /// _accountNumber; before that, the text ends with "for Account " and nothing after it.
    /// </summary>
    private string _title => $"Invoice {InvoiceNumber} for Account {_accountNumber}";

    private string _errorMessage { get; set; } = string.Empty;

    /// <summary>
    /// Key is the row label, value is the text shown and url is an optional link, where a null url
    /// means plain text. InvoiceMain receives this same dictionary instance, so rows added by the
    /// fetch reach the tab on the next render.
    /// </summary>
    private Dictionary<string, (string value, string url)> _invoiceGeneralInfo = new();

    private List<BreadcrumbItem> _breadcrumbs { get; set; } = new();

    /// <summary>
    /// Called back by AlsalioSecurePage once access is granted. Any failure in the fetch or mapping
    /// sets the apology message, which hides the title and tabs.
    /// </summary>
    private async Task OnSecuredAccessAsync(OrgService orgService)
    {
        _orgService = orgService;
        try
        {
            // The API result is cast to the view model; a result of another runtime type throws
            // here and ends in the catch below.
            var invoiceDetails = (InvoiceDetailViewModel)await _orgService.Api.Invoice[InvoiceNumber]
                .DataAsync();
            _accountNumber = invoiceDetails.AccountNumber;

            // Reflection walks every public property, so a property added to
            // InvoiceDetailViewModel becomes a row without changing this page; only the names in
            // the switch get special formatting.
            foreach (var property in typeof(InvoiceDetailViewModel).GetProperties())
            {
                var value = property.GetValue(invoiceDetails);
                var propertyName = property.Name;
                // A property name already present as a key is skipped, and its first value is
                // kept.
                if (!_invoiceGeneralInfo.ContainsKey(propertyName))
                {
                    switch (propertyName)
                    {
                        // The account row links to the account's General page; for example,
                        // AccountNumber "A100" gives the text "A100" and a link built from
                        // "/Account/A100/General".
                        case "AccountNumber":
                            _invoiceGeneralInfo.Add(propertyName,
                                (value?.ToString(),
                                    _orgService.Url($"/Account/{value?.ToString()}/General")));
                            break;
                        // Money fields go through ToCurrencyString; a null value leaves the text
                        // null rather than formatting a zero.
                        case "Total" or "Outstanding" or "Overdue":
                            _invoiceGeneralInfo.Add(propertyName,
                                (value?.ToCurrencyString(), null));
                            break;
                        // Payments becomes one row per payment instead of one row for the list.
                        // With two payments, the keys are "Payment 1  " and "Payment 2  " (two
                        // trailing spaces). Each row shows PaymentId, the local payment date and
                        // the amount, and links by PaymentNumber rather than PaymentId.
                        case "Payments":
                            var payments = (List<InvoicePaymentDto>)value;
                            // A null list fails this test because a lifted comparison with null is
                            // false, and so does an empty list; either case falls to a single
                            // "Payments" row with no text and no link.
                            if (payments?.Count > 0)
                            {
                                var i = 1;
                                foreach (var payment in payments)
                                {
                                    _invoiceGeneralInfo.Add($"Payment {i}  ",
                                        ($"Payment {payment.PaymentId}   {payment.PaymentDate.ToAlsalioLocalDate()}   {payment.Amount}",
                                            _orgService.Url($"/Finance/Payment/{payment.PaymentNumber}")));

                                    i++;
                                }
                            }
                            else
                            {
                                _invoiceGeneralInfo.Add(propertyName, (null, null));
                            }

                            break;
                        // Any other property is shown through ToString with no link; a null value
                        // gives null text.
                        default:
                            _invoiceGeneralInfo.Add(propertyName,
                                (value?.ToString(), null));
                            break;
                    }
                }
            }
        }
        catch (Exception)
        {
            // Only the message is kept, not the exception. A non-empty _errorMessage makes
            // BuildRenderTree omit the title and tabs.
            _errorMessage =
                "Error fetching invoice details. We apologize for any inconvenience this may have caused, please feel free to contact our support team.";
        }
    }

    protected override void OnParametersSet()
    {
        base.OnParametersSet();
        // Rebuilt on every parameter set, so moving to another invoice number updates the trail.
        // The true argument marks Finance and the current invoice as disabled MudBlazor crumbs,
        // leaving Home and Invoices as the clickable links.
        _breadcrumbs = new List<BreadcrumbItem>
        {
            new("Home", NavigationManager.GetOrgUrl($"/Home")),
            new("Finance", NavigationManager.GetOrgUrl("/Finance"), true),
            new("Invoices", NavigationManager.GetOrgUrl("/Finance/Invoices")),
            new(InvoiceNumber ?? "", NavigationManager.GetOrgUrl($"/Finance/Invoice/{InvoiceNumber}"), true)
        };
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers here are fixed literals that Blazor's diffing matches between renders,
        // so each source position keeps its own unique number and new nodes need new ones. The
        // whole page is ChildContent of AlsalioSecurePage, which receives the org, the resource,
        // the permission and the loading callback.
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
                // The error component is always emitted and toggled by Visible, while the title
                // and tabs below are left out of the tree entirely whenever a message is set.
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
                    // route.
                    containerBuilder.AddComponentParameter(21, "ActiveId", TabName);
                    // Only "Main" is listed. How a TabName outside this list is handled is left to
                    // AlsalioTabSet.
                    containerBuilder.AddComponentParameter(22, "IdList", new[] { "Main" });
                    containerBuilder.AddAttribute(23, "ChildContent", (RenderFragment)(tabSetBuilder =>
                    {
                        tabSetBuilder.OpenComponent<AlsalioTab>(24);
                        tabSetBuilder.AddComponentParameter(25, "Title", "Main");
                        tabSetBuilder.AddComponentParameter(26, "Id", "Main");
                        tabSetBuilder.AddAttribute(27, "ChildContent", (RenderFragment)(tabBuilder =>
                        {
                            tabBuilder.OpenComponent<InvoiceMain>(28);
                            tabBuilder.AddComponentParameter(29, "InvoiceData", _invoiceGeneralInfo);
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
