/*
 * Describes the meter-data service to the data service framework. It holds the column names, the
 * role of each request parameter, the requirement flags and the connection string. Each access to
 * DataService creates a new AlsalioCisMeterService bound to this provider.
 */
using Dapper;
using BraroLio.Portal.Model.Models.DataServices;
using BraroLio.Portal.Service.DataServices.Providers;
using Microsoft.Data.SqlClient;

namespace BraroLio.Portal.Service.DataServices.Providers;

public class AlsalioCisMeterServiceProvider : IDataServiceProvider
{
    /// <summary>
    /// These names are matched by AlsalioCisMeterService against SeriesParameters[0].Name and
    /// ValuesList(), so renaming one changes which SQL branch a request hits.
    /// </summary>
    public const string ColDateTime = "ReadDateTime";
    public const string ColQuality = "Quality";
    public const string ColMeterType = "MeterType";
    public const string ColSiteCode = "SiteCode";
    public const string ColSiteAccount = "SiteAccount";
    public const string ColTou = "Tou";
    public const string ColChannel = "Channel";
    public const string ColChannelNumber = "ChannelNumber";
    public const string ColMeter = "Meter";
    public const string ColMeterRegister = "MeterRegister";
    public const string ColConsumption = "Consumption (E)";
    public const string ColGeneration = "Generation (B)";
    public const string ColNetEnergy = "NetEnergy";
    public const string ColSites = "Sites";
    public const string ColIntervalSites = "IntervalSites";
    public const string ColBasicSites = "BasicSites";
    public const string ColMissingSites = "MissingSites";
    public const string ColExpectedSites = "ExpectedSites";
    public const string ColExpectedIntervalSites = "ExpectedIntervalSites";
    public const string ColExpectedBasicSites = "ExpectedBasicSites";
    public const string ColDemandKW = "DemandkW";
    public const string ColDemandKVA = "DemandkVA";
    public const string ColReadValue = "ReadValue";
    public const string ColLeadingKVARh = "Leading kvarh (Q)";
    public const string ColLaggingKVARh = "Lagging kvarh (K)";
    public const string ColPowerFactor = "Pf";
    public const string ColPeriod = "Period";

    public AlsalioCisMeterServiceProvider(string cnString)
    {
        CnString = cnString;
    }

    /// <summary>
    /// The service is exposed under this name rather than the class name.
    /// </summary>
    public string Name => "IntervalMeterData";
    /// <summary>
    /// Set once in the constructor; in the code shown it is used only by VerifyDataService.
    /// </summary>
    public string CnString { get; }
    public bool AuthRequired => true;
    public bool AccountRequired => true;
    public bool ActiveAccountRequired => false;
    public Func<Portal.Model.Models.DataServices.SecurityRequest, SecurityResponse>? 
        DefaultSecurityProvider { get; set; }

    /// <summary>
    /// A new service instance is created on every read, so request state such as TimeZone or Tou is
    /// not shared between callers.
    /// </summary>
    public DataService DataService => new AlsalioCisMeterService(this);
    public bool DateRangeRequired => true;
    

    /// <summary>
    /// A fresh list is built on every access. ReadDateTime is the only category, nine parameters
    /// are series and the remaining seventeen are values. Each series name here has a matching
    /// branch in GetSeriesSelect.
    /// </summary>
    public List<DataParameter> Parameters => new ()
    {
        new DataParameter(ColDateTime) { IsCategory = true },
        new DataParameter(ColQuality) { IsSeries = true },
        new DataParameter(ColMeterType) { IsSeries = true },
        new DataParameter(ColSiteCode) { IsSeries = true },
        new DataParameter(ColSiteAccount) { IsSeries = true },
        new DataParameter(ColTou) { IsSeries = true },
        new DataParameter(ColChannel) { IsSeries = true },
        new DataParameter(ColChannelNumber) { IsSeries = true },
        new DataParameter(ColMeter) { IsSeries = true },
        new DataParameter(ColMeterRegister) { IsSeries = true },
        new DataParameter(ColConsumption) { IsValue = true },
        new DataParameter(ColGeneration) { IsValue = true },
        new DataParameter(ColNetEnergy) { IsValue = true },
        new DataParameter(ColSites) { IsValue = true },
        new DataParameter(ColIntervalSites) { IsValue = true },
        new DataParameter(ColBasicSites) { IsValue = true },
        new DataParameter(ColMissingSites) { IsValue = true },
        new DataParameter(ColExpectedSites) { IsValue = true },
        new DataParameter(ColExpectedIntervalSites) { IsValue = true },
        new DataParameter(ColExpectedBasicSites) { IsValue = true },
        new DataParameter(ColDemandKW) { IsValue = true },
        new DataParameter(ColDemandKVA) { IsValue = true },
        new DataParameter(ColReadValue) { IsValue = true },
        new DataParameter(ColLeadingKVARh) { IsValue = true },
        new DataParameter(ColLaggingKVARh) { IsValue = true },
        new DataParameter(ColPowerFactor) { IsValue = true },
        new DataParameter(ColPeriod) { IsValue = true },
    };

    public DataServiceRegister? Parent { get; set; }
    /// <summary>
    /// The service reads only SeriesParameters[0], consistent with single-series requests.
    /// </summary>
    public bool MultiSeries => false;
    public bool CategoryRequired => true;
    public bool SeriesRequired => false;
    public bool ValueRequired => false;


    /// <summary>
    /// Checks connectivity and that MeterData.Sites exists by running a query that returns no rows;
    /// any SqlClient failure propagates to the caller, and the using declaration disposes the
    /// connection when the method returns.
    /// </summary>
    public void VerifyDataService()
    {
        using var connection = new SqlConnection(CnString);
        connection.Query(@"select top 0 id  from MeterData.Sites");
    }
    
}
