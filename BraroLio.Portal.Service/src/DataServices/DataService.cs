/*
 * Runs one data request from start to finish and holds the request's inputs and results, with
 * subclasses supplying the SQL through overridable steps. Query-string values are first copied
 * onto the properties by SetParametersFromQuery. GetData then runs its steps in a fixed order:
 * defaults, input checks, account and security checks, SQL building, the Dapper query, and
 * conversion of the returned rows into a DataResult. The query rows pass through SqlResult into
 * Result, and any exception along the way becomes an error note on the result rather than
 * escaping. ExportAsCsv turns a finished DataResult into comma-separated text in a memory stream.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using BraroLio.Portal.Service.ExtensionMethods;
using BraroLio.Common.Enums;
using BraroLio.Common.Exceptions.DataServices;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Service.DataServices;

/// <summary>
///     Abstract Data Service Class
///     Target .net 8.0
/// </summary>
public abstract class DataService
{
    /// <summary>
    /// Backing field for OrgCode; it stays null until the internal setter runs, and the getter
    /// refuses to hand out a null or empty value.
    /// </summary>
    private string _orgCode;

    /// <summary>
    /// Seeds every collection and the Result so later steps and subclasses can read them without
    /// null checks; MaxSeriesValues starts at 25 and is changed only by a valid MaxPivot query
    /// value.
    /// </summary>
    protected DataService( IDataServiceProvider parent )
    {
        Parent = parent;
        ActualStartDate = new DateTime( 1990, 1, 1 );
        ConnectedSites = [];
        MaxSeriesValues = 25;
        CategoryParameters = [];
        SeriesParameters = [];
        ValueParameters = [];
        SqlStatement = string.Empty;
        SqlParameters = new DynamicParameters();
        Result = new DataResult();
    }

    // The provider that creates this service
    public IDataServiceProvider Parent { get; init; }

    // OrgCode is required, so make it dead obvious if someone tries to access it without setting it
    public string OrgCode
    {
        get
        {
            if ( string.IsNullOrEmpty( _orgCode ) )
            {
                throw new DataServiceInvalidArgumentException( "OrgCode is required, and has not been provided " );
            }

            return _orgCode;
        }
        // Only code in this assembly can set it; VerifySecurity reads it for the account lookup
        // and for the security request, so a missing value fails the request there.
        internal set => _orgCode = value;
    }


    /// <summary>
    /// Each recognised key uses its first matching entry; keys that are absent leave the property
    /// as it was, so earlier values and constructor defaults survive.
    /// </summary>
    public virtual void SetParametersFromQuery( IEnumerable<KeyValuePair<string, Microsoft.Extensions.Primitives.StringValues>> queryEnumerable, List<string>? accountNumbers = null )
    {
        // A null query changes nothing, although the accountNumbers argument is then ignored as
        // well.
        if ( queryEnumerable == null )
        {
            return;
        }

        var queryList = queryEnumerable.ToList();
        if ( queryList.Any( x => x.Key.Same( "Account" ) ) )
        {
            // The explicit string cast yields the entry's text, and Category, Series and Values
            // later split that text into lists.
            Account = ( string )queryList.First( x => x.Key.Same( "Account" ) ).Value;
        }

        if ( queryList.Any( x => x.Key.Same( "Customer" ) ) )
        {
            Customer = ( string )queryList.First( x => x.Key.Same( "Customer" ) ).Value;
        }

        if ( queryList.Any( x => x.Key.Same( "SiteCode" ) ) )
        {
            SiteCode = ( string )queryList.First( x => x.Key.Same( "SiteCode" ) ).Value;
        }

        if ( queryList.Any( x => x.Key.Same( "Tou" ) ) )
        {
            Tou = ( string )queryList.First( x => x.Key.Same( "Tou" ) ).Value;
        }

        if ( queryList.Any( x => x.Key.Same( "FromDate" ) ) )
        {
            var tempFromDate = queryList.First( x => x.Key.Same( "FromDate" ) ).Value.ToString();
            FromDate = tempFromDate.AsDateTime();
        }

        if ( queryList.Any( x => x.Key.Same( "ToDate" ) ) )
        {
            var tempToDate = queryList.First( x => x.Key.Same( "ToDate" ) ).Value.ToString();
            ToDate = tempToDate.AsDateTime();
        }

        if ( queryList.Any( x => x.Key.Same( "Period" ) ) )
        {
            var temp = queryList.First( x => x.Key.Same( "Period" ) ).Value.ToString();
            // The period and size set here are adjusted later by Defaults, which fills in missing
            // values and clamps out-of-range ones.
            ResolutionPeriod = temp.AsEnum<DateTimePeriods>();
        }

        if ( queryList.Any( x => x.Key.Same( "Size" ) ) )
        {
            var temp = queryList.First( x => x.Key.Same( "Size" ) ).Value.ToString();
            ResolutionSize = temp.AsInt();
        }

        //Multiple Params
        if ( queryList.Any( x => x.Key.Same( "Category" ) ) )
        {
            Category = ( string )queryList.First( x => x.Key.Same( "Category" ) ).Value;
        }

        if ( queryList.Any( x => x.Key.Same( "TimeZone" ) ) )
        {
            TimeZone = ( string )queryList.First( x => x.Key.Same( "TimeZone" ) ).Value;
        }

        if ( queryList.Any( x => x.Key.Same( "Series" ) ) )
        {
            Series = ( string )queryList.First( x => x.Key.Same( "Series" ) ).Value;
        }

        if ( queryList.Any( x => x.Key.Same( "Values" ) ) )
        {
            Values = ( string )queryList.First( x => x.Key.Same( "Values" ) ).Value;
        }

        if ( queryList.Any( x => x.Key.Same( "Pivot" ) ) )
        {
            var temp = queryList.First( x => x.Key.Same( "Pivot" ) ).Value.ToString();
            Pivot = temp.AsBool();
        }

        if ( queryList.Any( x => x.Key.Same( "MaxPivot" ) ) )
        {
            // Only an integer result replaces the default; text that AsInt does not turn into a
            // number leaves MaxSeriesValues unchanged.
            var temp = queryList.First( x => x.Key.Same( "MaxPivot" ) ).Value.ToString().AsInt();
            if ( temp != null )
            {
                MaxSeriesValues = temp.Value;
            }
        }

        if ( queryList.Any( x => x.Key.Same( "Interpolation" ) ) )
        {
            var temp = queryList.First( x => x.Key.Same( "Interpolation" ) ).Value.ToString();
            Interpolation = temp.AsEnum<InterpolationType>();
        }

        // An empty list is treated like no list, so AccountList stays null, and
        // VerifyRequiredInput's account check depends on that null.
        if ( accountNumbers is not null && accountNumbers.Count() > 0 )
        {
            AccountList = accountNumbers.ToList();
        }
    }

    // Standard Parameter support is common
    public string? Account { get; set; }
    public List<string>? AccountList { get; set; }
    public DateTime? ActualStartDate { get; set; }
    public string? Customer { get; set; }
    public string? SiteCode { get; set; }
    public string? Tou { get; set; }

    // Since we get one site info per account we can compile a list of connected sites to add to the result
    internal List<string> ConnectedSites { get; set; }
    public DateTime? FromDate { get; set; }
    public DateTime? ToDate { get; set; }
    public int MaxSeriesValues { get; set; }

    /// <summary>
    /// Both ends must be present; equal dates count as a valid one-day range, while a FromDate
    /// after ToDate does not.
    /// </summary>
    public bool DateRangeValid()
    {
        return FromDate.HasValue && ToDate.HasValue && FromDate.Value <= ToDate.Value;
    }

    // Resolution
    public DateTimePeriods? ResolutionPeriod { get; set; }
    public int? ResolutionSize { get; set; }

    public string? Category { get; set; }

    protected List<string> CategoryList()
    {
        // Splits on commas and spaces and drops empty pieces, so "A, B" gives two names; each name
        // must later match a provider parameter in GetParameter.
        return string.IsNullOrWhiteSpace( Category ) ? [] : Category?.Split( new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ).ToList() ?? [];
    }

    protected bool HasCategory()
    {
        return CategoryList().Count > 0;
    }

    protected List<DataParameter> CategoryParameters { get; set; }

    public string? TimeZone { get; set; }

    public string? Series { get; set; }

    protected List<string> SeriesList()
    {
        return string.IsNullOrWhiteSpace( Series ) ? [] : Series?.Split( new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries ).ToList() ?? [];
    }

    protected bool HasSeries()
    {
        return SeriesList().Count > 0;
    }

    protected List<DataParameter> SeriesParameters { get; set; }

    public string? Values { get; set; }

    protected List<string> ValuesList()
    {
        // Unlike Category and Series, this splits only on commas and keeps empty pieces, so "A, B"
        // gives "A" and " B", and "A,,B" gives three entries.
        return string.IsNullOrWhiteSpace( Values ) ? [] : Values?.Split( ',' ).ToList() ?? [];
    }

    protected bool HasValues()
    {
        return ValuesList().Count > 0;
    }

    protected List<DataParameter> ValueParameters { get; set; }

    public bool? Pivot { get; set; }

    public InterpolationType? Interpolation { get; set; }

    // Use the asynchronous approach for most data services
    public virtual async Task<DataResult> GetData( Func<SecurityRequest, SecurityResponse>? securityProvider = null )
    {
        // A fresh Result per call means a reused service object never carries rows or notes over
        // from an earlier run.
        Result = new DataResult { StartedUtc = DateTime.UtcNow };
        try
        {
            // Defaults must run before the checks, because the Tou handling and the resolution
            // values it sets are read later; VerifyRequiredInput must run before VerifySecurity
            // and BuildSql, because it resolves the parameter lists.
            Defaults();
            VerifyRequiredInput();
            VerifySecurity( securityProvider );
            PreChecks();
            BuildSql();

            PreExecuteDataRequest();
            await ExecuteDataRequest();
            CreateDataSet();
            Result.EndedUtc = DateTime.UtcNow;
            Result.Error = false;
        }

        catch ( Exception ex )
        {
            // Every failure, whether a validation exception, an access denial or a SQL error, ends
            // up here, so callers must inspect Result.Error and Notes instead of catching
            // exceptions.
            Result.EndedUtc = DateTime.UtcNow;
            Result.Error = true;
            Result.Notes.Add( new DataNote( "Error", ex.Message ) );
        }

        return Result;
    }

    protected virtual void Defaults()
    {
        // A missing period becomes Day and a missing size becomes 1, and sizes below 1 are raised
        // to 1.
        ResolutionPeriod ??= DateTimePeriods.Day;
        ResolutionSize ??= 1;

        if ( ResolutionSize < 1 )
        {
            ResolutionSize = 1;
        }

        if ( ResolutionPeriod == DateTimePeriods.Minute && ResolutionSize > 1440 )
        {
            ResolutionSize = 1440;
        }

        // Minute sizes are rounded up to the next multiple of five after the 1440 cap, so 7
        // becomes 7 + (5 - 2) = 10, and 1438 becomes 1440.
        if ( ResolutionPeriod == DateTimePeriods.Minute && ResolutionSize % 5 != 0 )
        {
            ResolutionSize = ResolutionSize + ( 5 - ResolutionSize % 5 );
        }

        if ( ResolutionPeriod == DateTimePeriods.Hour && ResolutionSize > 60 )
        {
            ResolutionSize = 60;
        }

        // tou
        if ( HasTou() && Tou.IsNullOrEmpty() )
        {
            // When Series names "Tou" but no Tou value was given, the value is defaulted; when
            // Series does not name it, any supplied Tou is cleared below so it has no effect.
            Tou = "Retail"; // Default to Retail if not specified
        }

        // if no Tou, and it is specified, then null it out
        if ( !HasTou() && Tou.HasValue() )
        {
            Tou = null;
        }
    }

    //When used to indicate series has special meaning to do something special with the model field if it exists
    protected bool HasTou()
    {
        // The match ignores case, so a series entry of "tou" also switches the Tou handling on.
        return SeriesList().Contains( "Tou", StringComparer.OrdinalIgnoreCase );
    }

    protected virtual void PreChecks()
    {
    }

    protected virtual void BuildSql()
    {
    }

    protected virtual void PreExecuteDataRequest()
    {
    }

    protected virtual async Task ExecuteDataRequest()
    {
        // Opens a new connection for each call, and the finally block disposes it even when the
        // query throws.
        var sqlCn = new SqlConnection( Parent.CnString );
        try
        {
            // Dapper returns dynamic rows that CreateDataSet reads as string-to-object
            // dictionaries; the command may run for up to 240 seconds before it times out.
            SqlResult = await sqlCn.QueryAsync( SqlStatement, SqlParameters, commandTimeout: 240 );
        }
        finally
        {
            sqlCn?.Dispose();
        }
    }

    protected virtual void PostExecuteDataRequest()
    {
    }

    protected virtual void InterpolateAndEstimate()
    {
    }

    protected virtual void PostTimeZoneAdjust()
    {
    }

    protected virtual void CreateDataSet()
    {
        // A null or empty result leaves Columns and Data empty and reports zero rows.
        if ( ( SqlResult == null ) || !SqlResult.Any() )
        {
            Result.Rows = 0;
            return;
        }

        Result.Rows = SqlResult.Count();
        if ( Result.Rows == 0 )
        {
            return;
        }

        // Pivot was already set to a non-null value in VerifyRequiredInput, so the fallback to
        // false matters only when a subclass skips that step.
        Result.Pivoted = Pivot ?? false;

        // THis identifies the generalized measure description
        Result.SeriesName = Series ?? string.Empty;

        // Define the Columns
        IDictionary<string, object> testObject = SqlResult.First();
        var colCount = 0;
        foreach ( var colItem in testObject )
        {
            // if pivot, then  we need to use the first value parameter
            var dp = Parent.Parameters.Find( x => x.ColName.Same( colItem.Key ) );
            // In a pivoted result the column names come from data values, so no name lookup is
            // possible; every column takes the format of the single value parameter that
            // VerifyRequiredInput requires.
            if ( Result.Pivoted )
            {
                dp = ValueParameters.FirstOrDefault();
            }

            var dataColumn = new DataColumn( colItem.Key ) { Format = dp?.Format ?? string.Empty };

            Result.Columns.Add( dataColumn );

            colCount = colCount + 1;
        }

        // Populate Row Data
        foreach ( var result in SqlResult )
        {
            // Values are copied in each row's own key order, while the columns came only from the
            // first row, so every row is expected to have the same columns in the same order.
            IDictionary<string, object> modifyableObject = result;
            var arrItems = new object[modifyableObject.Keys.Count];
            for ( var i = 0; i < modifyableObject.Keys.Count; i++ )
            {
                arrItems[i] = modifyableObject.Values.ElementAt( i );
            }

            Result.Data.Add( arrItems );
        }
    }

    protected string SqlStatement { get; set; }
    protected DynamicParameters SqlParameters { get; set; }
    protected IEnumerable<dynamic> SqlResult { get; set; }
    protected DataResult Result { get; set; }


    /// <summary>
    /// Matches on Name, not ColName as CreateDataSet does; an unknown name throws, so one mistyped
    /// category, series or value name fails the whole request.
    /// </summary>
    protected DataParameter GetParameter( string name )
    {
        var parm = Parent.Parameters.Find( x => x.Name.Same( name ) );
        if ( parm == null )
        {
            throw new DataServiceInvalidArgumentException( "Parameter " + name + " is not a known parameter" );
        }

        return parm;
    }

    // Returns true if either FromDate or ToDate is not set
    public virtual bool DateRangeMissing()
    {
        return !FromDate.HasValue || !ToDate.HasValue;
    }

    protected virtual void VerifyRequiredInput()
    {
        // An account requirement is met by either a single Account or a list that
        // SetParametersFromQuery assigned because it was not empty.
        if ( Parent.AccountRequired && Account.IsNullOrEmpty() && AccountList == null )
        {
            throw new DataServiceInvalidArgumentException( "Account number  is required, and has not been provided " );
        }

        // Missing dates are checked before the order of the dates, so each case produces its own
        // message.
        if ( Parent.DateRangeRequired && DateRangeMissing() )
        {
            throw new DataServiceInvalidArgumentException( "FromDate and ToDate are required, and have not been provided " );
        }

        if ( Parent.DateRangeRequired && !DateRangeValid() )
        {
            throw new DataServiceInvalidArgumentException( $"Invalid date range {FromDate:yyyy-MMM-dd} to {ToDate:yyyy-MMM-dd}" );
        }

        if ( !HasCategory() && Parent.CategoryRequired )
        {
            throw new DataServiceInvalidArgumentException( "At least one of Category  is required, and none have been provided" );
        }

        if ( !HasValues() && Parent.ValueRequired )
        {
            throw new DataServiceInvalidArgumentException( "At least one of Value  is required, and none have been provided" );
        }

        if ( !HasSeries() && Parent.SeriesRequired )
        {
            throw new DataServiceInvalidArgumentException( "At least one of series is required, and none have been provided" );
        }

        // This throws a different exception type from the other checks, but GetData reports both
        // the same way.
        if ( SeriesList().Count > 1 && Parent.MultiSeries == false )
        {
            throw new DataServiceExecutionError( "At most one Series Parameter can be specified" );
        }

        // If we have passed the required checks, we can set the parameters for the data service
        AssignParameters();
        // And make sure we have the right parameters for the data service
        Pivot ??= false;
        // The pivot checks come after AssignParameters because they need the resolved
        // ValueParameters; for example, Pivot with Values "A,B" resolves two parameters and is
        // rejected.
        if ( ( Pivot ?? false ) && !HasSeries() )
        {
            throw new DataServiceInvalidArgumentException( "Pivot requires at least one Series parameter" );
        }

        if ( ( Pivot ?? false ) && ValueParameters.Count != 1 )
        {
            throw new DataServiceInvalidArgumentException( "Pivot requires one and only one value parameter" );
        }
    }

    // AssignParameters extracts strings, divides them into lists and resolves them into this service's parameter lists
    private protected void AssignParameters()
    {
        // Rebuilds all three lists each time it runs, replacing the empty lists from the
        // constructor; a failed lookup in one list stops the lists after it from being built.
        CategoryParameters = CategoryList().Select( x => GetParameter( x ) ).ToList();
        SeriesParameters = SeriesList().Select( x => GetParameter( x ) ).ToList();
        ValueParameters = ValuesList().Select( x => GetParameter( x ) ).ToList();
    }

    private protected string Resource => GetResource( Parent.Name );

    private string GetResource( string name )
    {
        // Maps the provider's name to the resource path sent in the security request; any other
        // name falls back to the account resource.
        return name switch
        {
            "IntervalMeterData" => "/org/usage",
            "LifeSupport" => "/org/account",
            "SettlementData" => "/org/settlement",
            "SiteAttributes" => "/org/finance",
            _                => "/org/account"
        };
    }

    private protected void VerifySecurity( Func<SecurityRequest, SecurityResponse>? securityProvider )
    {
        // A provider passed by the caller takes precedence over the parent's default; when neither
        // exists and authorisation is not required, the account work still runs and the security
        // call is skipped.
        securityProvider ??= Parent.DefaultSecurityProvider;
        if ( Parent.AuthRequired && securityProvider == null )
        {
            throw new DataServiceInvalidArgumentException( "SecurityProvider is required, and has not been provided " );
        }

        // Assume that if account stuff is required that we can get the account information from the database
        var accountList = new List<AccountInfo>();
        if ( Parent.AccountRequired )
        {
            // Records without an account number are discarded before counting, so they can neither
            // satisfy the lookup nor make it ambiguous.
            accountList = Parent.Parent.PortDataProvider.GetAccountInfo( OrgCode, Customer, Account, SiteCode )
                .Where( x => x.AccountNumber.HasValue() )
                .ToList();
            if ( !accountList.Any() )
            {
                throw new DataServiceInvalidArgumentException( "Account could not be found" );
            }

            // We need to ignore accounts that don't have active states
            if ( accountList.Count() > 1 )
            {
                // Only an ambiguous match is narrowed to active accounts; a single inactive match
                // continues and is judged by the ActiveAccountRequired check further down.
                accountList = accountList.Where( x => x.Active ).ToList();
                if ( !accountList.Any() )
                {
                    throw new DataServiceInvalidArgumentException( "No Active accounts found" );
                }

                if ( accountList.Count() > 1 )
                {
                    // The message lists at most five distinct account numbers so that a broad
                    // match does not produce a very long error.
                    var firstFew = accountList.Where( x => x.AccountNumber.HasValue() ).Select( x => x.AccountNumber ?? string.Empty ).Distinct().Take( 5 ).ToArray();
                    var coll = string.Join( ',', firstFew );
                    throw new DataServiceInvalidArgumentException( $"Multiple accounts found - only a single account can be specified. Accts={coll} " );
                }
            }

            // Fill out the account information
            var accountInfo = accountList.First();
            // The caller's Account, Customer and SiteCode are replaced with the database values,
            // so the security request and the SQL use the resolved account.
            Account = accountInfo.AccountNumber;
            ActualStartDate = accountInfo.ActualStartDate;
            Customer = accountInfo.CustomerCode;
            SiteCode = accountInfo.SiteCode;

            if ( Parent.DateRangeRequired )
            {
                // The comparisons are lifted nullable comparisons, so when either side is null
                // they are false and leave the date unchanged.
                if ( FromDate < accountInfo.ActualStartDate )
                {
                    FromDate = accountInfo.ActualStartDate;
                }

                // A request running from before the account start to after its end becomes start
                // through end; a ToDate that falls wholly before the start is moved to today
                // instead.
                if ( ToDate > accountInfo.ActualEndDate && FromDate < accountInfo.ActualEndDate )
                {
                    ToDate = accountInfo.ActualEndDate;
                }
                else if ( ToDate < accountInfo.ActualStartDate )
                {
                    ToDate = DateTime.Today;
                }

                // Just in case it got messed up somehow
                if ( !DateRangeValid() )
                {
                    throw new DataServiceInvalidArgumentException( $"Invalid date range after considering Account Start/End Dates  {FromDate:yyyy-MMM-dd} to {ToDate:yyyy-MMM-dd}" );
                }
            }

            // If we are working with an account that is not active, this may not be acceptable
            if ( !accountInfo.Active && Parent.ActiveAccountRequired )
            {
                // This check runs after the date clamping, so an inactive account can still have
                // had its dates adjusted before it is rejected.
                throw new DataServiceInvalidArgumentException( "Account " + Account + " Not Active" );
            }

            if ( accountInfo.ConnectedSites.HasValue() )
            {
                // The list is split on commas and spaces without removing empty pieces.
                ConnectedSites = accountInfo.ConnectedSites?.Split( new[] { ',', ' ' } ).ToList() ?? [];
            }
        }

        // Without a provider, only the account resolution above applies, and no authorisation
        // decision is made.
        if ( securityProvider == null )
        {
            return;
        }

        // Call into security provider
        var request = new SecurityRequest( Resource ) { Account = Account, Customer = Customer, DateRange = new DateRange( FromDate ?? new DateTime( 1900, 1, 1 ), ToDate ?? new DateTime( 9999, 12, 31 ) ), OrgCode = OrgCode, AccountList = AccountList ?? [] };
        // Missing dates are sent as very wide fixed bounds so that the provider always receives a
        // complete range.
        var response = securityProvider( request );

        // The provider's own message is used when it gives one; otherwise the generic denial text
        // is used.
        if ( !response.IsAuthorized )
        {
            throw new DataServiceAccessDenied( !string.IsNullOrEmpty( response.Message ) ? response.Message : "Access Denied" );
        }

        // Plug in adjusted Date Range
        if ( response.AdjustedDateRange != null )
        {
            // The provider can narrow or move the range, and both dates are replaced before they
            // are checked again.
            FromDate = response.AdjustedDateRange.FromDate;
            ToDate = response.AdjustedDateRange.ToDate;
            // Another range check
            if ( !DateRangeValid() )
            {
                throw new DataServiceInvalidArgumentException( $"Invalid date range after security checks Start/End Dates  {FromDate:yyyy-MMM-dd} to {ToDate:yyyy-MMM-dd}" );
            }
        }
    }

    // Utility function to export as CSV file
    public virtual MemoryStream ExportAsCsv( DataResult result )
    {
        // The writer is not disposed here, because disposing a StreamWriter also closes the stream
        // that is returned.
        var memoryStream = new MemoryStream();
        var sw = new StreamWriter( memoryStream );

        WriteCsvStream( result, sw );

        // WriteCsvStream flushes the writer first, so after this rewind the caller reads every
        // byte from the start.
        memoryStream.Seek( 0, SeekOrigin.Begin );
        return memoryStream;
    }

    private void WriteHeader( DataResult result, StreamWriter writer )
    {
        // Marks the first column so that commas are written only between names.
        var n = true;

        // Column names
        foreach ( var colItem in result.Columns )
        {
            if ( n )
            {
                n = false;
            }
            else
            {
                writer.Write( "," );
            }

            // Commas inside a name become spaces so the header keeps the same number of fields as
            // the data rows.
            writer.Write( colItem.Name.Replace( ',', ' ' ) );
        }
    }

    private void WriteCsvStream( DataResult result, StreamWriter writer )
    {
        // Column names
        WriteHeader( result, writer );

        // Rows end with a bare line feed, not a carriage-return pair.
        writer.Write( "\n" );

        foreach ( object[]? itemArray in result.Data )
        {
            var needComma = true;

            var colCount = 0;
            foreach ( var item in itemArray )
            {
                if ( needComma )
                {
                    needComma = false;
                }
                else
                {
                    writer.Write( "," );
                }

                // A null value becomes an empty field, and colCount still advances so the
                // following values line up with their columns.
                if ( item == null )
                {
                    writer.Write( "" );
                    colCount++;
                    continue;
                }

                // The column format is found by position, so each data array must line up with
                // Result.Columns.
                if ( !string.IsNullOrWhiteSpace( result.Columns[colCount].Format ) )
                {
                    var fmt = result.Columns[colCount].Format ?? string.Empty;

                    if ( item is DateTime datetime )
                    {
                        writer.Write( datetime.ToString( fmt ) );
                    }
                    else if ( item is decimal decimalItem )
                    {
                        writer.Write( decimalItem.ToString( fmt ) );
                    }
                    else if ( item is int intItem )
                    {
                        writer.Write( intItem.ToString( fmt ) );
                    }
                    else
                    {
                        writer.Write( item.ToString()?.Replace( ',', ' ' ) ?? "" );
                    }
                }
                else if ( item is DateTime dateTime )
                {
                    // Without a column format, dates use a sortable form with seconds and 24-hour
                    // time.
                    writer.Write( dateTime.ToString( "yyyy-MM-dd HH:mm:ss" ) );
                }
                else if ( item is decimal decimalItem )
                {
                    // Decimals keep at least one and at most six decimal places: 3 gives "3.0",
                    // 12.5 gives "12.5", and 1.23456789 gives "1.234568".
                    writer.Write( decimalItem.ToString( "0.0#####" ) );
                }
                else if ( item is int intItem )
                {
                    writer.Write( intItem.ToString( "0" ) );
                }
                else
                {
                    writer.Write( item.ToString()?.Replace( ',', ' ' ) ?? "" );
                }

                colCount++;
            }

            writer.Write( "\n" );
        }

        // Without this flush, buffered text would not reach the memory stream before ExportAsCsv
        // rewinds and returns it.
        writer.Flush();
    }
}
