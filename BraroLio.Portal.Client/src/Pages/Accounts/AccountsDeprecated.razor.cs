/*
 * Shows the accounts of the organisation in the route as a server-paged grid with four filters,
 * and exports the filtered accounts as a CSV download. OnInitializedAsync sets the breadcrumb and
 * builds the grid parameters that wire GetTableDataAsync and GoToExport into the grid component.
 * BuildRenderTree wraps the grid in a secure page that checks Read permission on "/org/account".
 * Each filter control's change handler adds or removes a keyed filter item on the grid and reloads
 * it. Each added item carries a ClearFilterItem callback that points back at its filter control,
 * so the grid can reset that control.
 */
using BlazorDownloadFile;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.WebAssembly.Authentication;
using MudBlazor;
using System.Collections.Generic;
using System.IO;
using System.Net.Http.Json;
using System.Text;
using System;
using System.Linq;
using System.Threading.Tasks;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.Service;
using BraroLio.Portal.Client.Shared;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using Permission = BraroLio.Portal.Model.Permission;


namespace BraroLio.Portal.Client.Pages.Accounts
{

    /// <summary>
    /// Only login is enforced here; the Read permission on the account resource is checked by the
    /// AlsalioSecurePage rendered in BuildRenderTree.
    /// </summary>
    [Authorize] // Anyone who is logged in can access this page
    [Layout(typeof(MainLayout))]
    [Route("/Org/{OrgCode}/AccountsDeprecated")]
    public class AccountsDeprecated : MenuPageComponentBase
    {
        /// <summary>
        /// Built in OnInitializedAsync and passed to the grid in BuildGridPage; it holds the data
        /// and export delegates the grid calls back into.
        /// </summary>
        private AlsalioGridPageParameters<AccountViewModel> _gridPageParameters;
        /// <summary>
        /// Set by the reference capture in BuildGridPage, so it stays null until the grid has
        /// rendered; the filter handlers therefore reach it through null-conditional calls.
        /// </summary>
        private AlsalioGridPage<AccountViewModel> _alsalioGridPage;
        /// <summary>
        /// These four filter references are captured in BuildGridFilters and read only by the
        /// matching ClearFilterItem_* methods.
        /// </summary>
        private AlsalioGridFilter _alsalioGridFilterAccountStatus;
        private AlsalioGridFilter _alsalioGridFilterSuburb;
        private AlsalioGridFilter _alsalioGridFilterPostCode;
        private AlsalioGridFilter _alsalioGridFilterBalance;


        protected override async Task OnInitializedAsync()
        {
            // The Home link uses AppNotifier.CurrentOrgCode rather than the route's OrgCode; the
            // Accounts crumb is disabled and has no link because it is the current page.
            AppNotifier?.UpdateBreadcrumb(new List<BreadcrumbItem>()
            {
                new BreadcrumbItem("Home", href: $"/Org/{AppNotifier?.CurrentOrgCode}/Home", icon: null),
                new BreadcrumbItem("Accounts", href: null, disabled: true)
            });

            //Basic Grid Page Construct
            _gridPageParameters = new()
            {
                ServerDataApiAsync = GetTableDataAsync,
                ExportButtonText = "Download",
                ExportAsync = GoToExport
            };
            // The grid parameters are assigned before this await, so they are ready when the page
            // first renders.
            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Called by the grid whenever it needs a page; the MudBlazor TableState (paging and
        /// sorting) and the current filter items are merged into one query DTO, and the returned
        /// TotalCount lets the grid size its pager beyond the rows on this page.
        /// </summary>
        private async Task<TableData<AccountViewModel>> GetTableDataAsync(TableState state, List<AlsalioGridPageFilterItemViewModel> filterItems)
        {
            // Without an org code no request is made and the grid receives an empty result.
            if (OrgCode == null)
            {
                return new TableData<AccountViewModel>() { };
            }
            var result = await PortalService?.Org[OrgCode].Account.ListAsync(filterItems.ToAccountQueryDto(state));

            var sourceItems = result.Items.Select(r => r.ToAccountViewModel()).ToList();
            // A re-render of this page is requested only when at least one row came back; an empty
            // page skips it.
            if (sourceItems.Any())
            {
                StateHasChanged();
            }

            return new TableData<AccountViewModel>()
            {
                Items = sourceItems,
                TotalItems = result.TotalCount
            };
        }

        /// <summary>
        /// Navigates inside the app without a full reload and adds a history entry, using the same
        /// URL shape as GetAccountUrl; a blank account number leads to no navigation.
        /// </summary>
        private Task GoToDetails(string accountNumber)
        {
            if (String.IsNullOrWhiteSpace(accountNumber))
            {
                return null;
            }
            NavManager?.NavigateTo($"/Org/{OrgCode}/Account/{accountNumber}", forceLoad: false, replace: false);
            return Task.CompletedTask;
        }


        /// <summary>
        /// A blank value removes the "AccountStatus" filter item; any other value replaces it with
        /// a one-element list. In both cases the grid is reloaded, so GetTableDataAsync runs again
        /// with the new filter list.
        /// </summary>
        private Task OnFilterValueChanged_AccountStatus(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                //Remove Filter
                _alsalioGridPage?.RemoveFilterItem("AccountStatus");

            }
            else
            {
                // Type is the key that RemoveFilterItem later matches, so it must stay equal to
                // the string passed there.
                _alsalioGridPage?.AddFilterItem(new AlsalioGridPageFilterItemViewModel()
                {
                    Values = new List<string> { value },
                    Type = "AccountStatus",
                    ClearFilterItem = ClearFilterItem_AccountStatus

                });
            }
            _alsalioGridPage?.ReloadGrid();
            return Task.CompletedTask;
        }
        /// <summary>
        /// Same pattern as the status handler, keyed "Suburb" and fed by a free-text input filter.
        /// </summary>
        private Task OnFilterValueChanged_Suburb(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                //Remove Filter
                _alsalioGridPage?.RemoveFilterItem("Suburb");
            }
            else
            {
                _alsalioGridPage?.AddFilterItem(new AlsalioGridPageFilterItemViewModel()
                {
                    Values = new List<string> { value },
                    Type = "Suburb",
                    ClearFilterItem = ClearFilterItem_Suburb
                });
            }
            _alsalioGridPage?.ReloadGrid();
            return Task.CompletedTask;
        }
        /// <summary>
        /// Same pattern, keyed "PostCode" and fed by a free-text input filter.
        /// </summary>
        private Task OnFilterValueChanged_PostCode(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                //Remove Filter
                _alsalioGridPage?.RemoveFilterItem("PostCode");
            }
            else
            {
                _alsalioGridPage?.AddFilterItem(new AlsalioGridPageFilterItemViewModel()
                {
                    Values = new List<string> { value },
                    Type = "PostCode",
                    ClearFilterItem = ClearFilterItem_PostCode
                });
            }
            _alsalioGridPage?.ReloadGrid();
            return Task.CompletedTask;
        }
        /// <summary>
        /// Same pattern, keyed "Balance"; the value comes from the select list in BuildGridFilters,
        /// which offers only "Zero" or "Negative".
        /// </summary>
        private Task OnFilterValueChanged_Balance(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                //Remove Filter
                _alsalioGridPage?.RemoveFilterItem("Balance");
            }
            else
            {
                _alsalioGridPage?.AddFilterItem(new AlsalioGridPageFilterItemViewModel()
                {
                    Values = new List<string> { value },
                    Type = "Balance",
                    ClearFilterItem = ClearFilterItem_Balance
                });
            }
            _alsalioGridPage?.ReloadGrid();
            return Task.CompletedTask;
        }
        /// <summary>
        /// Handed to the grid through ClearFilterItem, so closing a filter chip can reset the
        /// status control; if the reference is not yet captured the result is null instead of a
        /// task.
        /// </summary>
        public Task ClearFilterItem_AccountStatus()
        {
            return _alsalioGridFilterAccountStatus?.ClearFilterItem();

        }
        public Task ClearFilterItem_Suburb()
        {
            return _alsalioGridFilterSuburb?.ClearFilterItem();
        }
        public Task ClearFilterItem_PostCode()
        {
            return _alsalioGridFilterPostCode?.ClearFilterItem();
        }
        public Task ClearFilterItem_Balance()
        {
            return _alsalioGridFilterBalance?.ClearFilterItem();
        }

        /// <summary>
        /// Runs when the grid's Download button is pressed. It receives the grid's current filters
        /// but no TableState, so the query carries the filters without the paging and sort state.
        /// Nothing is downloaded when there is no org code or no matching record.
        /// </summary>
        private async Task GoToExport(List<AlsalioGridPageFilterItemViewModel> filterItems)
        {
            var records = new List<AccountViewModel>();
            if (OrgCode == null)
            {
                return;
            }
            var result = await PortalService?.Org[OrgCode].Account.ListAsync(filterItems.ToAccountQueryDto());

            records = result.Items.Select(r => r.ToAccountViewModel()).ToList();
            if (!records.Any())
            {
                return;
            }

            // The file name holds the local date as eight digits, year then month then day, so it
            // changes once a day.
            var fileName = $"Accounts-{DateTime.Now.ToLocalTime():yyyyMMdd}.csv";
            await using (var memoryStream = new MemoryStream())
            {


                await using (var streamWriter = new StreamWriter(memoryStream))
                {


                    // Invariant culture keeps the CSV's number and separator format independent of
                    // the browser's culture; the leaveOpen value of false lets disposal of the
                    // writer close the stream writer.
                    await using (var writer = new CsvWriter(streamWriter, System.Globalization.CultureInfo.InvariantCulture, false))
                    {

                        // Every DateTime and nullable DateTime column is written day first, with a
                        // two-digit day and month and a four-digit year.
                        var options = new TypeConverterOptions() { Formats = new[] { "dd/MM/yyyy" } };
                        writer.Context.TypeConverterOptionsCache.AddOptions<DateTime>(options);
                        writer.Context.TypeConverterOptionsCache.AddOptions<DateTime?>(options);


                        await writer.WriteRecordsAsync<AccountViewModel>(records);
                        // Flushing pushes the buffered CSV text through the StreamWriter into the
                        // memory stream; without it the array read below can be incomplete.
                        await writer.FlushAsync();

                        memoryStream.Position = 0;

                        // ToArray copies the whole buffer whatever the position, and
                        // StreamWriter's default UTF-8 encoding matches the decoding here.
                        var csv = Encoding.UTF8.GetString(memoryStream.ToArray());

                        // The CSV text is re-encoded as UTF-8 and offered to the browser as a
                        // text/csv file.
                        await BlazorDownloadFileService.DownloadFileFromText(fileName, csv, Encoding.UTF8, "text/csv", false);
                    }
                }
            }

        }

        /// <summary>
        /// Used by the account-number cell in BuildGridRow to make each row link to that account.
        /// </summary>
        private string GetAccountUrl(AccountViewModel accountViewModel)
        {
            return $"/Org/{OrgCode}/Account/{accountViewModel.AccountNumber}";
        }

        /// <summary>
        /// Builds the tree by hand, so sequence numbers must stay fixed and unique across this
        /// method and its fragments (0 to 86) for Blazor's diffing to match frames between renders.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioSecurePage>(0);
            builder.AddComponentParameter(1, "Org", OrgCode);
            builder.AddComponentParameter(2, "Resource", "/org/account");
            builder.AddComponentParameter(3, "Permission", Permission.Read);
            // The grid only exists inside the secure page's ChildContent, so it is built only when
            // that component renders its child content.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(pageBuilder =>
            {
                pageBuilder.OpenComponent<AlsalioContainer>(5);
                pageBuilder.AddAttribute(6, "ChildContent", (RenderFragment)BuildGridPage);
                pageBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Sequence ranges are split by template: headers use 12 to 34, filters 35 to 59, row cells
        /// 60 to 85 and the reference capture 86, which explains the jumps to 35 and 60.
        /// </summary>
        private void BuildGridPage(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioGridPage<AccountViewModel>>(7);
            builder.AddComponentParameter(8, "Title", "Accounts");
            builder.AddComponentParameter(9, "GridPageParameters", _gridPageParameters);
            builder.AddComponentParameter(10, "NoFilter", false);
            builder.AddComponentParameter(11, "AlsalioGridPageHeaderContentTemplate", (RenderFragment)BuildGridHeaders);
            builder.AddComponentParameter(35, "AlsalioGridFilterContentTemplate", (RenderFragment)BuildGridFilters);
            builder.AddComponentParameter(60, "AlsalioGridPageRowContentTemplate", (RenderFragment<AccountViewModel>)BuildGridRow);
            builder.AddComponentReferenceCapture(86, value => _alsalioGridPage = (AlsalioGridPage<AccountViewModel>)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each header takes three sequence numbers (sequence, +1, +2), so starting points 4 apart
        /// (12, 16, … 32) end at 34, just before the filter range.
        /// </summary>
        private static void BuildGridHeaders(RenderTreeBuilder builder)
        {
            AddHeader(builder, 12, "Account Number", "AccountNumber");
            AddHeader(builder, 16, "Account Name", "AccountName");
            AddHeader(builder, 20, "Account Status", "AccountStatus");
            AddHeader(builder, 24, "Site Code", "SiteCode");
            AddHeader(builder, 28, "Site Address", "PhysicalAddress");
            AddHeader(builder, 32, "Account Balance", "AccountBalance");
        }

        private static void AddHeader(RenderTreeBuilder builder, int sequence, string columnTitle, string sortLabel)
        {
            // The sort label can differ from the title; for example, "Site Address" sorts by
            // "PhysicalAddress".
            builder.OpenComponent<AlsalioGridTh<AccountViewModel>>(sequence);
            builder.AddComponentParameter(sequence + 1, "ColumnTitle", columnTitle);
            builder.AddComponentParameter(sequence + 2, "SortLabel", sortLabel);
            builder.CloseComponent();
        }

        /// <summary>
        /// Each filter uses its own block of six sequence numbers and captures its component into
        /// the matching field so the ClearFilterItem_* methods can reset it.
        /// </summary>
        private void BuildGridFilters(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioGridFilter>(36);
            // Although this control is multi-select, its handler takes a single string and wraps
            // it in a one-element list.
            builder.AddComponentParameter(37, "FilterType", AlsalioGridFilterType.MultiSelect);
            builder.AddComponentParameter(38, "Label", "Account Status");
            builder.AddComponentParameter(39, "ValuesChanged", (Func<string, Task>)OnFilterValueChanged_AccountStatus);
            builder.AddComponentReferenceCapture(40, value => _alsalioGridFilterAccountStatus = (AlsalioGridFilter)value);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioGridFilter>(42);
            builder.AddComponentParameter(43, "FilterType", AlsalioGridFilterType.Input);
            builder.AddComponentParameter(44, "Label", "Suburb");
            builder.AddComponentParameter(45, "ValuesChanged", (Func<string, Task>)OnFilterValueChanged_Suburb);
            builder.AddComponentReferenceCapture(46, value => _alsalioGridFilterSuburb = (AlsalioGridFilter)value);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioGridFilter>(48);
            builder.AddComponentParameter(49, "FilterType", AlsalioGridFilterType.Input);
            builder.AddComponentParameter(50, "Label", "PostCode");
            builder.AddComponentParameter(51, "ValuesChanged", (Func<string, Task>)OnFilterValueChanged_PostCode);
            builder.AddComponentReferenceCapture(52, value => _alsalioGridFilterPostCode = (AlsalioGridFilter)value);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioGridFilter>(54);
            builder.AddComponentParameter(55, "FilterType", AlsalioGridFilterType.Select);
            builder.AddComponentParameter(56, "Label", "Account Balance");
            builder.AddComponentParameter(57, "DataList", new List<string> { "Zero", "Negative" });
            builder.AddComponentParameter(58, "ValuesChanged", (Func<string, Task>)OnFilterValueChanged_Balance);
            builder.AddComponentReferenceCapture(59, value => _alsalioGridFilterBalance = (AlsalioGridFilter)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Called by the grid once per row; only the account number cell is a link, and the other
        /// cells show plain values.
        /// </summary>
        private RenderFragment BuildGridRow(AccountViewModel accountViewModel) => builder =>
        {
            builder.OpenComponent<AlsalioGridTd>(61);
            builder.AddComponentParameter(62, "DataLabel", "AccountNumber");
            builder.AddComponentParameter(63, "DataType", AlsalioGridPageColumnType.Link);
            builder.AddComponentParameter(64, "Link", GetAccountUrl(accountViewModel));
            builder.AddComponentParameter(65, "DataValue", accountViewModel.AccountNumber);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioGridTd>(67);
            builder.AddComponentParameter(68, "DataLabel", "AccountName");
            builder.AddComponentParameter(69, "DataValue", accountViewModel.AccountName);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioGridTd>(71);
            builder.AddComponentParameter(72, "DataLabel", "AccountStatus");
            builder.AddComponentParameter(73, "DataValue", accountViewModel.AccountStatus);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioGridTd>(75);
            builder.AddComponentParameter(76, "DataLabel", "SiteCode");
            builder.AddComponentParameter(77, "DataValue", accountViewModel.SiteCode);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioGridTd>(79);
            builder.AddComponentParameter(80, "DataLabel", "PhysicalAddress");
            builder.AddComponentParameter(81, "DataValue", accountViewModel.PhysicalAddress);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioGridTd>(83);
            builder.AddComponentParameter(84, "DataLabel", "Balance");
            // The balance cell's label is "Balance", while its header sorts by "AccountBalance";
            // the value is shown via ToString with no format string.
            builder.AddComponentParameter(85, "DataValue", accountViewModel.AccountBalance.ToString());
            builder.CloseComponent();
        };
    }
}
