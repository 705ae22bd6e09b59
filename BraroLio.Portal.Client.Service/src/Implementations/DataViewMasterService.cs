/*
 * Holds a data view's configuration and the DataViewQuery objects built from it, each created with
 * a reference back to this service. The constructor keeps a JSON deep copy of the starting
 * configuration, then builds Queries from Config.Queries. RunAllQueries runs every query whose
 * status is not Unknown in parallel. MasterResult collects the data of those same queries, keyed
 * by name.
 */
using System.Text.Json;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Interfaces;
using BraroLio.Portal.Client.Service.Models;
using BraroLio.Portal.Model.Models.DataServices;
using Task = System.Threading.Tasks.Task;

namespace BraroLio.Portal.Client.Service.Implementations;

public partial class DataViewMasterService
{
    #region constructors
    
    public DataViewMasterService(string org, DataViewConfiguration config 
    ,IStaticDataService staticDataService
    ,IRemoteDataService remoteDataService
    )
    {
        Org = org;
        Config = config;
        // The copy is taken through serialization, so later edits to Config do not change
        // ConfigInitial.
        ConfigInitial= CopyConfig(config);
        StaticDataService = staticDataService;
        RemoteDataService = remoteDataService;
        // The Queries list in the config must not be null, or this throws.
        ReloadQueries();
    }

    #endregion
    #region properties
    public string Org { get;  }
    public DataViewConfiguration Config { get; set; }
    public DataViewConfiguration ConfigInitial { get; set; }
    public IStaticDataService StaticDataService { get; }
    public IRemoteDataService RemoteDataService { get;  }
    /// <summary>
    /// This is false when there are no queries, even though All on an empty list would be true.
    /// </summary>
    public bool CanExecute => Queries.Count>0 &&  Queries.All(n => n.CanExecute);
    
    public DateRangeWithText MasterDateRange => new (Config.Duration);
    public IntervalWithText MasterInterval => new (Config.Interval);

    #endregion
    #region methods

    public async Task RunAllQueries()
    {
        // Queries with status Unknown are skipped, and the rest run concurrently.
        await Task.WhenAll(Queries.Select(n => n.Status != DataViewQueryStatus.Unknown ? n.Run() : Task.CompletedTask));
    }
    public PlotDataConfiguration? PlotData { get; set; }
    public  bool PlotDataAvailable => PlotData != null;

    public List<DataViewQuery> Queries { get; set; } 
    /// <summary>
    /// ToDictionary throws if two queries that are not Unknown share a Name.
    /// </summary>
    public Dictionary<string, DataResult> MasterResult => Queries.FindAll(n => n.Status != DataViewQueryStatus.Unknown).ToDictionary(n => n.Name, n => n.Data)!;

    public void AddQuery()
    {
        Queries.Add(new DataViewQuery(this));
    }
    public void ReloadQueries()
    {
        // Replaces the whole list, so queries added through AddQuery are discarded. Every rebuilt
        // query starts with status Ready.
        Queries = Config.Queries!.Select((n) => new DataViewQuery(this)
        {
            Name = n.Name,
            Series = n.Series,
            Values = n.Values,
            DataSource = n.DataSource,
            Categories = n.Categories,
            Id = n.Id,
            Status = DataViewQueryStatus.Ready,
            Account = n.Account,
            Accounts = n.Accounts,
            UseParentDateRange = n.UseParentDateRange,
            SelfDateRange = new DateRangeWithText(n.SelfFromDate, n.SelfToDate)
        }).ToList();
    }
    
    public static DataViewConfiguration CopyConfig(DataViewConfiguration config)
    {
        // If deserialization yields null, a new empty configuration is returned. Only the members
        // the serializer handles are copied.
        return 
            JsonSerializer.Deserialize<DataViewConfiguration>(JsonSerializer.Serialize(config),new JsonSerializerOptions() )?? 
            new DataViewConfiguration();
        
        
    }
    
    #endregion
    
}
