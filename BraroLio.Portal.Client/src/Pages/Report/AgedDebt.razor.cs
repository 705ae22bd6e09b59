/*
 * Renders an organisation's aged-debt report as a server-paged grid with four filters and a CSV
 * download. OnInitializedAsync sets the breadcrumb and builds the grid parameters, which hand
 * GetTableDataAsync and GoToExport to the grid as callbacks. BuildRenderTree nests the grid inside
 * a secured page and a container, and BuildFilters renders the filter controls. Each filter
 * handler adds or removes a filter item on the captured grid and reloads it, so the grid calls
 * GetTableDataAsync again with the current items. The grid and filter references are captured
 * during rendering, and the two date filters read each other's values to keep the billed range
 * ordered.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using MudBlazor;
using MudBlazor.Utilities;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Components.Pages;
using BraroLio.Portal.Client.Enums;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel;
using BraroLio.Portal.Client.ViewModel.General;
using BraroLio.Portal.Client.ViewModel.Report;
using BraroLio.Portal.Controls.GeneralControls;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Report
{
    /// <summary>
    /// The route carries the OrgCode parameter used by every data call and link on this page, and
    /// the page requires an authorized user.
    /// </summary>
    [Layout(typeof(Shared.MainLayout))]
    [Route("/Org/{OrgCode}/Report/AgedDebt")]
    [Authorize]
    public class AgedDebt : MenuPageComponentBase
    {
        /// <summary>
        /// Built once in OnInitializedAsync and passed to the grid in BuildGridPage; it holds the
        /// data and export callbacks the grid invokes.
        /// </summary>
        private AlsalioGridPageParameters<AgedDebtReportViewModel> _gridPageParameters;
        
        /// <summary>
        /// Assigned by the reference capture in BuildGridPage, so it stays null until the grid has
        /// rendered; the handlers reach it with the null-conditional operator for that reason.
        /// </summary>
        private AlsalioGridPage<AgedDebtReportViewModel> _alsalioGridPage;
        /// <summary>
        /// Captured in BuildFilters. Each filter's ClearFilterItem delegate is stored in the filter
        /// item it creates, and the two date filters read each other's control value for bounds and
        /// ordering checks.
        /// </summary>
        private AlsalioGridFilter _alsalioGridFilterOverDues;
        private AlsalioGridFilter _alsalioGridFilterAccountBalance;
        private AlsalioGridFilter _alsalioGridFilterInvoiceBillFromDate;
        private AlsalioGridFilter _alsalioGridFilterInvoiceBillToDate;

        /// <summary>
        /// Type keys for filter items; the same constant is used to add and to remove an item, so
        /// each pair must stay identical.
        /// </summary>
        public const string AccountBalanceNameFilter = "accountbalance";
        public const string OverDueNameFilter = "overdue";
        public const string InvoiceBilledFromFilter = "invoiceBilledFrom";
        public const string InvoiceBilledToFilter = "invoiceBilledTo";
        /// <summary>
        /// The keys become the Days Overdue select options in BuildFilters, and the selected key
        /// string itself is what goes into the filter item's values.
        /// </summary>
        public static Dictionary<string, (int? min, int? max)> OverDues = new()
        {
            {"0 - 30", (0, 30)},
            {"31 - 60", (31, 60)},
            {"61 - 90", (61, 90)},
            {"91 - 120", (91, 120)},
            {"121 +", (121, -1)}
        };

        /// <summary>
        /// The keys become the Account Balance select options; as with the overdue filter, the
        /// chosen key text is what is sent as the filter value.
        /// </summary>
        public static Dictionary<string, int?> AccountBalanceFilter = new Dictionary<string, int?>
        {
            {">10$", 10},
            {">50$", 50}
        };

        /// <summary>
        /// Header titles rendered by BuildHeader; their order must match the twelve AddCell calls
        /// in BuildRow, because headers and cells are built separately and line up only by
        /// position.
        /// </summary>
        private static readonly string[] ColumnTitles =
        {
            "Account Number",
            "Account Name",
            "Site Code",
            "Supply Address",
            "State",
            "Days Overdue",
            "Account Balance",
            "Invoice Number",
            "Invoice Issue Date",
            "Invoice Billed From Date",
            "Invoice Billed To Date",
            "Invoice Total"
        };

        protected override async Task OnInitializedAsync()
        {
            AppNotifier?.UpdateBreadcrumb(new List<BreadcrumbItem>
            {
                new BreadcrumbItem("Home", href: "/Org/" + (AppNotifier?.CurrentOrgCode) + "/Home", disabled: false),
                new BreadcrumbItem("Aged Debt", href: null, disabled: true)
            });
            // The grid calls ServerDataApiAsync to fetch each page and ExportAsync when the
            // Download button is pressed, passing its current filter items to both.
            _gridPageParameters = new AlsalioGridPageParameters<AgedDebtReportViewModel>
            {
                ServerDataApiAsync = GetTableDataAsync,
                ExportButtonText = "Download",
                ExportAsync = GoToExport
            };

            await base.OnInitializedAsync();
        }

        /// <summary>
        /// Called by the grid with its paging state and current filter items, which are turned into
        /// an "AgedDebt" query; returns one page of rows plus the server's total count.
        /// </summary>
        private async Task<TableData<AgedDebtReportViewModel>> GetTableDataAsync(TableState state, List<AlsalioGridPageFilterItemViewModel> filterItems)
        {
            // Without an org code no request is made and the grid receives an empty page.
            if (OrgCode == null)
            {
                return new TableData<AgedDebtReportViewModel>();
            }
            var result = await PortalService.Org[OrgCode].Report.ListAsync(
                 filterItems.ToAgedDebtQueryDto("AgedDebt", state));

            // Cast expects every returned item to be a ReportAgedDebtItemDto and throws on any
            // other type; OfType then drops any null produced by the mapping.
            var accounts = result.Items.Cast<ReportAgedDebtItemDto>().Select(r => r.ToAgedDebtReportViewModel()).OfType<AgedDebtReportViewModel>().ToList();
            
            if(accounts != null && accounts.Any())
            {
                // A re-render is requested only when rows came back.
                StateHasChanged();
            }

            // TotalItems is the server's full count rather than the page size, so the pager can
            // span every page: with 10 rows per page and a count of 95, it shows 10 pages.
            return new TableData<AgedDebtReportViewModel>()
            {
                Items = accounts,
                TotalItems = result.TotalCount
            };
        }
        
        private Task OnFilterValueChanged_Overdues(string value)
        {
            // A blank value means the select was cleared, so the overdue item is removed;
            // otherwise the chosen label, such as "31 - 60", becomes the item's single value.
            if (string.IsNullOrWhiteSpace(value))
            {
                _alsalioGridPage?.RemoveFilterItem(OverDueNameFilter);
            }
            else
            {
                _alsalioGridPage?.AddFilterItem(new AlsalioGridPageFilterItemViewModel
                {
                    Values = new() { value },
                    Type = OverDueNameFilter,
                    ClearFilterItem = _alsalioGridFilterOverDues.ClearFilterItem
                });
            }
            // Reloading makes the grid call GetTableDataAsync with the updated filter items.
            _alsalioGridPage?.ReloadGrid();
            
            StateHasChanged();
            
            return Task.CompletedTask;
        }
        private async Task OnFilterValueChanged_InvoiceBilledFrom(DateTime? value) 
        {
            if (value == null)
            {
                _alsalioGridPage?.RemoveFilterItem(InvoiceBilledFromFilter);
            }
            else
            {
                // If the new start is later than the current end, the end filter is cleared first
                // so the range never inverts. When no end date is set, the lifted comparison is
                // false and nothing is cleared.
                if (value > (_alsalioGridFilterInvoiceBillToDate?.GetControlValue() as DateTime?))
                {
                    await _alsalioGridFilterInvoiceBillToDate.ClearFilterItem();
                }

                _alsalioGridPage?.AddFilterItem(new AlsalioGridPageFilterItemViewModel
                {
                    Values = new() { value.Value.ToAlsalioLocalDate() },
                    Type = InvoiceBilledFromFilter,
                    ClearFilterItem = _alsalioGridFilterInvoiceBillFromDate.ClearFilterItem
                });
            }
            _alsalioGridPage?.ReloadGrid();
            // Re-rendering rebuilds the filters, so the other date picker picks up its new MinDate
            // or MaxDate bound.
            StateHasChanged();
        }
        private async Task OnFilterValueChanged_InvoiceBilledTo(DateTime? value)
        {
            if (value == null)
            {
                _alsalioGridPage?.RemoveFilterItem(InvoiceBilledToFilter);
            }
            else
            {
                // Mirror of the start-date check: an end earlier than the current start clears the
                // start filter, and a missing start compares false.
                if (value < (_alsalioGridFilterInvoiceBillFromDate?.GetControlValue() as DateTime?))
                {
                    await _alsalioGridFilterInvoiceBillFromDate.ClearFilterItem();
                }

                _alsalioGridPage?.AddFilterItem(new AlsalioGridPageFilterItemViewModel
                {
                    Values = new() { value.Value.ToAlsalioLocalDate() },
                    Type = InvoiceBilledToFilter,
                    ClearFilterItem = _alsalioGridFilterInvoiceBillToDate.ClearFilterItem
                });
            }
            _alsalioGridPage?.ReloadGrid();
            StateHasChanged();
        }

        private Task OnFilterValueChanged_AccountBalance(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                _alsalioGridPage?.RemoveFilterItem(AccountBalanceNameFilter);
            }
            else
            {
                _alsalioGridPage?.AddFilterItem(new AlsalioGridPageFilterItemViewModel
                {
                    Values = new List<string> { value },
                    Type = AccountBalanceNameFilter,
                    ClearFilterItem = _alsalioGridFilterAccountBalance.ClearFilterItem
                });
            }
            _alsalioGridPage?.ReloadGrid();
            StateHasChanged();

            return Task.CompletedTask;
        }

        /// <summary>
        /// Runs the same query as the grid but passes null in place of the table state, so the
        /// grid's paging state is not applied; no file is produced without an org code or when no
        /// rows come back.
        /// </summary>
        private async Task GoToExport(List<AlsalioGridPageFilterItemViewModel> filterItems)
        {
            if (OrgCode == null)
            {
                return;
            }
            var result = await PortalService.Org[OrgCode].Report.ListAsync(
                filterItems.ToAgedDebtQueryDto("AgedDebt", null));
            var reports = result.Items.Cast<ReportAgedDebtItemDto>().Select(r => r.ToAgedDebtReportViewModel()).OfType<AgedDebtReportViewModel>().ToList();
            if (!reports.Any())
            {
                return;
            }
            // The file name carries the local date formatted as yyyyMMdd.
            var fileName = $"AgedDebts-{DateTime.Now.ToLocalTime():yyyyMMdd}.csv";
            // The await using declarations dispose in reverse order, writer before stream, once
            // the method ends.
            await using var memoryStream = new MemoryStream();
            await using var streamWriter = new StreamWriter(memoryStream);
            await using var csvWriter = new CsvHelper.CsvWriter(streamWriter, CultureInfo.InvariantCulture);
            // Every DateTime and nullable DateTime column is written as day/month/year; other
            // values use the invariant culture.
            var options = new CsvHelper.TypeConversion.TypeConverterOptions { Formats = new[] { "dd/MM/yyyy" } };
            csvWriter.Context.TypeConverterOptionsCache.AddOptions<DateTime>(options);
            csvWriter.Context.TypeConverterOptionsCache.AddOptions<DateTime?>(options);
            await csvWriter.WriteRecordsAsync(reports);
            // Flushing pushes buffered CSV text into the memory stream; without it the bytes read
            // below could be incomplete.
            await csvWriter.FlushAsync();
            memoryStream.Position = 0;
            // The download service takes text, so the bytes are decoded here and encoded as UTF-8
            // again when the file is sent.
            var downloadContent = Encoding.UTF8.GetString(memoryStream.ToArray());
            await BlazorDownloadFileService.DownloadFileFromText(fileName, downloadContent, Encoding.UTF8, "text/csv");
        }
        /// <summary>
        /// Target of the Account Number cell link.
        /// </summary>
        private string GetAccountUrl(AgedDebtReportViewModel agedDebtReport)
        {
             return "/Org/" + OrgCode + "/Account/" + agedDebtReport.AccountNumber;
        }

        /// <summary>
        /// Target of the Invoice Number cell link.
        /// </summary>
        private string GetInvoiceUrl(AgedDebtReportViewModel agedDebtReport)
        {
            return $"/Org/{OrgCode}/Finance/Invoice/{agedDebtReport.InvoiceNumber}";
        }

        /// <summary>
        /// Page content renders inside AlsalioSecurePage, which is given the org, resource and read
        /// permission. The grid sits inside a container.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // Sequence numbers are fixed constants so Blazor can match this frame across renders.
            builder.OpenComponent<AlsalioSecurePage>(0);
            builder.AddComponentParameter(1, "Org", OrgCode);
            builder.AddComponentParameter(2, "Resource", "/org/report");
            builder.AddComponentParameter(3, "Permission", Permission.Read);
            // Everything below renders only through the secure page's ChildContent, after its
            // checks for org, resource and read permission.
            builder.AddAttribute(4, "ChildContent", (RenderFragment)(pageBuilder =>
            {
                pageBuilder.OpenComponent<AlsalioContainer>(5);
                pageBuilder.AddAttribute(6, "ChildContent", (RenderFragment)BuildGridPage);
                pageBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildGridPage(RenderTreeBuilder builder)
        {
            // Search is turned off, and the header, filter and row templates are supplied as
            // render fragments built by the methods below.
            builder.OpenComponent<AlsalioGridPage<AgedDebtReportViewModel>>(0);
            builder.AddComponentParameter(1, "Title", "Aged Debt Report");
            builder.AddComponentParameter(2, "GridPageParameters", _gridPageParameters);
            builder.AddComponentParameter(3, "NoSearch", true);
            builder.AddComponentParameter(5, "AlsalioGridPageHeaderContentTemplate", (RenderFragment)BuildHeader);
            builder.AddComponentParameter(6, "AlsalioGridFilterContentTemplate", (RenderFragment)BuildFilters);
            builder.AddComponentParameter(7, "AlsalioGridPageRowContentTemplate", (RenderFragment<AgedDebtReportViewModel>)BuildRow);
            // Stores the rendered grid so the filter handlers can add and remove items and reload
            // it.
            builder.AddComponentReferenceCapture(8, value => _alsalioGridPage = (AlsalioGridPage<AgedDebtReportViewModel>)value);
            builder.CloseComponent();
        }

        private static void BuildHeader(RenderTreeBuilder builder)
        {
            // Reusing the same sequence numbers in every iteration is allowed, because the
            // sequence marks a code position, not an item.
            foreach (var columnTitle in ColumnTitles)
            {
                builder.OpenComponent<AlsalioGridTh<AgedDebtReportViewModel>>(0);
                builder.AddComponentParameter(1, "ColumnTitle", columnTitle);
                builder.CloseComponent();
            }
        }

        private void BuildFilters(RenderTreeBuilder builder)
        {
            builder.OpenComponent<AlsalioGridFilter>(0);
            builder.AddComponentParameter(1, "FilterType", AlsalioGridFilterType.Select);
            builder.AddComponentParameter(2, "Label", "Days Overdue");
            builder.AddComponentParameter(3, "ValuesChanged", (Func<string, Task>)OnFilterValueChanged_Overdues);
            // Only the dictionary keys are listed as options; the min and max tuples are not
            // passed to the control.
            builder.AddComponentParameter(4, "DataList", OverDues.Select(x => x.Key).ToList());
            builder.AddComponentReferenceCapture(5, value => _alsalioGridFilterOverDues = (AlsalioGridFilter)value);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioGridFilter>(6);
            builder.AddComponentParameter(7, "FilterType", AlsalioGridFilterType.Select);
            builder.AddComponentParameter(8, "ValuesChanged", (Func<string, Task>)OnFilterValueChanged_AccountBalance);
            builder.AddComponentParameter(9, "Label", "Account Balance");
            builder.AddComponentParameter(10, "DataList", AccountBalanceFilter.Select(x => x.Key).ToList());
            builder.AddComponentReferenceCapture(11, value => _alsalioGridFilterAccountBalance = (AlsalioGridFilter)value);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioGridFilter>(12);
            builder.AddComponentParameter(13, "FilterType", AlsalioGridFilterType.DateTime);
            builder.AddComponentParameter(14, "Label", "Invoice Billed From");
            builder.AddComponentParameter(15, "DateChanged", (Func<DateTime?, Task>)OnFilterValueChanged_InvoiceBilledFrom);
            // The start picker's latest selectable date is the current end value, read at render
            // time; a handler's StateHasChanged refreshes this bound after either date changes.
            builder.AddComponentParameter(16, "DateParameter", new AlsalioGridPageFilterDateParameter
            {
                MaxDate = _alsalioGridFilterInvoiceBillToDate?.GetControlValue() as DateTime?
            });
            builder.AddComponentReferenceCapture(17, value => _alsalioGridFilterInvoiceBillFromDate = (AlsalioGridFilter)value);
            builder.CloseComponent();

            builder.OpenComponent<AlsalioGridFilter>(18);
            builder.AddComponentParameter(19, "FilterType", AlsalioGridFilterType.DateTime);
            builder.AddComponentParameter(20, "Label", "Invoice Billed To");
            builder.AddComponentParameter(21, "DateChanged", (Func<DateTime?, Task>)OnFilterValueChanged_InvoiceBilledTo);
            // The end picker's earliest selectable date is the current start value, for the same
            // reason.
            builder.AddComponentParameter(22, "DateParameter", new AlsalioGridPageFilterDateParameter
            {
                MinDate = _alsalioGridFilterInvoiceBillFromDate?.GetControlValue() as DateTime?
            });
            builder.AddComponentReferenceCapture(23, value => _alsalioGridFilterInvoiceBillToDate = (AlsalioGridFilter)value);
            builder.CloseComponent();
        }

        /// <summary>
        /// Returns one row's fragment. Amounts use Australian English currency format, so 1234.5
        /// renders as "$1,234.50".
        /// </summary>
        private RenderFragment BuildRow(AgedDebtReportViewModel agedDebtReportViewModel) => builder =>
        {
            var currencyCulture = CultureInfo.CreateSpecificCulture("en-au");

            // Account and invoice numbers get link cells; the remaining cells show plain values.
            AddCell(builder, "AccountNumber", agedDebtReportViewModel.AccountNumber, GetAccountUrl(agedDebtReportViewModel));
            AddCell(builder, "AccountName", agedDebtReportViewModel.AccountName);
            AddCell(builder, "SiteCode", agedDebtReportViewModel.SiteCode);
            AddCell(builder, "SupplyAddress", agedDebtReportViewModel.SupplyAddress);
            AddCell(builder, "State", agedDebtReportViewModel.State);
            AddCell(builder, "DaysOverdue", agedDebtReportViewModel.DaysOverdue.ToString());
            AddCell(builder, "AccountBalance", agedDebtReportViewModel.AccountBalance.ToString("C", currencyCulture));
            AddCell(builder, "InvoiceNumber", agedDebtReportViewModel.InvoiceNumber, GetInvoiceUrl(agedDebtReportViewModel));
            // Each date shows only when present; a null date reaches AddCell as a null value.
            AddCell(builder, "InvoiceIssueDate", agedDebtReportViewModel.LastInvoiceIssueDate?.ToAlsalioLocalDate());
            AddCell(builder, "InvoiceBilledFromDate", agedDebtReportViewModel.LastInvoiceBilledFromDate?.ToAlsalioLocalDate());
            AddCell(builder, "InvoiceBilledToDate", agedDebtReportViewModel.LastInvoiceBilledToDate?.ToAlsalioLocalDate());
            // A missing invoice total is passed as null rather than formatted as zero.
            AddCell(builder, "InvoiceTotal", agedDebtReportViewModel.LastInvoiceTotal?.ToString("C", currencyCulture));
        };

        /// <summary>
        /// Renders one table cell labelled with dataLabel.
        /// </summary>
        private static void AddCell(RenderTreeBuilder builder, string dataLabel, string dataValue, string link = null)
        {
            builder.OpenComponent<AlsalioGridTd>(0);
            builder.AddComponentParameter(1, "DataLabel", dataLabel);
            // A cell is made a link only when a URL is supplied; otherwise no DataType is set and
            // the cell component uses its default type.
            if (link != null)
            {
                builder.AddComponentParameter(2, "DataType", AlsalioGridPageColumnType.Link);
                builder.AddComponentParameter(3, "Link", link);
            }
            builder.AddComponentParameter(4, "DataValue", dataValue);
            builder.CloseComponent();
        }
    }
}
