/*
 * Holds one data-view query's settings and run state, and writes each setting change into the
 * parent service's configuration under this query's Id. Date range and interval come from the
 * parent's master values, refreshed through ParentDateRangeChanged and ParentIntervalChanged, or
 * from the query's own values, chosen by the use-parent flags. Status becomes Ready once Name and
 * DataSource are both non-blank, which also creates or name-matches a configuration definition and
 * sets Id. Run turns GetQueryArgs into a remote call with Accounts, moves Status through Executing
 * to Completed or Error, and raises OnStatusChanged for listeners.
 */
using Common.Extensions;
using BraroLio.Common.Enums;
using BraroLio.Portal.Client.Service.Helpers;
using BraroLio.Portal.Client.Service.Models;
using BraroLio.Portal.Client.Service.Implementations;
using BraroLio.Portal.Model.Models;
using Microsoft.Extensions.Primitives;
using BraroLio.Portal.Model.Models.DataServices;
using BraroLio.Portal.Client.Service.Extensions;

namespace BraroLio.Portal.Client.Service.Implementations
{
    public class DataViewQuery
    {
        #region Constant

        /// <summary>
        /// Keys used in the query string sent by Run, and the format its dates are written in.
        /// </summary>
        public class Constants
        {
            public const string DateTimeFormat = "yyyy-MM-dd";
            public const string AccountQueryName = "account";
            public const string SeriesQueryName = "series";
            public const string FromDateQueryName = "fromdate";
            public const string ToDateQueryName = "todate";
            public const string ValuesQueryName = "values";
            public const string IntervalQueryName = "period";
            public const string Size = "size";
            public const string Category = "category";
        }

        #endregion

        #region Private
        /// <summary>
        /// Copies of the parent's master values, replaced whenever the parent reports a change.
        /// </summary>
        private DateRangeWithText _parentDateRangeWithText;
        private IntervalWithText _parentIntervalWithText;

        private DateRangeWithText _dateRangeWithText;

        private IntervalWithText _intervalWithText;
        private List<string> _accounts;
       
        private DataViewQueryStatus _status;
        /// <summary>
        /// Both default to true, so a new query follows the parent's range and interval.
        /// </summary>
        private bool _useParentDateRange = true;
        private bool _useParentInterval = true;
        private string _name = string.Empty;
        private string _dataSource = string.Empty;
        private string _values = string.Empty;
        private string _series = string.Empty;
        private string _account = string.Empty;

        private DataViewMasterService Parent { get; }
        #endregion

        #region Property

        public string Id { get; set; } = string.Empty;
        /// <summary>
        /// The config write uses the Id held before UpdateStatus runs. On the edit that makes the
        /// query Ready, the name reaches the configuration through the definition created there.
        /// </summary>
        public string Name
        {
            get =>_name;
            set
            {
                _name = value;
                DataViewConfigHelper.UpdateQueryProperty(Parent.Config, Id, nameof(Name), value);
                UpdateStatus();
            }
        }
        public string DataSource
        {
            get=>_dataSource;
            set
            {
                _dataSource = value;
                DataViewConfigHelper.UpdateQueryProperty(Parent.Config, Id, nameof(DataSource), value);
                Console.WriteLine("SET DATASOURCE" + value);
                UpdateStatus();
            }
        }

        public DataViewQueryStatus Status
        {
            get=>_status;
            set
            {
                // Assigning the current value raises no event.
                if (_status == value) return;
                _status = value;
                OnStatusChanged?.Invoke();

            }
        }

        public string Values
        {
            get=>_values;
            set
            {
                _values = value;
                DataViewConfigHelper.UpdateQueryProperty(Parent.Config, Id, nameof(Values), value);
            }
        }


        public string Series
        {
            get=>_series;
            set
            {
                _series = value;
                DataViewConfigHelper.UpdateQueryProperty(Parent.Config, Id, nameof(Series), value);
            }
        }

        public string Account
        {
            get=>_account;
            set
            {
                _account = value;

                DataViewConfigHelper.UpdateQueryProperty(Parent.Config, Id, nameof(Account), value);
            }
        }

        public List<string>? Accounts
        {
            get => _accounts;
            set
            {
                _accounts = value;
                DataViewConfigHelper.UpdateQueryProperty(Parent.Config, Id, nameof(Accounts), value);
            }
        }

        public bool UseParentDateRange
        {
            get=>_useParentDateRange;
            set
            {
                _useParentDateRange = value;
                DataViewConfigHelper.UpdateQueryProperty(Parent.Config, Id, nameof(UseParentDateRange), value);
            }
        }

        
        /// <summary>
        /// Writes both dates to the configuration but does not switch UseParentDateRange off.
        /// DateRange returns this value only once that flag is false.
        /// </summary>
        public DateRangeWithText SelfDateRange
        {
            get=> _dateRangeWithText;
            set
            {
                _dateRangeWithText = value;
                DataViewConfigHelper.UpdateQueryProperty(Parent.Config, Id, "SelfFromDate", value.FromDate);
                DataViewConfigHelper.UpdateQueryProperty(Parent.Config, Id, "SelfToDate", value.ToDate);
            }
        }
        
        
        public string ErrorText { get; set; } = string.Empty;

        public Action? OnStatusChanged { get; set; }
        public int? Rows { get; set; }

        public int? DurationMs { get; set; }

        /// <summary>
        /// Whichever range is selected here is what GetQueryArgs sends.
        /// </summary>
        public DateRangeWithText DateRange => _useParentDateRange?_parentDateRangeWithText:_dateRangeWithText;

        public IntervalWithText Interval => _useParentInterval? _parentIntervalWithText:_intervalWithText;

        public string? Categories { get; set; } = string.Empty;

        /// <summary>
        /// GetQueryArgs always returns eight pairs, so this follows CanExecute.
        /// </summary>
        public bool QueryReady => CanExecute && GetQueryArgs().Any();

        #endregion

        #region Method

        /// <summary>
        /// The Account assignment writes to the configuration while Id is still empty. Own and
        /// parent ranges both start as the master values.
        /// </summary>
        public DataViewQuery( DataViewMasterService parent )
        {
            
            Parent = parent;
            Account = parent.Config.Account;
            _dateRangeWithText = parent.MasterDateRange;
            _intervalWithText = parent.MasterInterval;

            _parentDateRangeWithText = parent.MasterDateRange;
            _parentIntervalWithText = parent.MasterInterval;
        }

        public IEnumerable<KeyValuePair<string, StringValues>> GetQueryArgs()
        {
            // Dates are written in the yyyy-MM-dd format. Period and size come from the selected
            // interval.
            return new List<KeyValuePair<string, StringValues>>(6)
            {
                new(Constants.AccountQueryName, Account),
                new(Constants.SeriesQueryName, Series),
                new(Constants.ValuesQueryName, Values),
                new(Constants.FromDateQueryName, DateRange.FromDate.ToString(Constants.DateTimeFormat)),
                new(Constants.ToDateQueryName, DateRange.ToDate.ToString(Constants.DateTimeFormat)),
                new(Constants.IntervalQueryName, Interval.Period.ToString()),
                new(Constants.Size, Interval.Interval.ToString()),
                new(Constants.Category, Categories),
            };
        }

        /// <summary>
        /// Blocks on the data-source task. It returns true only when all four settings are
        /// non-blank and DataSource exactly matches an available name.
        /// </summary>
        public bool CanExecute
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(DataSource) ||
                    string.IsNullOrWhiteSpace(Values) || string.IsNullOrWhiteSpace(Series)) return false;

                var dataSource = Parent.StaticDataService.GetAvailableDataSource(Parent.Org);
                var availableDataSources = dataSource.GetAwaiter().GetResult();
                return availableDataSources.Contains((DataSource));
            }
        }

        /// <summary>
        /// The stopwatch is started before the arguments are built. On failure the exception is
        /// rethrown after the status change, so callers see the error as well.
        /// </summary>
        public async Task Run()
        {
            Status = DataViewQueryStatus.Executing;
            OnStatusChanged?.Invoke();
            var watch = System.Diagnostics.Stopwatch.StartNew();
            var queryParameter = GetQueryArgs();
            // If GetData throws, Status becomes Error and DurationMs and Rows keep their earlier
            // values.
            try
            {
                Data = await Parent.RemoteDataService.GetData(Parent.Org, DataSource, queryParameter, Accounts);
            }
            catch (Exception ex)
            {
                ErrorText = ex.Message;
                Status = DataViewQueryStatus.Error;
                OnStatusChanged?.Invoke();
                throw;
            }
            watch.Stop();
            DurationMs = (int)watch.ElapsedMilliseconds;
            Rows = Data?.Rows;
            Status = DataViewQueryStatus.Completed;
            OnStatusChanged?.Invoke();
        }

        /// <summary>
        /// Changes only the stored parent copy. DateRange reflects it only while UseParentDateRange
        /// is true.
        /// </summary>
        public void ParentDateRangeChanged( DateRangeWithText dateRangeWithText )
        {
            _parentDateRangeWithText = dateRangeWithText;
            OnStatusChanged?.Invoke();
        }

        public void ParentIntervalChanged(IntervalWithText intervalWithText )
        {
            _parentIntervalWithText = intervalWithText;
            OnStatusChanged?.Invoke();
        }
 
        /// <summary>
        /// Goes through the Name setter, so a rename also writes the configuration and re-runs
        /// UpdateStatus.
        /// </summary>
        public void Rename( string newName )
        {
            Name = newName;
        }

        /// <summary>
        /// Unlike SelfDateRange, this changes only the local value and writes nothing to the
        /// configuration.
        /// </summary>
        public void SetDateRange( DateRangeWithText range )
        {
            _dateRangeWithText = range;
        }

        public DataResult Data { get; private set; }

        public bool DataAvailable => Data is not null;


        
        
        public bool IsError => Status == DataViewQueryStatus.Error;
        
        
        public bool CanConfig => (Status != DataViewQueryStatus.Executing && Status != DataViewQueryStatus.None);

        /// <summary>
        /// The last remaining query in the parent cannot be deleted.
        /// </summary>
        public bool CanDelete => ((Parent.Queries.Count > 1) && Status != DataViewQueryStatus.Executing);

        public bool CanRename => true;

        /// <summary>
        /// A null Rows compares as not greater than 0, so a result without a row count cannot be
        /// downloaded.
        /// </summary>
        public bool CanDownload => Status == DataViewQueryStatus.Completed && Rows > 0 && Data is not null;

        public bool CanRun => Status!=DataViewQueryStatus.None && Status!=DataViewQueryStatus.Executing;
        
        public bool CanCancel => Status==DataViewQueryStatus.Executing;

        public bool CanView => CanDownload;

        public bool NeedConfiguration => Status == DataViewQueryStatus.None;

        /// <summary>
        /// Removes the definition from the configuration first, then this object from the parent's
        /// list, then notifies listeners.
        /// </summary>
        public void Delete()
        {
            // 从 Config 里删除对应的 Query
            DataViewConfigHelper.RemoveQueryDefinition(Parent.Config, Id);
            Parent.Queries.Remove(this);
            OnStatusChanged?.Invoke();
        }

        private void UpdateStatus()
        {
            if (Status == DataViewQueryStatus.None)
            {
                if (!string.IsNullOrWhiteSpace(Name) && !string.IsNullOrWhiteSpace(DataSource))
                {
                    // Status is set before the definition is added; AddDefaultQueryDefinition
                    // changes Id and carries over values set before this point.
                    Status = DataViewQueryStatus.Ready;
                    // Only create default query definition when both name and data source are set.
                    AddDefaultQueryDefinition();
                }
            }
            // Blanking either field returns the query to None. Filling it in again re-runs
            // AddDefaultQueryDefinition, which then matches by name.
            if (string.IsNullOrWhiteSpace(Name) || string.IsNullOrWhiteSpace(DataSource))
            {
                Status = DataViewQueryStatus.None;
            }
        }

        /// <summary>
        /// Adds a definition with a new Id only if no configured query has the same name; otherwise
        /// this query takes the Id of the existing definition.
        /// </summary>
        private void AddDefaultQueryDefinition()
        {
            // 新增一个默认 Query Definition
            string queryId = Guid.NewGuid().ToString();
            // The first configured query with the same name wins. Names are compared exactly.
            var existingQueryDefinition = Parent.Config.Queries.FirstOrDefault(q => q.Name == Name);
            Id = existingQueryDefinition?.Id ?? queryId;
            if (existingQueryDefinition == null)
            {
                var queryDef = new DataViewConfiguration.QueryDefinition(
                    Name, 
                    DataSource, 
                    new DataViewConfiguration.RenderDefinition("StackedColumn", default(PlotChartType).ToString(),
                        "Quality", 
                        "Consumption",
                        "", 
                        false, 
                        null, 
                        null, 
                        null,
                        null, 
                        "ReadDateTime", 
                        null, 
                        null)
                    {
                        YAxisTitle = "Consumption (kWh) NEW", 
                        XAxisTitle = "Meter Read Date",
                    }, 
                    "Quality", 
                    "Consumption", 
                    Account)
                {
                    Id = queryId
                };
                DataViewConfigHelper.AddQueryDefinition(Parent.Config, queryDef);
                // Settings assigned before this point were written under the earlier Id, so they
                // are re-applied under the new one.
                if (!string.IsNullOrWhiteSpace(_values))
                    DataViewConfigHelper.UpdateQueryProperty(Parent.Config, Id, nameof(Values), _values);
                if (!string.IsNullOrWhiteSpace(_series))
                    DataViewConfigHelper.UpdateQueryProperty(Parent.Config, Id, nameof(Series), _series);
                if (_accounts != null)
                    DataViewConfigHelper.UpdateQueryProperty(Parent.Config, Id, nameof(Accounts), _accounts);
            }
        }
        /// <summary>
        /// Examples: 850 gives "850ms", 12345 gives "12.3s", and 125000 gives 2 minutes and 5
        /// seconds, shown as "2:05m". No duration gives "".
        /// </summary>
        private string DurationText()
        {
            if (!(DurationMs is not null)) return "";
            if(DurationMs < 1000) return $"{DurationMs}ms";
            var seconds = DurationMs/1000.0;
            if(seconds<60) return $"{seconds:0.0}s";
            var minutes = (int)seconds/60;
            var seconds2 = (int)seconds%60;
            return $"{minutes:0}:{seconds2:00}m";
        }
        #endregion
        public string StatusText
        {
            get
            {
                switch (Status)
                {
                    case DataViewQueryStatus.None:
                        return "Not Configured";
                    case DataViewQueryStatus.Ready:
                        return "Ready";
                    case DataViewQueryStatus.Executing:
                        return "Running";
                    case DataViewQueryStatus.Completed:
                        // Example: 12345 rows in 850 ms shows "12,345 rows 850ms".
                        return $"{Rows:#,##0} rows {DurationText()}";
                    case DataViewQueryStatus.Error:
                        return "Error";
                    default:
                        // Only a value outside the five handled statuses reaches this.
                        throw new ArgumentOutOfRangeException(nameof(Status));
                }
            }
        }
    }
}
