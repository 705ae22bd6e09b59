/*
 * Describes a settlement data service whose column set is declared in code rather than read from
 * the database. String constants name each column, and Parameters turns them into descriptors
 * flagged as the single category, as series, or as values. The service demands no authentication,
 * account or date range, but it does require a category and a value. On each read, DataService
 * hands this instance to a new SettlementDataServiceQuery. VerifyDataService only probes the
 * settlement.meterData table to confirm it can be reached.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Configuration;
using Microsoft.VisualBasic.FileIO;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Models.DataServices;
using BraroLio.Portal.Service.DataServices.Providers;

namespace BraroLio.Portal.Service.DataServices
{
    public class SettlementDataService : IDataServiceProvider
    {
        /// <summary>
        /// Connection string passed in at construction and exposed through CnString; it is the only
        /// state the class holds.
        /// </summary>
        private string _cnString;

        /// <summary>
        /// These are the column names used as keys in Parameters. The string value, not the
        /// constant's name, is the key, so ColAemoRm27Kwh produces Aemo and ColBillingKwh produces
        /// Billing.
        /// </summary>
        public const string ColSettlementDateTime = "settlementDateTime";
        public const string ColSettlementCase = "SettlementCase";
        public const string ColParticipant = "Participant";
        public const string ColTni = "Tni";
        public const string ColRegion = "Region";
        public const string ColArea = "Area";
        public const string ColSiteCode = "SiteCode";
        public const string ColChannel = "Channel";
        public const string ColNetwork = "Network";
        public const string ColGlAccountCode = "GlAccountCode";
        public const string ColCustomer = "Customer";
        public const string ColContract = "Contract";
        public const string ColWholesaleTariff = "WholesaleTariff";
        public const string ColTOU = "TOU";
        public const string ColMeterTypeCode = "MeterTypeCode";
        public const string ColMeterDataAgent = "MeterDataAgent";
        public const string ColSource = "Source";
        public const string ColProfile = "Profile";
        public const string ColNMIClassCode = "NMIClassCode";
        public const string ColParentEmbeddedNetworkIdentifier = "ParentEmbeddedNetworkIdentifier";
        public const string ColChildEmbeddedNetworkIdentifier = "ChildEmbeddedNetworkIdentifier";
        public const string ColDirection = "Direction";
        public const string ColKWh = "KWh";
        public const string ColDLFCode = "DLFCode";
        public const string ColDLF = "DLF";
        public const string ColUfeF = "Ufef";
        public const string ColTniRawKWh = "TniRawKWh";
        public const string ColTniUfeKWh = "TniUfeKWh";
        public const string ColTniTotalKWh = "TniTotalKWh";
        public const string ColTniRawExportKWh = "TniRawExportKWh";
        public const string ColTniRawImportKWh = "TniRawImportKWh";
        public const string ColTLF = "TLF";
        public const string ColNodeRawKWh = "NodeRawKWh";
        public const string ColNodeUfeKWh = "NodeUfeKWh";
        public const string ColNodeTotalKWh = "NodeTotalKWh";
        public const string ColRRP = "RRP";
        public const string ColCPRRP = "CPRRP";
        public const string ColRawCost = "RawCost";
        public const string ColUfeCost = "UfeCost";
        public const string ColTotalCost = "TotalCost";
        public const string ColSwapRate = "SwapRate";
        public const string ColCPSwapRate = "CPSwapRate";
        public const string ColSwapRawCost = "SwapRawCost";
        public const string ColSwapUfeCost = "SwapUfeCost";
        public const string ColSwapTotalCost = "SwapTotalCost";
        public const string ColFixedRate = "FixedRate";
        public const string ColCPFixedRate = "CPFixedRate";
        public const string ColFixedRawCost = "FixedRawCost";
        public const string ColFixedUfeCost = "FixedUfeCost";
        public const string ColFixedTotalCost = "FixedTotalCost";
        public const string ColAemoRm27Kwh = "Aemo";
        public const string ColBillingKwh = "Billing";
        public const string ColAemoBillingDiff = "AemoBillingDiff";

        /// <summary>
        /// Stores only the connection string; nothing is checked until VerifyDataService runs.
        /// </summary>
        public SettlementDataService(string cnString)
        {
            _cnString = cnString;
        }

        /// <summary>
        /// Fixed service name that does not depend on any constructor argument.
        /// </summary>
        public string Name => "SettlementData";

        public string CnString => _cnString;

        /// <summary>
        /// All four access flags are constant false, unlike GeneralSqlDataProvider, where they
        /// follow its constructor arguments.
        /// </summary>
        public bool AuthRequired => false;

        public bool AccountRequired => false;

        public bool ActiveAccountRequired => false;

        public bool DateRangeRequired => false;

        public DataServiceRegister Parent { get; set; }

        public Func<SecurityRequest, SecurityResponse> DefaultSecurityProvider { get; set; }

        /// <summary>
        /// Each read builds a new query object bound to this provider.
        /// </summary>
        public DataService DataService => new SettlementDataServiceQuery(this);

        /// <summary>
        /// The list is built anew on every read, so changes made to the returned list are lost on
        /// the next access. settlementDateTime is the only category, and Participant gets no role
        /// flag here. Every entry from KWh through AemoBillingDiff is a value except DLFCode, which
        /// is a series, and the remaining entries are series.
        /// </summary>
        public List<DataParameter> Parameters => new()
       {
           new (ColSettlementDateTime){ IsCategory=true},
           new (ColSettlementCase){ IsSeries=true},
           new (ColParticipant),
           new (ColTni){ IsSeries=true},
           new (ColRegion){ IsSeries=true},
           new (ColArea){ IsSeries=true},
           new (ColSiteCode){ IsSeries=true},
           new (ColChannel){ IsSeries=true},
           new (ColNetwork){ IsSeries=true},
           new (ColGlAccountCode){ IsSeries=true},
           new (ColCustomer){ IsSeries=true},
           new (ColContract){ IsSeries=true},
           new (ColWholesaleTariff){ IsSeries=true},
           new (ColTOU){ IsSeries=true},
           new (ColMeterTypeCode){ IsSeries=true},
           new (ColMeterDataAgent){ IsSeries=true},
           new (ColSource){ IsSeries=true},
           new (ColProfile){ IsSeries=true},
           new (ColNMIClassCode){ IsSeries=true},
           new (ColParentEmbeddedNetworkIdentifier){ IsSeries=true},
           new (ColChildEmbeddedNetworkIdentifier){ IsSeries=true},
           new (ColKWh){ IsValue=true},
           new (ColDLFCode){ IsSeries=true},
           new (ColDLF){ IsValue=true},
           new (ColUfeF){ IsValue=true},
           new (ColTniRawKWh){ IsValue=true},
           new (ColTniUfeKWh){ IsValue=true},
           new (ColTniTotalKWh){ IsValue=true},
           new (ColTniRawExportKWh){ IsValue=true},
           new (ColTniRawImportKWh){ IsValue=true},
           new (ColTLF){ IsValue=true},
           new (ColNodeRawKWh){ IsValue=true},
           new (ColNodeUfeKWh){ IsValue=true},
           new (ColNodeTotalKWh){ IsValue=true},
           new (ColRRP){ IsValue=true},
           new (ColCPRRP){ IsValue=true},
           new (ColRawCost){ IsValue=true},
           new (ColUfeCost){ IsValue=true},
           new (ColTotalCost){ IsValue=true},
           new (ColSwapRate){ IsValue=true},
           new (ColCPSwapRate){ IsValue=true},
           new (ColSwapRawCost){ IsValue=true},
           new (ColSwapUfeCost){ IsValue=true},
           new (ColSwapTotalCost){ IsValue=true},
           new (ColFixedRate){ IsValue=true},
           new (ColCPFixedRate){ IsValue=true},
           new (ColFixedRawCost){ IsValue=true},
           new (ColFixedUfeCost){ IsValue=true},
           new (ColFixedTotalCost){ IsValue=true},
           new (ColAemoRm27Kwh){ IsValue=true},
           new (ColBillingKwh){ IsValue=true},
           new (ColAemoBillingDiff){ IsValue=true},
       };

        public bool MultiSeries => true;

        /// <summary>
        /// A category and a value are required while series stay optional. settlementDateTime is
        /// the only descriptor flagged as a category.
        /// </summary>
        public bool CategoryRequired => true;

        public bool SeriesRequired => false;

        public bool ValueRequired => true;

        public void VerifyDataService()
        {
            // Because top 0 returns no rows, the query only checks that the connection works and
            // that settlement.meterData and its nmi column exist. The date literal just has to
            // parse as a valid datetime.
            var sql = @"select top 0 nmi  from  settlement.meterData where settlementDate = '2024-03-31 00:00:00.000'";

            using (var cn = new SqlConnection(CnString))
            {
                // Dapper opens the closed connection itself for this call. Any failure, such as an
                // unreachable server or a missing table, surfaces as an exception to the caller,
                // and the using block disposes the connection either way.
                cn.Query(sql);
            }
        }
    }
}
