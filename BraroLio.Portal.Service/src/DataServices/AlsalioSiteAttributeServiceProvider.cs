/*
 * Declares a reporting data source over site attributes and billing figures, identified by the
 * name "SiteAttributes". It publishes column-name constants, requirement flags and a parameter
 * list that tags each column as category, series or value, with a type for some. Reading
 * DataService creates a fresh query object bound to this provider, and that object can then reach
 * CnString and the flags through it. VerifyDataService is a separate check that opens the
 * configured database and runs a zero-row query.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Models.DataServices;
using BraroLio.Portal.Service.DataServices.Providers;

namespace BraroLio.Portal.Service.DataServices
{
    /// <summary>
    /// Site attribute and billing source; it needs auth and an account, and also a date range, but
    /// not an active account.
    /// </summary>
    public class AlsalioSiteAttributeServiceProvider : IDataServiceProvider
    {
        /// <summary>
        /// The read date-time is the category, site account the series, and all other columns are
        /// values.
        /// </summary>
        public const string ColDateTime = "ReadDateTime";
        /// <summary>
        /// SiteAccount is the only column marked IsSeries in Parameters; since SeriesRequired is
        /// false, a request may leave it out.
        /// </summary>
        public const string ColSiteAccount = "SiteAccount";
        /// <summary>
        /// FRMP through ReadType are declared as STRING values in Parameters, so they hold text
        /// rather than numbers.
        /// </summary>
        public const string ColFRMP = "FRMP";
        public const string ColLNSP = "LNSP";
        public const string ColMDP = "MDP";
        public const string ColSiteActive = "SiteActive";
        public const string ColTariff = "Tariff";
        public const string ColMeterType = "MeterType";
        public const string ColReadType = "ReadType";
        public const string ColReadQuality = "ReadQuality";
        /// <summary>
        /// Consumption, Generation, Net and most billed columns set no Type in Parameters, so they
        /// take whatever DataParameter uses by default.
        /// </summary>
        public const string ColConsumption = "Consumption";
        public const string ColGeneration = "Generation";
        public const string ColNet = "Net";
        public const string ColCapacity = "Capacity";
        public const string ColRecordedCapacity = "RecordedCapacity";
        public const string ColBilledCapacity = "BilledCapacity";
        /// <summary>
        /// Meters is the only column given the NUMBER type explicitly.
        /// </summary>
        public const string ColMeters = "Meters";
        public const string ColBilledAvgDailyPeak = "BilledAvgDailyPeak";
        public const string ColBilledAvgDailyShoulder = "BilledAvgDailyShoulder";
        public const string ColBilledAvgDailyOffPeak = "BilledAvgDailyOffPeak";
        public const string ColBilledAvgDailyGeneration = "BilledAvgDailyGeneration";
        public const string ColBilledAvgDailyControlledLoad = "BilledAvgDailyControlledLoad";
        public const string ColBilledAvgDailyUsage = "BilledAvgDailyUsage";
        /// <summary>
        /// The value differs from the constant name in letter case ("Kw"); the string value is what
        /// a request must match.
        /// </summary>
        public const string ColBilledActualDemandKW = "BilledActualDemandKw";
        public const string ColBilledActualDemandKVA = "BilledActualDemandKVA";
        public const string ColBilledPowerFactor = "BilledPowerFactor";
        /// <summary>
        /// Some values contain spaces ("CO2 Emission", "Invoice Total"), so a column name must
        /// match exactly, spaces included.
        /// </summary>
        public const string ColBilledCO2 = "CO2 Emission";
        public const string ColBilledDayKw = "BilledDayKw";
        public const string ColBilledDayNetKwh = "BilledDayNetKwh";
        /// <summary>
        /// Invoice is a STRING value, unlike the dollar columns that follow it.
        /// </summary>
        public const string ColBilledInvoice = "Invoice";
        public const string ColBilledDollars = "InvoiceDollars";
        public const string ColTotalBilledDollars = "Invoice Total";
        public const string ColBilledRetail = "InvoiceRetailDollars";
        public const string ColBilledNetwork = "InvoiceNetworkDollars";
        public const string ColBilledOther = "InvoiceOtherDollars";
        /// <summary>
        /// InvoiceFromDate and InvoiceToDate are typed DATE, while InvoiceMonth sets no Type.
        /// </summary>
        public const string ColBilledFromDate = "InvoiceFromDate";
        public const string ColBilledToDate = "InvoiceToDate";
        public const string ColBilledInvoiceMonth = "InvoiceMonth";

        /// <summary>
        /// Stores the connection string as given, with no check; a bad string first fails when
        /// VerifyDataService or a query opens a connection.
        /// </summary>
        public AlsalioSiteAttributeServiceProvider(string cnString)
        {
            CnString = cnString;
        }

        /// <summary>
        /// Registration key for this source, which differs from the class name.
        /// </summary>
        public string Name => "SiteAttributes";

        public string CnString { get; }

        /// <summary>
        /// Both auth and an account are required, unlike the settlement source.
        /// </summary>
        public bool AuthRequired => true;

        /// <summary>
        /// An account must be given, but with ActiveAccountRequired false an inactive account is
        /// still accepted.
        /// </summary>
        public bool AccountRequired => true;

        public bool ActiveAccountRequired => false;

        /// <summary>
        /// Settable from outside; nothing in this class reads or assigns it.
        /// </summary>
        public Func<SecurityRequest, SecurityResponse> DefaultSecurityProvider { get; set; }

        /// <summary>
        /// Each read builds a new query object around this provider, so no query state is kept
        /// between reads.
        /// </summary>
        public DataService DataService => new AlsalioSiteAttributeQuery(this);

        /// <summary>
        /// A request must supply a date range, unlike the settlement source.
        /// </summary>
        public bool DateRangeRequired => true;

        /// <summary>
        /// Built again on each read, so edits by a caller do not last.
        /// </summary>
        public List<DataParameter> Parameters => new()
        {
            new (ColDateTime){ IsCategory=true,Type= DataParameterType.DATE },
            new (ColSiteAccount){ IsSeries=true ,Type=DataParameterType.STRING },
            new (ColFRMP){ IsValue=true ,Type=DataParameterType.STRING },
            new (ColLNSP){ IsValue=true ,Type=DataParameterType.STRING},
            new (ColMDP){ IsValue=true ,Type=DataParameterType.STRING},
            new (ColSiteActive){ IsValue=true ,Type=DataParameterType.STRING},
            new (ColTariff){ IsValue=true ,Type=DataParameterType.STRING},
            new (ColMeterType){ IsValue=true ,Type=DataParameterType.STRING},
            new (ColReadType){ IsValue=true ,Type=DataParameterType.STRING},
            new (ColMeters){ IsValue=true,Type=DataParameterType.NUMBER},
            new (ColConsumption){ IsValue=true},
            new (ColGeneration){ IsValue=true},
            new (ColNet){ IsValue=true},
            // quality
            new (ColReadQuality){ IsValue=true ,Type=DataParameterType.STRING},
            new (ColCapacity){ IsValue=true},
            new (ColBilledCapacity){ IsValue=true},
            new (ColRecordedCapacity){ IsValue=true},
            new (ColBilledAvgDailyUsage){ IsValue=true},
            new (ColBilledAvgDailyPeak){ IsValue=true},
            new (ColBilledAvgDailyShoulder){ IsValue=true},
            new (ColBilledAvgDailyOffPeak){ IsValue=true},
            new (ColBilledAvgDailyGeneration){ IsValue=true},
            new (ColBilledAvgDailyControlledLoad){ IsValue=true},
            new (ColBilledActualDemandKW){ IsValue=true},
            new (ColBilledActualDemandKVA){ IsValue=true},
            new (ColBilledPowerFactor){ IsValue=true},
            new (ColBilledCO2){ IsValue=true},
            new (ColBilledDayKw){ IsValue=true},
            new (ColBilledDayNetKwh){ IsValue=true},
            new (ColBilledInvoice){ IsValue=true,Type=DataParameterType.STRING },
            new (ColBilledDollars){ IsValue=true},
            new (ColTotalBilledDollars){ IsValue=true},
            new (ColBilledRetail){ IsValue=true},
            new (ColBilledNetwork){ IsValue=true},
            new (ColBilledOther){ IsValue=true},
            new (ColBilledFromDate){ IsValue=true ,Type=DataParameterType.DATE},
            new (ColBilledToDate){ IsValue=true ,Type=DataParameterType.DATE},
            new (ColBilledInvoiceMonth){ IsValue=true},
        };

        /// <summary>
        /// Set from outside, presumably by the register that holds this provider; it stays null
        /// until then.
        /// </summary>
        public DataServiceRegister Parent { get; set; }

        /// <summary>
        /// Several series may be combined in one request.
        /// </summary>
        public bool MultiSeries => true;

        /// <summary>
        /// No category is required here, although ReadDateTime is offered as one.
        /// </summary>
        public bool CategoryRequired => false;

        /// <summary>
        /// A request may omit a series but must name at least one value column.
        /// </summary>
        public bool SeriesRequired => false;

        public bool ValueRequired => true;

        /// <summary>
        /// Throws if the database is unreachable or the table is missing; "top 0" reads no rows.
        /// </summary>
        public void VerifyDataService()
        {
            // The check targets [finance].[RatchetHistoryItems] and its id column, so success
            // shows that this table is reachable, not any other table.
            var sql = @"select top 0 id  from [finance].[RatchetHistoryItems] ";

            // A new connection is made for each check and disposed when the block ends, even if
            // the query throws.
            using (var cn = new SqlConnection(CnString))
            {
                // Dapper opens the closed connection for the call; the empty result is discarded,
                // so only a thrown exception signals failure.
                cn.Query(sql);
            }
        }
    }
}
