/*
 * Builds an organisation's usage page: on start it loads the first page of sites, the account
 * hierarchy and the site label names, and it draws no charts until sites are compared. The user's
 * selection is stored by OnUpdateSelectedIds and copied into IdList by OnCompareSites. OnLoadUsage
 * then fetches one data frame per id concurrently and hands the same frames to both chart helpers.
 * The fields _dateRange and _aggregationLevel are shared query state: every reload reads them, so
 * a change to either re-queries all compared ids. Any chart's columns and rows can be exported as
 * a CSV download.
 */
using System.Collections.Generic;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Plotly.Blazor.LayoutLib;
using Plotly.Blazor;
using Plotly.Blazor.Traces;
using System.Text;
using MudBlazor;
using BraroLio.Portal.Client.Components;
using BraroLio.Portal.Client.Extensions;
using BraroLio.Portal.Client.ViewModel.Site;
using BraroLio.Portal.Client.ViewModel.Chart;
using BraroLio.Portal.Client.ViewModel.Account;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Models.Label;
using BraroLio.Portal.Model.Interface;

namespace BraroLio.Portal.Client.Pages.Usage
{
    [Authorize]
    [Layout(typeof(Shared.MainLayout))]
    [Route("/Org/{OrgCode}/Usage")]

    public partial class Usage : MenuPageComponentBase
    {
        /// <summary>
        /// Null until OnChangeDate runs, which leaves the query's FromDate and ToDate null and the
        /// date parts of the CSV file name empty.
        /// </summary>
        private MudBlazor.DateRange _dateRange { get; set; }
        // Daily until the toolbar picks a level (it offers no Raw, the enum's default).
        private AggregationLevel _aggregationLevel = AggregationLevel.Daily;
        private List<ChartViewModel> SingleChartList { get; set; }
        private List<ChartViewModel> ComparisonChartList { get; set; }
        private ListPageViewModel<SiteViewModel> ListPage { get; set; } = new();
        /// <summary>
        /// Latest selection reported by the site list; only IdList, a copy taken on compare, drives
        /// loading.
        /// </summary>
        private List<string> IdSelected { get; set; }
        private List<string> IdList { get; set; }
        //Input for account/meter nodes
        private List<AccountNodeViewModel> InitialAccountNodes { get; set; } = [];
        /// <summary>
        /// Static, so every instance of this page shares one array, and each initialisation
        /// overwrites it.
        /// </summary>
        private static string[]? _labelString = [];
        private List<LabelItemDtoSample>? _Labels;
        protected override async Task OnInitializedAsync()
        {
            // IdList has no initial value, so on a fresh page the null-conditional count is not
            // greater than zero and no usage is loaded here.
            if (IdList?.Count > 0)
            {
                await OnLoadUsage();
            }

            //这里获取的初始化的第一页的site数据，（搜索页面从SelectlLIst加载数据）
            ListPage = await LoadSiteListDataAsync(OrgCode);

            InitialAccountNodes = await OnGetChildAccounts();

            _Labels = await GetLabels();
            // Only the names are kept for the label filter; colours and descriptions stay in
            // _Labels.
            _labelString = _Labels.Select(label => label.Name).ToArray();

            await base.OnInitializedAsync();
        }
        protected override Task OnAfterRenderAsync(bool firstRender)
        {
            // Runs on every render after the first, each time resetting the trail to Home > Usage
            // > List and then hiding it.
            if (!firstRender)
            {
                AppNotifier?.UpdateBreadcrumb([
                    new BreadcrumbItem(
                        "Home",
                        href: $"/Org/{AppNotifier?.CurrentOrgCode}/Home"
                    ),
                    new BreadcrumbItem("Usage", href: null, disabled: true),
                    new BreadcrumbItem("List", href: null, disabled: true)
                    ]);

                AppNotifier?.SetBreadcrumbVisibility(false);
            }
            return base.OnAfterRenderAsync(firstRender);
        }
        private async Task OnLoadUsage()
        {
            // Frames come back in IdList order, and both helpers receive the same list.
            var dataFrames = await GetDataframes(IdList);

            SingleChartList = SingleChartViewHelper.GetChartList(dataFrames);
            ComparisonChartList = ComparisonChartViewHelper.GetChartList(dataFrames);

            StateHasChanged();
        }
        private async Task<List<DataFrame>> GetDataframes(List<string> idList)
        {
            List<DataFrame> dataFrames = new List<DataFrame>();
            List<Task<DataFrame>> tasks = new List<Task<DataFrame>>();

            // Every request is started before any is awaited, so the meter queries run
            // concurrently instead of one after another.
            foreach (var id in idList)
            {
                var loadMeterDataTask = LoadMeterDataAsync(OrgCode, id);
                tasks.Add(loadMeterDataTask);


            }

            // If any request throws, WhenAll rethrows and the caller's chart lists keep their
            // previous values.
            await Task.WhenAll(tasks);

            foreach (var task in tasks)
            {
                // Each task has already finished, so awaiting it just yields its frame; walking
                // the task list keeps the frames aligned with idList.
                var dataFrame = await task;
                dataFrames.Add(dataFrame);
            }

            return dataFrames;
        }

        private async Task<List<LabelItemDtoSample>> GetLabels()
        {
            // Without an org code no request is made and the label list is empty.
            if (OrgCode == null) return new List<LabelItemDtoSample>();
            var result = await PortalService?.Org[OrgCode].Label["Site"].ListAsync();

            return result.Items.Select(item => new LabelItemDtoSample
            {
                Color = item.LabelColor,
                Name = item.LabelName,
                Description = item.LabelDescription
            }).ToList();
        }
        private async Task OnChangeAggregationLevel(AggregationLevel aggregationLevel)
        {
            // Set before reloading because LoadMeterDataAsync reads this field when building each
            // query.
            _aggregationLevel = aggregationLevel;
            await OnLoadUsage();

            StateHasChanged();
        }
        private async Task OnChangeDate(MudBlazor.DateRange dateRange)
        {
            // Stored before reloading so the new range reaches every query and the export file
            // name.
            _dateRange = dateRange;
            await OnLoadUsage();

            StateHasChanged();
        }
        /// <summary>
        /// The same id is used as the query title, the site key and the meter key.
        /// </summary>
        private async Task<DataFrame> LoadMeterDataAsync(string orgCode, string nmi)
        {
            DataPointQueryDto dataPointQueryDto = new DataPointQueryDto
            {
                Title = nmi,
                FromDate = _dateRange?.Start,
                ToDate = _dateRange?.End,
                AggregationLevel = _aggregationLevel,
                Columns = new List<RequestedDataColumn>
                    {
                        new()
                        {
                            // Five columns are requested; ImportActiveEnergy and Co2 set no
                            // Aggregation and keep that property's default.
                            ColumnType = DataColumnType.ExportActiveEnergy,
                            Aggregation = AggregationType.Average
                        },
                    new()
                        {
                            ColumnType = DataColumnType.ImportActiveEnergy,
                        },
                        new()
                        {
                            ColumnType = DataColumnType.TotalActivePowerCalc,
                            Aggregation = AggregationType.Maximum
                        },
                    new()
                        {
                            ColumnType = DataColumnType.Co2
                        },
                    new()
                        {
                            ColumnType = DataColumnType.Voltage1,
                            Aggregation = AggregationType.Average
                        }
                    }
            };
            return await PortalService?.Org[orgCode].Site[nmi].MeterData[nmi].DataPoints.ListAsync(dataPointQueryDto);
        }
        private async Task DownloadGridDataAsync(ChartViewModel chartViewmodel)
        {
            // The await using declarations are disposed in reverse order: the CSV writer first,
            // then the stream writer, then the stream.
            await using var stream = new MemoryStream();
            await using var writer = new StreamWriter(stream);
            // The final false is CsvWriter's leaveOpen argument, so disposing it also disposes the
            // stream writer.
            await using var csv = new CsvWriter(writer, System.Globalization.CultureInfo.InvariantCulture, false);

            // Dates are written day first with a four-digit year, so the fifth day of the third
            // month gives 05/03 followed by the year.
            var dateConverterOptions = new TypeConverterOptions
            {
                Formats = ["dd/MM/yyyy"]
            };

            csv.Context.TypeConverterOptionsCache.AddOptions<DateTime>(dateConverterOptions);
            csv.Context.TypeConverterOptionsCache.AddOptions<DateTime?>(dateConverterOptions);


            //Headers
            chartViewmodel?.Columns?.ForEach((h) => { csv.WriteField(h); });
            // Ends the header row so the data rows start on the next line.
            await csv.NextRecordAsync();

            //Contents
            chartViewmodel?.Rows?.ForEach(rows =>
            {
                // Each inner list becomes one CSV record, in the same order as Columns.
                rows.ForEach(value => { csv.WriteField(value); });
                csv.NextRecord();
            });

            // Pushes buffered text through to the memory stream; without it the buffer could still
            // be empty when it is read.
            await csv.FlushAsync();
            stream.Position = 0;

            // The title is lower-cased and the range bounds formatted yyyyMMdd; with no range both
            // date parts are empty, giving names such as meter-data-abc--.csv.
            var fileName =
                $"meter-data-{chartViewmodel?.Title?.ToLower()}-{_dateRange?.Start:yyyyMMdd}-{_dateRange?.End:yyyyMMdd}.csv";
            // ToArray copies the whole buffer, and it is decoded back to text because the download
            // call takes a string.
            var streamText = Encoding.UTF8.GetString(stream.ToArray());
            await BlazorDownloadFileService.DownloadFileFromText(fileName, streamText, Encoding.UTF8, "text/csv", false);
        }


        private async Task<ListPageViewModel<SiteViewModel>> LoadSiteListDataAsync(string orgCode, int pageNum = 1, string? searchText = null, string? labels = null)
        {
            // Pages hold 8 sites; an empty search is sent as string.Empty, and a label, when
            // given, is wrapped as a one-element array.
            var siteDto = new SiteQueryDto()
            {
                PageSize = 8,
                PageNum = pageNum,
                Search = string.IsNullOrEmpty(searchText)
                        ? string.Empty
                        : searchText,
                Labels = string.IsNullOrEmpty(labels) ? null : [labels],
            };

            var siteDetails = await PortalService?.Org[orgCode].Site.ListAsync(siteDto);
            var siteViewModels = siteDetails.Items.Select(r => r.ToSiteViewModel()).ToList();

            return new ListPageViewModel<SiteViewModel>()
            {
                SearchText = string.IsNullOrEmpty(searchText)
                        ? string.Empty
                        : searchText,
                CurrentPageNumber = siteDetails.PageNum,
                TotalPageNumber = siteDetails.TotalPages,
                Items = siteViewModels
            };
        }
        private async Task<ListPageViewModel<SiteViewModel>> OnGetList(int pageNum = 1, string? searchText = null, string? labels = null)
        {
            // Updates ListPage as well as returning the page, so both this view and the calling
            // component see it.
            var result = await LoadSiteListDataAsync(OrgCode, pageNum, searchText, labels);
            //可以继续保持用ListPage
            ListPage = result;
            StateHasChanged();

            return result;
        }

        private Task OnUpdateSelectedIds(List<string> list)
        {
            IdSelected = list;
            return Task.CompletedTask;
        }

        private async Task OnCompareSites()
        {
            // Copying the selection means later ticks in the list do not change what is compared
            // until Compare is pressed again.
            IdList = IdSelected.ToList();
            await OnLoadUsage();
            StateHasChanged();
        }

        /// <summary>
        /// Initialisation calls this without an account id; the id is passed through unchanged to
        /// the hierarchy query.
        /// </summary>
        private async Task<List<AccountNodeViewModel>?> OnGetChildAccounts(int? accountId = null)
        {
            var accountNodes = await PortalService?.Org[OrgCode].Account.HierarchyAsync(new AccountQueryByHierarchyDto
            {
                AccountId = accountId
            });

            return accountNodes.Items.Select(r => r.ToAccountNodeViewModel()).ToList();
        }
    }
}
