/*
 * Builds the SQL for interval and basic meter-reading queries by loading the embedded
 * CisMeterDataScript.sql template and filling its $(...) placeholders with fragments derived from
 * the request. Defaults fills in the category and PreChecks cleans up the requested time zone
 * before BuildSql runs. BuildSql then asks the helper methods for series select and group-by
 * expressions, optional TOU joins, a read-time bucketing expression and the value column list. It
 * also chooses a time-zone conversion and passes Dapper parameters. All methods read the inherited
 * request state (ResolutionPeriod, ResolutionSize, TimeZone, SeriesParameters, ValueParameters),
 * and PreChecks and GetSeriesSelect also write to it.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using BraroLio.Common.Consts;
using BraroLio.Common.Enums;
using BraroLio.Common.Exceptions.DataServices;
using BraroLio.Common.Extensions;
using BraroLio.Portal.Model.Models.DataServices;
using BraroLio.Portal.Service.DataServices.Providers;
using BraroLio.Portal.Service.ExtensionMethods;

namespace BraroLio.Portal.Service.DataServices.Providers;

public class AlsalioCisMeterService : DataService
    {
        /// <summary>
        /// Stored read times are treated as being in this Windows zone id; it is both the default
        /// Result.TimeZone and the source zone for AT TIME ZONE conversion.
        /// </summary>
        private const string NEM_TIME = "E. Australia Standard Time";

        public AlsalioCisMeterService(IDataServiceProvider parent) : base(parent)
        {
        }

       

        protected override void Defaults()
        {
            if (!HasCategory())
            {
                // With no category requested, results are keyed by the raw read time column, which
                // satisfies the provider's CategoryRequired flag.
                Category = AlsalioCisMeterServiceProvider.ColDateTime;
            }

            base.Defaults();
        }

        private bool TimeZoneSupported()
        {
            // Time-zone conversion is only honoured at minute or hour resolution; PreChecks drops
            // the zone for anything coarser.
            return ResolutionPeriod == DateTimePeriods.Minutes || ResolutionPeriod == DateTimePeriods.Hours;
        }

        protected override void PreChecks()
        {
            base.PreChecks();

            if (TimeZone is null)
            {
                return;
            }

            // The membership check runs before the resolution check, so an unknown zone gets only
            // the invalid-zone warning and never the resolution warning.
            if (!DataServiceConstants.ValidTimeZones.Contains(TimeZone, StringComparer.OrdinalIgnoreCase))
            {
                Result.Notes.Add(new DataNote("Warning", "Invalid Time Zone " + TimeZone + ".  "));
                // Clearing TimeZone here means BuildSql keeps the stored times and reports
                // NEM_TIME as the result zone.
                TimeZone = null;
                return;
            }
            if(!TimeZoneSupported())
            {
                Result.Notes.Add(new DataNote("Warning", "Time zone ignored for this duration - use minute or hour"));
                TimeZone = null;
            }
        }

        /// <summary>
        /// Works out the finest bucket width in minutes that the query may use, which is passed to
        /// SQL as MinMinutes and used as the floor in GetReadDateTimeGrouping. Minute and hour
        /// resolutions dereference ResolutionSize without a null check, so it must be set for them.
        /// </summary>
        private int GetInitialMinutes()
        {
            var minutes = 0;

            switch (ResolutionPeriod)
            {
                case DateTimePeriods.Hours:
                    minutes = 60 * ResolutionSize!.Value;
                    break;
                case DateTimePeriods.Minutes:
                    minutes = 1 * ResolutionSize!.Value;
                    break;
                case DateTimePeriods.Auto:
                case DateTimePeriods.Days:
                case DateTimePeriods.Weeks:
                case DateTimePeriods.Months:
                case DateTimePeriods.Quarters:
                case DateTimePeriods.Years:
                    minutes = 24 * 60;
                    break;
                default:
                    minutes = 24 * 60;
                    break;
            }

            // Clamp to between 5 and 1440 minutes, then round down to a multiple of 5; for example
            // Minutes with size 7 gives 7, then 5 * (7 / 5) = 5.
            if (minutes > 1440)
            {
                minutes = 1440;
            }

            if (minutes < 5)
            {
                minutes = 5;
            }

            if (minutes % 5 != 0)
            {
                minutes = 5 * (minutes / 5);
            }

            // Widths above 30 are capped at 30 when TOU or a demand column is requested. For
            // example, Hours with size 2 gives 120, which becomes 30 with TOU and stays 120
            // without.
            if (minutes > 30)
            {
                if (HasTou())
                {
                    minutes = 30;
                }
                else if (ValuesList()
                             .Contains(AlsalioCisMeterServiceProvider.ColDemandKVA, StringComparer.OrdinalIgnoreCase) ||
                         ValuesList().Contains(AlsalioCisMeterServiceProvider.ColDemandKW, StringComparer.OrdinalIgnoreCase))
                {
                    minutes = 30;
                }
            }

            return minutes;
        }

        /// <summary>
        /// Returns the SQL expression that buckets readDateTime for grouping. A requested width
        /// below the GetInitialMinutes floor falls back to the raw column, e.g. Minutes size 3
        /// gives 3 &lt; 5. Auto also falls back, because the switch has no case for it.
        /// </summary>
        private string GetReadDateTimeGrouping()
        {
            var minimumPeriodMinutes = GetInitialMinutes();

            var selectedMinutes = ResolutionPeriod switch
            {
                DateTimePeriods.Minutes => 1 * ResolutionSize!.Value,
                DateTimePeriods.Hours => 60 * ResolutionSize!.Value,
                _ => 60 * 24,
            };

            // Days, weeks and coarser periods give 1440 here, which is never below the floor, so
            // they always reach the switch.
            if (selectedMinutes < minimumPeriodMinutes)
            {
                return AlsalioCisMeterServiceProvider.ColDateTime;
            }

            switch (ResolutionPeriod)
            {
                case DateTimePeriods.Hours:
                    // Integer division snaps each reading to the start of its bucket counted from
                    // @BaseDate. For example, with size 2 a reading 5 hours after the base gives 5
                    // / 2 * 2 = 4, so base + 4 hours.
                    return
                        $"dateAdd(hour ,  DateDiff( hour , @BaseDate , readDateTime ) / {ResolutionSize} * {ResolutionSize} , @baseDate)";
                case DateTimePeriods.Minutes:
                    return
                        $"dateAdd(minute ,  DateDiff( minute , @BaseDate , readDateTime ) / {ResolutionSize} * {ResolutionSize} , @baseDate)";
                case DateTimePeriods.Days:
                    return $"dateAdd(day ,  DateDiff( day , @BaseDate , readDateTime ) / {ResolutionSize} * {ResolutionSize} , @baseDate)";
                case DateTimePeriods.Weeks:
                    // Weeks count from a separate @BaseDateWk parameter instead of @BaseDate.
                    return $"dateAdd(wk ,  DateDiff( wk , @BaseDateWk , readDateTime ) / {ResolutionSize} * {ResolutionSize} , @BaseDateWk)";
                case DateTimePeriods.Months:
                    return
                        $"dateAdd(month ,  DateDiff( month , @BaseDate , readDateTime ) / {ResolutionSize} * {ResolutionSize} , @baseDate)";
                case DateTimePeriods.Quarters:
                    return
                        $"dateAdd(quarter ,  DateDiff( quarter , @BaseDate , readDateTime ) / {ResolutionSize} * {ResolutionSize} , @baseDate)";
                case DateTimePeriods.Years:
                    return
                        $"dateAdd(year ,  DateDiff( year , @BaseDate , readDateTime ) / {ResolutionSize} * {ResolutionSize} , @baseDate)";
            }

            return AlsalioCisMeterServiceProvider.ColDateTime;
        }

        /// <summary>
        /// Maps the first series parameter to the SQL expression selected as the series value, for
        /// the interval query (interval true) or the basic query (false). With no series the
        /// literal '' keeps a series column in the select; a name not handled below throws
        /// DataServiceExecutionError.
        /// </summary>
        private string GetSeriesSelect(bool interval)
        {
            if (SeriesList().Count == 0)
            {
                return "''";
            }

            if (SeriesParameters[0].Name == AlsalioCisMeterServiceProvider.ColSiteCode)
            {
                return "S.SiteIdentifier";
            }

            if (SeriesParameters[0].Name == AlsalioCisMeterServiceProvider.ColSiteAccount)
            {
                return "SL.AccountNumber";
            }

            if (SeriesParameters[0].Name == AlsalioCisMeterServiceProvider.ColMeter)
            {
                return "D.SerialNumber";
            }

            if (SeriesParameters[0].Name == AlsalioCisMeterServiceProvider.ColMeterRegister)
            {
                return "D.SerialNumber+'-'+D.RegisterId";
            }

            if (SeriesParameters[0].Name == AlsalioCisMeterServiceProvider.ColChannel)
            {
                return "D.Channel";
            }

            if (SeriesParameters[0].Name == AlsalioCisMeterServiceProvider.ColChannelNumber)
            {
                return "'Chanel' +Format(D.ChannelNumber,'00')";
            }

            if (SeriesParameters[0].Name == AlsalioCisMeterServiceProvider.ColMeterType)
            {
                return "( case when sr.ReadType = 0 then 'Interval' else 'Basic' end )";
            }

            if (SeriesParameters[0].Name == AlsalioCisMeterServiceProvider.ColQuality)
            {
                return "q.QualityName";
            }

            if (SeriesParameters[0].Name == AlsalioCisMeterServiceProvider.ColTou)
            {
                // Defaults Tou to "Retail" as a side effect; BuildSql calls this before adding
                // parameters, so the default reaches the @Tou SQL parameter.
                Tou??="Retail";

                if (interval)
                {
                    // Readings with no TOU classification match are reported as FLAT.
                    return "Upper(Isnull(ttm.TouClassification,'FLAT'))";
                }
                return "upper(isnull( iif(btm.Tou IN ('FLAT','CL'),btm.Tou,'FLAT'),'FLAT' ))";
        }

            throw new DataServiceExecutionError("Unknown Series Parameter " + SeriesParameters[0].Name);
        }

        /// <summary>
        /// Returns the group-by fragment for the series, with a leading comma so the template can
        /// append it to its existing GROUP BY list, or an empty string when there is no series.
        /// Composite expressions group by their underlying columns; other series reuse the select
        /// expression.
        /// </summary>
        private string GetSeriesGrouping(bool interval = true)
        {
            if (SeriesList().Count == 0)
            {
                return "";
            }

            if (SeriesParameters[0].Name == AlsalioCisMeterServiceProvider.ColMeterRegister)
            {
                return ", d.SerialNumber , d.RegisterId";
            }

            if (SeriesParameters[0].Name == AlsalioCisMeterServiceProvider.ColChannelNumber)
            {
                return ", d.ChannelNumber";
            }

            if (SeriesParameters[0].Name == AlsalioCisMeterServiceProvider.ColMeterType)
            {
                return ",sr.ReadType";
            }

            if (SeriesParameters[0].Name == AlsalioCisMeterServiceProvider.ColTou)
            {

                if (interval)
                {
                    return ",  ttm.TouClassification";
                }
                return ", btm.Tou";
            }

            return "," + GetSeriesSelect(interval);
        }




        private string GetSQLValue(DataParameter v)
        {

            return "[" + v.ColName + "]";

        }

        /// <summary>
        /// Builds the value column list, each entry starting with a comma. For example, one series
        /// with ColName Meter and values A and B gives " ,Series as [Meter] ,[A],[B]".
        /// </summary>
        private string GetSelectValueCols()
        {
            var bld = new System.Text.StringBuilder();
            if (SeriesParameters.Count > 0)
            {
                bld.Append($" ,Series as [{SeriesParameters[0].ColName}] ");
            }

            foreach (var v in ValueParameters)
            {
                bld.Append(',');
                bld.Append(GetSQLValue(v));
            }

            return bld.ToString();
        }

        protected override void BuildSql()
        {
            // Each placeholder is replaced by plain text substitution, so any placeholder missing
            // from the script is silently ignored.
            var sql = typeof(AlsalioCisMeterService).Assembly.ReadResource("CisMeterDataScript.sql");

            var seriesIntervalSelect = GetSeriesSelect(true);
            var seriesBasicSelect = GetSeriesSelect(false);
            var seriesIntervalGroupBy = GetSeriesGrouping(true);
            var seriesBasicGroupBy = GetSeriesGrouping(false);

            var intervalAdditionalJoins = "";
            var basicAdditionalJoins = "";

            if (HasTou())
            {
                intervalAdditionalJoins =
                    "left join #IntervalTouSiteMap iTouMap on iTouMap.ParentSite_Id = y.ParentSite_Id left join #TouTimeMap ttm on ttm.TouName = iTouMap.Tou and ttm.ReadDateTime = y.ReadDateTime";
                basicAdditionalJoins =
                    "left join #BasicTouDeviceMap btm on btm.ParentSite_Id = z.ParentSite_Id and btm.DeviceNumber = z.DeviceNumber";
            }
            var readDateTimeGrouping = GetReadDateTimeGrouping();
            var selectValueCols = GetSelectValueCols();

            var readDateTime = "ReadDateTime";
            // Result.TimeZone reports which zone the returned read times are in, and only changes
            // when a conversion is actually emitted.
            Result.TimeZone = NEM_TIME;
            if (TimeZone is not null && TimeZone.NotSame(NEM_TIME))
            {
                if (DataServiceConstants.ValidTimeZones.Contains(TimeZone, StringComparer.OrdinalIgnoreCase))
                {
                    // The first AT TIME ZONE tags the stored value with the NEM zone offset and
                    // the second converts it to the requested zone.
                    readDateTime = $"(readDateTime AT TIME ZONE '{NEM_TIME}'   AT TIME ZONE '{TimeZone}') as ReadDateTime";
                    Result.TimeZone = TimeZone;
                }
            }

            sql = sql.Replace("$(seriesIntervalSelect)", seriesIntervalSelect);
            sql = sql.Replace("$(seriesBasicSelect)", seriesBasicSelect);
            sql = sql.Replace("$(seriesIntervalGroupBy)", seriesIntervalGroupBy);
            sql = sql.Replace("$(seriesBasicGroupBy)", seriesBasicGroupBy);
            sql = sql.Replace("$(intervalAdditionalJoins)", intervalAdditionalJoins);
            sql = sql.Replace("$(basicAdditionalJoins)", basicAdditionalJoins);
            sql = sql.Replace("$(readDateTimeGrouping)", readDateTimeGrouping);
            sql = sql.Replace("$(selectValueCols)", selectValueCols);
            sql = sql.Replace("$(readDateTime)", readDateTime);
            SqlStatement = sql;


            SqlParameters.AddDynamicParams(new
            {
                Account = AccountList is not null? string.Join(",",AccountList): Account,
                FromDate, ToDate,  Tou, MinMinutes = GetInitialMinutes(),
                MaxSeries = MaxSeriesValues, Pivot = Pivot ?? false,
                Pf = (selectValueCols.ToLower().Contains("demandkva") || selectValueCols.ToLower().Contains("demandkw")) &&
                     ResolutionPeriod != DateTimePeriods.Minutes,
                ActualStartDate
            });
        }
        
    }
