/*
 * Builds settlement reporting SQL from an embedded template. SetParametersFromQuery copies request
 * values into the filter properties. BuildSql then calls helpers that turn those properties, the
 * resolution period and the series and value selections into SQL fragments and parameters. It
 * fills the template's $(...) placeholders with those fragments. GetWhereClause and BuildSql both
 * add to the same _params dictionary, and their key sets do not overlap, so each key is added once
 * per build.
 */
using System.Security.Cryptography;
using Microsoft.Extensions.Primitives;
using BraroLio.Common.Enums;
using BraroLio.Common.Exceptions.DataServices;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Constants;
using BraroLio.Portal.Service.ExtensionMethods;

namespace BraroLio.Portal.Service.DataServices.Providers;

public class SettlementDataServiceQuery : DataService
{
    /// <summary>
    /// Collects the named query parameters during BuildSql before they are handed to SqlParameters.
    /// </summary>
    private Dictionary<string, object> _params = new();

    public SettlementDataServiceQuery(IDataServiceProvider provider) : base(provider)
    {
    }


	public int? SettlementCase { get; set; }

    public string? Participant { get; set; }
	public string? Tni { get; set; }
	public string? Region { get; set; }
	public string? Area { get; set; }
	public string? Channel { get; set; }
	public string? Network { get; set; }
	public string? GlAccountCode { get; set; }
	public string? Contract { get; set; }
	public string? WholesaleTariff { get; set; }
	public string? TOU { get; set; }  // Time of Use
	public string? MeterTypeCode { get; set; }
	public string? MeterDataAgent { get; set; }
	public string? Source { get; set; }
	public string? Profile { get; set; }
    public string? NMIClassCode { get; set; }
	public string? ParentEmbeddedNetworkIdentifier { get; set; }
	public string? ChildEmbeddedNetworkIdentifier { get; set; }
    public string? DLFCode { get; set; }

	/// <summary>
	/// Only the first entry whose key matches is used. Its StringValues are turned into one string,
	/// and an entry that is present but empty assigns an empty string.
	/// </summary>
	private static void GetStringQuery(IEnumerable<KeyValuePair<string, StringValues>> query, string key, Action<string> assign)
	{
		if (query.Any(x => x.Key.Same(key)))
		{
			assign(query.First(x => x.Key.Same(key)).Value.ToString());
		}
	}

    /// <summary>
    /// Each property is set only when its key is present. A key that is absent leaves the
    /// property's earlier value unchanged.
    /// </summary>
    public override void SetParametersFromQuery(IEnumerable<KeyValuePair<string, StringValues>>? query, List<string> accountNumbers = null)
    {
        if (query == null)
        {
            return;
        }
        base.SetParametersFromQuery(query);
		GetStringQuery(query, "Participant", x => Participant = x);
        GetStringQuery(query, "Tni", x => Tni = x);
		GetStringQuery(query, "Region", x => Region = x);
		GetStringQuery(query, "Area", x => Area = x);
		GetStringQuery(query, "Channel", x => Channel = x);
		GetStringQuery(query, "Network", x => Network = x);
		GetStringQuery(query, "GlAccountCode", x => GlAccountCode = x);
		GetStringQuery(query, "Contract", x => Contract = x);
		GetStringQuery(query, "WholesaleTariff", x => WholesaleTariff = x);
		GetStringQuery(query, "TOU", x => TOU = x);
		GetStringQuery(query, "MeterTypeCode", x => MeterTypeCode = x);
		GetStringQuery(query, "MeterDataAgent", x => MeterDataAgent = x);
		GetStringQuery(query, "Source", x => Source = x);
		GetStringQuery(query, "Profile", x => Profile = x);
		GetStringQuery(query, "NMIClassCode", x => NMIClassCode = x);
		GetStringQuery(query, "ParentEmbeddedNetworkIdentifier", x => ParentEmbeddedNetworkIdentifier = x);
		GetStringQuery(query, "ChildEmbeddedNetworkIdentifier", x => ChildEmbeddedNetworkIdentifier = x);
		GetStringQuery(query, "DLFCode", x => DLFCode = x);
        // SettlementCase is converted with AsInt, while every other key stays a raw string.
        GetStringQuery(query, "SettlementCase", x => SettlementCase = x.AsInt());

	}

    protected override void Defaults()
    {
        // Settlement data defaults to grouping by settlement time. This is set before the base
        // defaults run, so they see a category.
        if (!HasCategory())
        {
            Category = "settlementDateTime";
        }

        base.Defaults();
    }


    protected override void VerifyRequiredInput()
    {
        // A settlement case can stand in for a missing date range. Without either one, the request
        // is rejected before the base checks run.
        if (DateRangeMissing())
        {
            if (!SettlementCase.HasValue)
            {
                throw new ArgumentException("SettlementCase is required when date range is missing");
            }
        }
        base.VerifyRequiredInput();

	}

	private string GetCategorySelect()
    {
        // The bucket expression is aliased SettlementDateTime, which is the name that BuildSql
        // uses for the order by.
        return GetCategoryGroupBy() + " as SettlementDateTime ";
    }

	private string GetWhereClause()
	{
		var clauses = new List<string>();
        if (!string.IsNullOrWhiteSpace(Area))
        {
            _params.Add("Area", Area);
            clauses.Add("Area = @Area");
		}
		if (!string.IsNullOrWhiteSpace(Region))
		{
			_params.Add("Region", Region);
			clauses.Add("Region = @Region");
		}
		if (!string.IsNullOrWhiteSpace(Tni))
		{
			_params.Add("Tni", Tni);
			clauses.Add("Tni = @Tni");
		}
		if (!string.IsNullOrWhiteSpace(Channel))
		{
			_params.Add("Channel", Channel);
			clauses.Add("Channel = @Channel");
		}
		if (!string.IsNullOrWhiteSpace(Network))
		{
			_params.Add("Network", Network);
			clauses.Add("Network = @Network");
		}
		if (!string.IsNullOrWhiteSpace(GlAccountCode))
		{
			_params.Add("GlAccountCode", GlAccountCode);
			clauses.Add("GlAccountCode = @GlAccountCode");
		}
		if (!string.IsNullOrWhiteSpace(Contract))
		{
			_params.Add("Contract", Contract);
			clauses.Add("Contract = @Contract");
		}
		if (!string.IsNullOrWhiteSpace(WholesaleTariff))
		{
			_params.Add("WholesaleTariff", WholesaleTariff);
			clauses.Add("WholesaleTariff = @WholesaleTariff");
		}
		if (!string.IsNullOrWhiteSpace(TOU))
		{
			_params.Add("TOU", TOU);
			clauses.Add("TOU = @TOU");
		}
		if (!string.IsNullOrWhiteSpace(MeterTypeCode))
		{
			_params.Add("MeterTypeCode", MeterTypeCode);
			clauses.Add("MeterTypeCode = @MeterTypeCode");
		}
		if (!string.IsNullOrWhiteSpace(MeterDataAgent))
		{
			_params.Add("MeterDataAgent", MeterDataAgent);
			clauses.Add("MeterDataAgent = @MeterDataAgent");
		}
		if (!string.IsNullOrWhiteSpace(Source))
		{
			_params.Add("Source", Source);
			clauses.Add("Source = @Source");
		}
		if (!string.IsNullOrWhiteSpace(Profile))
		{
			_params.Add("Profile", Profile);
			clauses.Add("Profile = @Profile");
		}
		if (!string.IsNullOrWhiteSpace(NMIClassCode))
		{
			_params.Add("NMIClassCode", NMIClassCode);
			clauses.Add("NMIClassCode = @NMIClassCode");
		}
		if (!string.IsNullOrWhiteSpace(ParentEmbeddedNetworkIdentifier))
		{
			_params.Add("ParentEmbeddedNetworkIdentifier", ParentEmbeddedNetworkIdentifier);
			clauses.Add("ParentEmbeddedNetworkIdentifier = @ParentEmbeddedNetworkIdentifier");
		}
		if (!string.IsNullOrWhiteSpace(ChildEmbeddedNetworkIdentifier))
		{
			_params.Add("ChildEmbeddedNetworkIdentifier", ChildEmbeddedNetworkIdentifier);
			clauses.Add("ChildEmbeddedNetworkIdentifier = @ChildEmbeddedNetworkIdentifier");
		}
		if (!string.IsNullOrWhiteSpace(DLFCode))
		{
			_params.Add("DLFCode", DLFCode);
			clauses.Add("DLFCode = @DLFCode");
		}

		if (clauses.Count == 0)
        {
			return "";
		}
        return "and " + string.Join(" and ", clauses);
    }

	private string GetSeriesSelect()
    {
		return GetSeriesSelectOrGroup(false);

	}
    /// <summary>
    /// The select and group by forms match for every name except SiteCode and Participant. For
    /// those, the select gives a display value (NMI aliased, or the participant code looked up by
    /// id), while the group by uses the underlying column. The names are matched with case, and an
    /// unknown name stops the build.
    /// </summary>
    private string GetSeriesSelectOrGroup(bool forGroupBy)
    {
        List<string> results = new List<string>();
        foreach (var p in SeriesParameters)
        {
            switch (p.Name)
            {
				case "SettlementCase": results.Add("SettlementCase"); break;
				case "Region": results.Add("Region"); break;
				case "Area": results.Add("Area"); break;
				case "Tni": results.Add("Tni"); break;
				case "SiteCode":
                    if (forGroupBy)
                    {
						results.Add("NMI");
					}
                    else
                    {
                        results.Add("NMI as SiteCode");
                    }
                    break;
				case "Channel": results.Add("Channel"); break;
				case "ChildEmbeddedNetworkIdentifier": results.Add("ChildEmbeddedNetworkIdentifier"); break;
				case "ParentEmbeddedNetworkIdentifier": results.Add("ParentEmbeddedNetworkIdentifier"); break;
				case "NMIClassCode": results.Add("NMIClassCode"); break;
				case "Profile": results.Add("Profile"); break;
				case "Source": results.Add("Source"); break;
				case "MeterTypeCode": results.Add("MeterTypeCode"); break;
				case "MeterDataAgent": results.Add("MeterDataAgent"); break;
				case "Contract": results.Add("Contract"); break;
				case "GlAccountCode": results.Add("GlAccountCode"); break;
				case "TOU": results.Add("TOU"); break;
				case "WholesaleTariff": results.Add("WholesaleTariff"); break;
				case "Network": results.Add("Network"); break;
				case "DLFCode": results.Add("DLFCode"); break;
                case "Customer": results.Add("Customer"); break;
				case "Participant":
					if (forGroupBy) {
						results.Add("ParticipantId");
                    } else
					{
						results.Add("(select ParticipantCode from settlement.Participants where  ParticipantId = meterData.ParticipantId) as Particpant");
					}
					break;
				default:
                    throw new DataServiceInvalidArgumentException("Unknown Series Parameter " + p.Name);

			}
		}
        if (results.Count == 0)
        {
            if (forGroupBy)
            {
                return "";
            }
			// With no series, the select still returns a constant Series column, while the group
			// by gets nothing.
			return "'' as Series";
		}

        return string.Join(',', results);
    }

	private string GetCategoryGroupBy()
    {
        // Each case buckets settlement time into groups of ResolutionSize units.
        switch (ResolutionPeriod)
        {
            case DateTimePeriods.Min:
                // For minute and hour buckets, the time is rebuilt from 5-minute periods. periodId
                // 1 maps to settlementDate plus 0 minutes, and periodId 13 maps to plus 60
                // minutes.
                return $"DATE_BUCKET( minute  ,{ResolutionSize}, DateAdd( minute, 5 * (periodId-1) , convert(dateTime,settlementDate ) ))  ";
			case DateTimePeriods.Auto:
				// Auto gives the @FromDate parameter as the category, so every row falls into one
				// category.
				return $"@FromDate  ";
			case DateTimePeriods.Hour:
				return $"DATE_BUCKET( Hour  ,{ResolutionSize}, DateAdd( minute, 5 * (periodId-1) , convert(dateTime,settlementDate ) ))  ";
			case DateTimePeriods.Day:
				return $"DATE_BUCKET( Day  ,{ResolutionSize}, convert(dateTime,settlementDate ))    ";
			case DateTimePeriods.Wk:
				// Week buckets are aligned to the origin given by the @BaseDateWk parameter.
				return $"DATE_BUCKET( wk  ,{ResolutionSize}, convert(dateTime,settlementDate ),  @BaseDateWk)   ";
			case DateTimePeriods.Month:
				return $"DATE_BUCKET( month  ,{ResolutionSize}, convert(dateTime,settlementDate ) )   ";
			case DateTimePeriods.Qtr:
				return $"DATE_BUCKET( quarter  ,{ResolutionSize}, convert(dateTime,settlementDate ) )    ";
			case DateTimePeriods.Year:
				return $"DATE_BUCKET( Year  ,{ResolutionSize}, convert(dateTime,settlementDate ) )  ";
			default: 
                return $"@FromDate  ";
        }

	}

    private string GetGroupBy()
    {
        var results =string.Empty;
        var categoryGroup = GetCategoryGroupBy();
        // A category that is just a parameter (Auto or default) is left out of the group by,
        // because SQL Server requires each GROUP BY expression to contain a column. For example, a
        // Day bucket with series Region gives "DATE_BUCKET(...),Region", while Auto with Region
        // gives just "Region".
        if (!categoryGroup.StartsWith("@"))
        {
            results = categoryGroup;
        }

        var series = GetSeriesSelectOrGroup(true);
        if (!string.IsNullOrWhiteSpace(series))
        {
            if (results.Length > 0)
            {
                return results + ","+series;
            }
            return series;
        }
        return results;
    }

    /// <summary>
    /// Energy and cost columns are summed, while rates and loss factors are averaged. Each name is
    /// checked on its own, so a name that matches none of the checks adds nothing and is not
    /// reported.
    /// </summary>
    private string GetValuesSelect()
    {
        if (!ValueParameters.Any())
        {
            throw new DataServiceInvalidArgumentException("No Values Selected");
        }

        List<string> results = new List<string>();
        foreach (var p in ValueParameters)
        {
            if (p.Name == "KWh")
            {
                results.Add("sum(KWh) as KWh");
            }

            if (p.Name == "DLF")
            {
                results.Add("Avg(DLF) as DLF");
            }

            if (p.Name == "Ufef")
            {
                results.Add("Avg(UfeF) as UfeF");
            }

            if (p.Name == "TniRawKWh")
            {
                results.Add("sum(TniRawKWh) as TniRawKWh");
            }

            if (p.Name == "TniUfeKWh")
            {
                results.Add("sum(TniUfeKWh) as TniUfeKWh");
            }

            if (p.Name == "TniTotalKWh")
            {
                results.Add("sum(TniTotalKWh) as TniTotalKWh");
            }

            if (p.Name == "TniRawExportKWh")
            {
                results.Add("sum(TniRawExportKWh) as TniRawExportKWh");
            }

            if (p.Name == "TniRawImportKWh")
            {
                results.Add("sum(TniRawImportKWh) as TniRawImportKWh");
            }

            if (p.Name == "TLF")
            {
                results.Add("Avg(TLF) as TLF");
            }

            if (p.Name == "NodeRawKWh")
            {
                results.Add("sum(NodeRawKWh) as NodeRawKWh");
            }

            if (p.Name == "NodeUfeKWh")
            {
                results.Add("sum(NodeUfeKWh) as NodeUfeKWh");
            }

            if (p.Name == "NodeTotalKWh")
            {
                results.Add("sum(NodeTotalKWh) as NodeTotalKWh");
            }

            if (p.Name == "RRP")
            {
                results.Add("avg(RRP) as RRP");
            }

            if (p.Name == "CPRRP")
            {
                results.Add("avg(CPRRP) as CPRRP");
            }

            if (p.Name == "RawCost")
            {
                results.Add("sum(RawCost) as RawCost");
            }
            if (p.Name == "UfeCost")
            {
                results.Add("sum(UfeCost) as UfeCost");
            }
            if (p.Name == "TotalCost")
            {
                results.Add("sum(TotalCost) as TotalCost");
            }

            if (p.Name == "SwapRate")
            {
                results.Add("avg(SwapRate) as SwapRate");
            }

            if (p.Name == "CPSwapRate")
            {
                results.Add("avg(CPSwapRate) as CPSwapRate");
            }

            if (p.Name == "SwapRawCost")
            {
                results.Add("sum(SwapRawCost) as SwapRawCost");
            }
            if (p.Name == "SwapUfeCost")
            {
                results.Add("sum(SwapUfeCost) as SwapUfeCost");
            }
            if (p.Name == "SwapTotalCost")
            {
                results.Add("sum(SwapTotalCost) as SwapTotalCost");
            }


            if (p.Name == "FixedRate")
            {
                results.Add("avg(FixedRate) as FixedRate");
            }

            if (p.Name == "CPFixedRate")
            {
                results.Add("avg(CPFixedRate) as CPFixedRate");
            }

            if (p.Name == "FixedRawCost")
            {
                results.Add("sum(FixedRawCost) as FixedRawCost");
            }
            if (p.Name == "FixedUfeCost")
            {
                results.Add("sum(FixedUfeCost) as FixedUfeCost");
            }
            if (p.Name == "FixedTotalCost")
            {
                results.Add("sum(FixedTotalCost) as FixedTotalCost");
            }


			if (p.Name == "Aemo")
			{
				results.Add(" sum( case when source='AEMO' then kwh else null end ) as AEMO");
			}
			if (p.Name == "Billing")
			{
				results.Add("sum( case when source='BILLING' then kwh else null end ) as BILLING");
			}

			if (p.Name == "AemoBillingDiff")
			{
				// In SQL, a sum over only null values is NULL, so in a group with no REVERSAL rows
				// (or no AEMO rows) Diff comes out NULL.
				results.Add("sum( case when source='AEMO' then kwh else null end ) + sum( case when source='REVERSAL' then kwh else null end ) as Diff");
			}

		}

		return string.Join(',', results);

    }

    protected override void BuildSql()
    {
        // Loads the SettlementProvider.sql resource from the assembly that contains
        // AlsalioCisMeterService.
        var sql = typeof(AlsalioCisMeterService).Assembly.ReadResource("SettlementProvider.sql");

        var categorySelect = GetCategorySelect();
        // This must run before the fixed parameters below are added, because it also writes its
        // filter parameters into _params.
        var whereClause = GetWhereClause();
        var seriesSelect = GetSeriesSelect();
        var groupBy = GetGroupBy();
        // This throws when no values are selected, so SqlStatement is never set for such a
        // request.
        var valuesSelect = GetValuesSelect();
		var orderBy = "SettlementDateTime";



		// These are added even when null, so the template can always refer to them by name.
		_params.Add("FromDate", FromDate);
        _params.Add("ToDate", ToDate);
        _params.Add("AccountNumber", Account);
        _params.Add("SettlementCase", SettlementCase);
        _params.Add("SiteCode", SiteCode);
        _params.Add("Participant", Participant);
        _params.Add("OrgCode", OrgCode);

        SqlParameters.AddDynamicParams(_params);

        // Replace swaps every occurrence of each placeholder, so the template may use any
        // placeholder more than once.
        sql = sql.Replace("$(categorySelect)", categorySelect);
        sql = sql.Replace("$(whereClause)", whereClause);
        sql = sql.Replace("$(seriesSelect)", seriesSelect);
        sql = sql.Replace("$(groupBy)", groupBy);
		sql = sql.Replace("$(valuesSelect)", valuesSelect);
        sql = sql.Replace("$(orderBy)", orderBy);
        SqlStatement = sql;
	}
}
