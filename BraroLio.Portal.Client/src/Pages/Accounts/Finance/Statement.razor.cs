/*
 * A page for one statement, reached by org code and statement number, with an optional tab name.
 * The render tree wraps everything in AlsalioSecurePage with resource "/org/finance" and Read
 * permission. Its callback stores the OrgService, fetches the statement and flattens each public
 * property of StatementDetailViewModel into _statementGeneralInfo. OnParametersSet rebuilds the
 * breadcrumbs from the current route values. RenderPageContent shows either the error or the title
 * and tab set, and the Main tab hands the flattened dictionary to StatementMain.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using System.Collections.Generic;
using System.Reflection;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Pages.Accounts.Finance.StatementDetailTabs;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.ViewModel.Finance;
using BraroLio.Portal.Controls.Extensions;
using BraroLio.Portal.Controls.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Accounts.Finance
{
    /// <summary>
    /// Page for one statement. Everything is rendered inside AlsalioSecurePage, so the statement is
    /// only fetched once that page calls OnSecuredAccessAsync with an OrgService.
    /// </summary>
    [Authorize]
    [Layout(typeof(MainLayout))]
    [Route("/Org/{OrgCode}/Finance/Statement/{StatementNumber}")]
    [Route("/Org/{OrgCode}/Finance/Statement/{StatementNumber}/{TabName}")]
    public class Statement : ComponentBase
    {
        /// <summary>
        /// Non-empty only after a failed fetch; RenderPageContent then shows AlsalioErrorMessage
        /// and leaves out the title and tabs.
        /// </summary>
        private string _errorMessage { get; set; } = string.Empty;
        /// <summary>
        /// Set at the start of OnSecuredAccessAsync, so it stays empty until the secure page has
        /// run the callback.
        /// </summary>
        private string _title = string.Empty;

        [Inject]
        private NavigationManager NavigationManager { get; set; } = default!;
        /// <summary>
        /// Keys are property names and values are (display text, link) pairs; only the
        /// AccountNumber entry gets a non-null link.
        /// </summary>
        Dictionary<string, (string, string)> _statementGeneralInfo = [];
        /// <summary>
        /// Null when the page is reached through the route without a tab segment; passed as
        /// ActiveId to the tab set.
        /// </summary>
        [Parameter]
        public string TabName { get; set; }
        [Parameter]
        public required string AccountNumber { get; set; } = string.Empty;
        [Parameter]
        public required string StatementNumber { get; set; } = string.Empty;
        [Parameter] public required string OrgCode { get; set; } = string.Empty;

        OrgService? _orgService { get; set; }
        List<BreadcrumbItem> _breadcrumbs { get; set; } = [];

        /// <summary>
        /// Runs as the OnSecuredAsync callback of AlsalioSecurePage. Any exception from the fetch or
        /// the reflection loop is turned into _errorMessage, which hides the title and tabs.
        /// </summary>
        private async Task OnSecuredAccessAsync(OrgService orgService)
        {
            _orgService = orgService;
            _title = "Statement: " + StatementNumber;
            try
            {
                // If DataAsync returns anything other than a StatementDetailViewModel, the cast
                // throws InvalidCastException, and the catch below turns that into the error
                // message.
                var statement = (StatementDetailViewModel)await _orgService.Api.Statement[StatementNumber].DataAsync();
                // The dictionary is filled only while empty, so a repeated callback fetches again
                // but keeps the values from the first fetch.
                if (_statementGeneralInfo.Count == 0)
                {
                    // GetProperties returns the type's public properties, and each one becomes a
                    // single dictionary entry.
                    PropertyInfo[] properties = typeof(StatementDetailViewModel).GetProperties();
                    // Iterate through the properties and get their values
                    foreach (PropertyInfo property in properties)
                    {
                        object? value = property.GetValue(statement);
                        string key = property.Name;

                        // Dictionary.Add throws ArgumentException on a duplicate key; this check
                        // keeps an existing entry instead.
                        if (!_statementGeneralInfo.ContainsKey(key))
                        {
                            if (key.Equals("AccountNumber"))
                            {
                                // Example: an AccountNumber of "A100" becomes ("A100",
                                // _orgService.Url("/Account/A100/General")), which gives the info
                                // card a link to that account.
                                _statementGeneralInfo.Add(key, new(value?.ToString(), _orgService.Url($"/Account/{value?.ToString()}/General")));
                            }
                            else if (key.Equals("Outstanding") || key.Equals("Overdue") || key.Equals("Amount"))
                            {
                                // Money fields go through ToCurrencyString instead of ToString; a
                                // null value gives a null display text.
                                _statementGeneralInfo.Add(key, new(value?.ToCurrencyString(), null));
                            }
                            else
                                _statementGeneralInfo.Add(key, new(value?.ToString(), null));
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception from the fetch, the cast or the property reads ends here, and
                // entries added before the failure stay in the dictionary.
                _errorMessage = "Error fetching statement details. We apologize for any inconvenience this may have caused, please feel free to contact our support team.";
            }
        }

        /// <summary>
        /// Runs on every parameter change, so navigating to another statement updates the last
        /// crumb's text and link. The true argument on the Finance crumb and on the last crumb is
        /// BreadcrumbItem's disabled flag.
        /// </summary>
        protected override void OnParametersSet()
        {
            base.OnParametersSet();
            _breadcrumbs = [
                new("Home", NavigationManager.GetOrgUrl($"/Home")),
                new("Finance", NavigationManager.GetOrgUrl($"/Finance"),true),
                new("Statements", NavigationManager.GetOrgUrl($"/Finance/Statements")),
                new(StatementNumber ?? string.Empty, NavigationManager.GetOrgUrl($"/Finance/Statement/{StatementNumber}"),true)
            ];
        }

        /// <summary>
        /// AlsalioSecurePage receives the page content as ChildContent through RenderContainer and
        /// RenderPageContent; OnSecuredAccessAsync is wrapped as the Func&lt;OrgService, Task&gt;
        /// it invokes.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioSecurePage>(0);
            builder.AddComponentParameter(1, "Org", OrgCode);
            builder.AddComponentParameter(2, "Resource", "/org/finance");
            builder.AddComponentParameter(3, "Permission", Permission.Read);
            builder.AddComponentParameter(4, "OnSecuredAsync", new Func<OrgService, Task>(OnSecuredAccessAsync));
            builder.AddAttribute(5, "ChildContent", (RenderFragment)RenderContainer);
            builder.CloseComponent();
        }

        private void RenderContainer(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioContainer>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)RenderPageContent);
            builder.CloseComponent();
        }

        private void RenderPageContent(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioBreadCrumb>(0);
            builder.AddComponentParameter(1, "Breadcrumbs", _breadcrumbs);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioErrorMessage>(2);
            builder.AddComponentParameter(3, "Message", _errorMessage);
            builder.AddComponentParameter(4, "Size", AlsalioErrorMessage.ErrorSize.Medium);
            // Visible is true under the same condition that leaves out the title and tabs below.
            builder.AddComponentParameter(5, "Visible", !string.IsNullOrEmpty(_errorMessage));
            builder.CloseComponent();

            if (string.IsNullOrEmpty(_errorMessage))
            {
                builder.OpenElement(6, "div");
                builder.AddAttribute(7, "class", "mb-4");
                builder.OpenComponent<AlsalioPageTitle>(8);
                builder.AddComponentParameter(9, "Title", _title);
                builder.CloseComponent();
                builder.CloseElement();

                builder.OpenComponent<AlsalioTabSet>(10);
                builder.AddComponentParameter(11, "ActiveId", TabName);
                builder.AddComponentParameter(12, "IdList", new[] { "Main", "Charges", "Related", "Payments", "Data" });
                builder.AddAttribute(13, "ChildContent", (RenderFragment)RenderTabs);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Builds only the Main tab, which passes the flattened statement dictionary to
        /// StatementMain; the same instance is passed on every render.
        /// </summary>
        private void RenderTabs(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioTab>(0);
            builder.AddComponentParameter(1, "Title", "Main");
            builder.AddComponentParameter(2, "Id", "Main");
            builder.AddAttribute(3, "ChildContent", (RenderFragment)(tab =>
            {
                tab.OpenComponent<StatementMain>(0);
                tab.AddComponentParameter(1, "StatementData", _statementGeneralInfo);
                tab.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
