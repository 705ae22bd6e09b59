/*
 * Wraps one fixed SQL query as a data service whose columns are discovered from the database
 * rather than declared. VerifyDataService runs the query inside a zero-row probe, supplying
 * placeholder values for six named parameters. It reads the result schema into Columns, then
 * appends one DataParameter per column to Parameters, typed from the column's CLR type. Until that
 * call, both lists are empty. On every read, the DataService property hands this provider instance
 * to a new GeneralSqlDataProviderQuery.
 */
using Dapper;
using Microsoft.Data.SqlClient;
using System.Data;
using BraroLio.Portal.Model.Enums;
using BraroLio.Portal.Model.Models.DataServices;

namespace BraroLio.Portal.Service.DataServices.Providers
{
    /// <summary>
    /// Service providing data the client using a hard coded query
    /// </summary>
    public class GeneralSqlDataProvider : IDataServiceProvider
    {
        private string _cnString;
        private string _name;
        private string _sql;

        private bool _accountBased;
        private bool _dateRangeRequired;
        /// <summary>
        /// Nullable so that leaving it unset makes ActiveAccountRequired follow _accountBased.
        /// </summary>
        private bool? _activeAccountRequired;

        /// <summary>
        /// Schema of the query's result set. It stays empty until VerifyDataService runs, and each
        /// call replaces it.
        /// </summary>
        internal List<ColumnInfo> Columns { get; set; }


        /// <summary>
        /// Create sql provider
        /// </summary>
        /// <param name="cnString"></param>
        /// <param name="name"></param>
        /// <param name="sql"></param>
        /// <param name="accountBased"></param>
        /// <param name="dateRangeRequired"></param>
        /// <param name="activeAccountRequired"></param>
        public GeneralSqlDataProvider(string cnString, string name, string sql, bool accountBased, bool dateRangeRequired, bool? activeAccountRequired = null)
        {
            _cnString = cnString;
            _name = name;
            _sql = sql;
            _accountBased = accountBased;
            _dateRangeRequired = dateRangeRequired;
            _activeAccountRequired = activeAccountRequired;
            Parameters = new ();
            Columns = new ();
        }

        public string Name => _name;

        public string CnString => _cnString;


        /// <summary>
        /// AuthRequired and AccountRequired both report the same accountBased flag.
        /// </summary>
        public bool AuthRequired => _accountBased;

        public bool AccountRequired => _accountBased;

        /// <summary>
        /// Falls back to accountBased when no explicit value was given. For example, accountBased
        /// true with null gives true, but an explicit false gives false even for an account-based
        /// query.
        /// </summary>
        public bool ActiveAccountRequired => _activeAccountRequired.GetValueOrDefault(_accountBased);

        public bool DateRangeRequired => _dateRangeRequired;

        public DataServiceRegister Parent { get; set; }

        public bool MultiSeries => true;

        public Func<SecurityRequest, SecurityResponse> DefaultSecurityProvider { get; set; }

        public DataService DataService
        {
            get
            {
                // Each read builds a new query object bound to this provider.
                return new GeneralSqlDataProviderQuery(this);
            }
        }

        public List<DataParameter> Parameters { get; set; }

        public string SQL => _sql;

        public void VerifyDataService()
        {
            using (var cn = new SqlConnection(CnString))
            {
                cn.Open();
                // Wrapping the query in a CTE and filtering with top 0 and 1=0 makes the server
                // return column metadata but no rows. This means _sql must be valid as a CTE body,
                // for example a single select with no trailing semicolon.
                using (SqlCommand cmd = new SqlCommand($"with q as ( {_sql} ) select top 0  * from q where 1=0", cn))
                {
                    // Placeholder values let a query that references @fromDate, @toDate, @Org,
                    // @AccountNumber, @SiteCode or @Customer bind. Since no rows come back, the
                    // values never affect the result.
                    cmd.Parameters.Add(new SqlParameter($"@fromDate", DateTime.Today));
                    cmd.Parameters.Add(new SqlParameter($"@toDate", DateTime.Today));
                    cmd.Parameters.Add(new SqlParameter($"@Org", ""));
                    cmd.Parameters.Add(new SqlParameter($"@AccountNumber", ""));
                    cmd.Parameters.Add(new SqlParameter($"@SiteCode", ""));
                    cmd.Parameters.Add(new SqlParameter($"@Customer", ""));
                    using (var r = cmd.ExecuteReader())
                    {
                        var schemaTable = r.GetSchemaTable();

                        // Each schema row becomes a ColumnInfo, and a null column name or type
                        // name becomes an empty string.
                        Columns = schemaTable.Rows.OfType<DataRow>().Select(x => new ColumnInfo
                        {
                            Name = x.Field<string>("ColumnName") ?? String.Empty,
                            Ordinal = x.Field<int>("ColumnOrdinal"),
                            Size = x.Field<int>("ColumnSize"),
                            Precision = x.Field<short>("NumericPrecision"),
                            Scale = x.Field<short>("NumericScale"),
                            Unique = x.Field<bool>("IsUnique"),
                            Nullable = x.Field<bool>("AllowDBNull"),
                            DataType = x.Field<Type>("DataType"),
                            SqlDataType = x.Field<string>("DataTypeName") ?? String.Empty,
                        }).ToList();

                        // Every column is offered as a category, a series and a value. Each call
                        // appends to Parameters rather than replacing it, so a second call adds a
                        // second set of entries while Columns is overwritten.
                        foreach (var c in Columns)
                        {
                            var parm = new DataParameter(c.Name)
                            {
                                IsCategory = true,
                                IsSeries = true,
                                IsValue = true,
                                ColName = c.Name,
                                Type = c.DataType.Name switch
                                {
                                    "DateTime" => DataParameterType.DATE,
                                    "Int32" => DataParameterType.NUMBER,
                                    "Int64" => DataParameterType.NUMBER,
                                    "Int16" => DataParameterType.NUMBER,
                                    "Byte" => DataParameterType.NUMBER,
                                    "Decimal" => DataParameterType.DECIMAL,
                                    "Single" => DataParameterType.DECIMAL,
                                    "Double" => DataParameterType.DECIMAL,

                                    _ => DataParameterType.STRING
                                }
                            };
                            Parameters.Add(parm);
                        }
                    }
                }

            };
        }
        /// <summary>
        /// None of the three roles is required here, whereas the settlement service requires a
        /// category and a value.
        /// </summary>
        public bool CategoryRequired => false;

        public bool SeriesRequired => false;

        public bool ValueRequired => false;


        /// <summary>
        /// Column metadata copied from the reader's schema table. Precision and Scale are read as
        /// short and widened to int.
        /// </summary>
        internal class ColumnInfo
        {
            public string Name { get; set; } = string.Empty;

            public int Ordinal { get; set; }

            public int Size { get; set; }

            public int Precision { get; set; }

            public int Scale { get; set; }

            public bool Unique { get; set; }

            public bool Nullable { get; set; }

            public Type DataType { get; set; }

            public string SqlDataType { get; set; } = string.Empty;
        }
    }

}
