/*
 * Builds and sends a data request for one organisation. Filter properties set by the caller are
 * first given defaults, then validated, then turned into query parameters. Those parameters are
 * appended to a provider-specific route on the injected HTTP client service. GetDataAsync and
 * GetDataCsvAsync both call SetDefaults, Validate and GetParameters in that order, so defaults
 * fill the gaps before the checks run. SetDefaults writes into the instance's own properties, so a
 * defaulted value stays in place for later calls. Failures are caught and turned into an error
 * DataResult or an empty stream instead of being thrown.
 */
using System.Web;
using Common.Interfaces;
using BraroLio.Common.Enums;
using BraroLio.Common.Exceptions;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Client.Service.Extensions;
using BraroLio.Portal.Client.Service.Interfaces;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Client.Service.Implementations;

public class ClientDataService : IClientDataService
{
    #region fields

    private readonly IHttpClientService httpClientService;

    #endregion    

    public ClientDataService(IHttpClientService httpClientService)
    {
        this.httpClientService = httpClientService;
    }

    #region properties
    public string? Account { get; set; }
    public string? Customer { get; set; }
    public string? SiteCode { get; set; }
    public string? Tou { get; set; }
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
    public int? MaxSeriesValues { get; set; }
    public string? Category { get; set; }
    public string? TimeZone { get; set; }
    public string? Series { get; set; }
    public string? Values { get; set; }
    public bool? Pivot { get; set; }
    public DateTimePeriods? ResolutionPeriod { get; set; }
    public int? ResolutionSize { get; set; }
    
    /// <summary>
    /// Becomes the route segment after data/, and ClientDataServiceFactory sets it to the requested
    /// type name.
    /// </summary>
    public string ProviderName { get; set; }
    #endregion

    #region methods
    /// <summary>
    /// Only fills values that are unset. ToDate becomes midnight yesterday. The period default must
    /// come before the size default, because the size depends on it: with period Minutes and no
    /// size the size is 30, and otherwise it is 1.
    /// </summary>
    protected virtual void SetDefaults()
    {
        if (!FromDate.HasValue) FromDate = DateTime.Now.EndOfPreviousMonth().SOM();
        if (!ToDate.HasValue) ToDate = DateTime.Today.AddDays(-1);
        if (!ResolutionPeriod.HasValue) ResolutionPeriod = DateTimePeriods.Days;
        if (!ResolutionSize.HasValue) ResolutionSize = ResolutionPeriod == DateTimePeriods.Minutes ? 30 : 1;
    }

    /// <summary>
    /// Returns the message of the first rule that fails. Equal From and To dates pass. For Minutes
    /// the size must be at least 5 and a multiple of 5: 15 passes, 7 fails the modulus test, and 0
    /// fails the lower bound.
    /// </summary>
    protected virtual (bool, string) Validate()
    {
        if (FromDate == null) return (false, "FromDate is required");
        if (ToDate == null) return (false, "ToDate is required");
        if (FromDate > ToDate) return (false, "FromDate must be before ToDate");
        if (ResolutionPeriod == null) return (false, "ResolutionPeriod is required");
        if (ResolutionSize == null) return (false, "ResolutionSize is required");
        if (ResolutionPeriod == DateTimePeriods.Minutes && (ResolutionSize < 5 || ResolutionSize % 5 != 0))
        return (false,
        "Resolution Size must be between 5 and 60 minutes, and divisible by 5 = eg 5, 15, 30 , 60 ");
        return (true, "OK");
    }
    
    /// <summary>
    /// Only non-null properties are added, so absent filters are left out of the query. The wire
    /// names differ in places: ResolutionPeriod is sent as Period, ResolutionSize as Size, and
    /// MaxSeriesValues as MaxPivot.
    /// </summary>
    protected  virtual Dictionary<string, string> GetParameters()
    {
        var parameters = new Dictionary<string, string>();

        if (Customer != null)
            parameters.Add("Customer", Customer);
        if (Account != null)
            parameters.Add("Account", Account);

        if (SiteCode != null)
            parameters.Add("SiteCode", SiteCode);
        
        if (Tou != null)
            parameters.Add("Tou", Tou);

        // Dates are sent as yyyy-MM-dd, so the time of day is dropped.
        if (FromDate != null)
            parameters.Add("FromDate", FromDate.Value.ToString("yyyy-MM-dd"));

        if (ToDate != null)
            parameters.Add("ToDate", ToDate.Value.ToString("yyyy-MM-dd"));

        if (ResolutionPeriod != null)
            parameters.Add("Period", ResolutionPeriod.Value.ToString());

        if (ResolutionSize != null)
            parameters.Add("Size", ResolutionSize.Value.ToString());

        if (MaxSeriesValues != null)
            parameters.Add("MaxPivot", MaxSeriesValues.Value.ToString());

        if (Category != null)
            parameters.Add("Category", Category);

        if (TimeZone != null)
            parameters.Add("TimeZone", TimeZone);

        if (Series != null)
            parameters.Add("Series", Series);

        if (Values != null)
            parameters.Add("Values", Values);

        // bool.ToString gives True or False with a capital letter.
        if (Pivot != null)
            parameters.Add("Pivot", Pivot.Value.ToString());
        return parameters;
    }

    #endregion

    #region interface
    
    public async Task<DataResult>
    GetDataAsync(string org)
{
    // Acts as the timer and holder of local notes, and is itself the value returned on failure.
    var  dataResult = new DataResult();
    dataResult.StartedUtc = DateTime.UtcNow;
    try
    {
        SetDefaults();
        var (isValid, errorMessage) = Validate();
        if (!isValid)
        {
            throw new AlsalioClientDataException(errorMessage);
        }

        var queryString = GetParameters().ToQueryString();

        var content = await httpClientService.GetAsync<DataResult>($"api/org/{org}/data/{ProviderName}/{queryString}");
        
        // The elapsed time counts defaulting, validation and the request, since StartedUtc is set
        // before all of them.
        var ms = (int)(DateTime.UtcNow.Subtract(dataResult.StartedUtc).TotalMilliseconds);
        dataResult.Notes.Add(new DataNote("Info", $"Response in {ms}ms"));

        if (string.IsNullOrWhiteSpace(content.Url))
        {
            content.Url = dataResult.Url;
        }
        // Local notes are echoed to the console and merged into the returned result.
        foreach (var note in dataResult.Notes)
        {
            Console.WriteLine(note);
            content.Notes.Add(note);
        }

        // Column analysis is built only when the first column has none.
        if (content.Columns.Count > 0 && content.Columns[0].Analysis == null)
        {
            content.CreateColumnAnalysis();
        }
        return content;

    }
    catch (Exception e)
    {
        // Every failure, whether in validation, the request or post-processing, ends here. The
        // result carries Error and the exception message instead of propagating the exception.
        dataResult.EndedUtc = DateTime.UtcNow;
        dataResult.Error = true;
        dataResult.Notes.Add(new DataNote("Error", e.Message));
        return dataResult;
    }
}

    /// <summary>
    /// Runs the same pipeline against the csv route. Errors only reach the console, and Stream.Null
    /// is returned, so callers get an empty stream instead of an exception.
    /// </summary>
    public async Task<Stream> GetDataCsvAsync(string org)
    {
        try
        {
            SetDefaults();
            var (isValid, errorMessage) = Validate();
            if (!isValid)
            {
                throw new AlsalioClientDataException(errorMessage);
            }
            var parameters = GetParameters().ToQueryString();

            var content = await httpClientService.GetStreamAsync($"api/org/{org}/data/{ProviderName}/csv{parameters}");
            return content;
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
            return Stream.Null;
        }
    }    

    #endregion
}
