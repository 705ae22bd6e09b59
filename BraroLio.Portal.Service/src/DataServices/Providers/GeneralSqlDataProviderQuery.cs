/*
 * Builds a filtered query over a parent provider's SQL. SetParametersFromQuery turns request
 * values that match the parent's columns into typed entries in _params. BuildSql then wraps the
 * parent SQL in a CTE, selects the chosen columns, and adds one equality filter for each stored
 * entry. It then adds the standard date, account, site and org parameters, and hands them all to
 * SqlParameters. Call SetParametersFromQuery before BuildSql, because the filters come from
 * _params at build time.
 */
using System.Text;
using Microsoft.Extensions.Primitives;
using BraroLio.Common.Exceptions.DataServices;
using BraroLio.Common.Extensions;

namespace BraroLio.Portal.Service.DataServices.Providers;

public class GeneralSqlDataProviderQuery : DataService
{
    private readonly GeneralSqlDataProvider _parent;

    public GeneralSqlDataProviderQuery(GeneralSqlDataProvider parent) : base(parent)
    {
        _parent = parent;
    }

    private Dictionary<string, object> _params = new();

    protected override void VerifyRequiredInput()
    {
        if (string.IsNullOrEmpty(Account))
        {
            throw new DataServiceInvalidArgumentException("Account number  is required, and has not been provided ");
        }
    }

    public override void SetParametersFromQuery(IEnumerable<KeyValuePair<string, StringValues>>? query, List<string> accountNumbers=null)
    {
        if (query == null)
        {
            return;
        }
        // The query is read once by the base and then scanned again for each column, so it is
        // copied to a list here so that every pass sees the same items.
        query = query.ToList();
        base.SetParametersFromQuery(query);
        var excludedParameters = new[]
        {
            "fromDate",
            "toDate",
            "Org",
            "Account",
            "SiteCode",
            "Customer",
        };
        // The listed names are left to the base's own handling, and the names are compared without
        // regard to case.
        foreach (var p in _parent.Columns.Where(x => !excludedParameters.Contains(x.Name, StringComparer.OrdinalIgnoreCase)))
        {
            if (query.Any(x => x.Key.Same(p.Name)))
            {
                var v = query.First(x => x.Key.Same(p.Name)).Value.ToString();
                if (string.IsNullOrWhiteSpace(v)) continue;

                if (p.DataType == typeof(string))
                {
                    v = v.Trim();
                    // The length is checked after trimming. With Size 10, the value "  abc  "
                    // becomes "abc" (length 3) and passes.
                    if (v.Length > p.Size)
                    {
                        throw new ArgumentException($"Parameter {p.Name} is too long. Max length is {p.Size}");
                    }

                    _params[p.Name] = v;
                }
                else
                {
                    try
                    {
                        // Convert.ChangeType parses with the current culture. Any failure is
                        // reported again as an ArgumentException that names the column.
                        var parsed = Convert.ChangeType(v, p.DataType);
                        _params[p.Name] = parsed;
                    }
                    catch (Exception)
                    {
                        throw new ArgumentException($"Parameter {p.Name} is not a valid {p.DataType.Name}");
                    }
                }
            }
        }
    }

    protected override void BuildSql()
    {
        var sql = new StringBuilder();
        sql.Append("with q as ( ");
        sql.Append(_parent.SQL);
        sql.Append(" ) select ");
        // Each name is selected once. With columns A,B,A,C, the result is "select A,B,C" and
        // "order by 1,2,3". Only the first five distinct columns are ordered, by their positions.
        var allColumns = CategoryParameters.Concat(SeriesParameters).Concat(ValueParameters).ToList();
        var orderColumns = "";
        if (allColumns.Count == 0)
        {
            sql.Append("*");
        }
        else
        {
            sql.Append(string.Join(",", allColumns.Select(x => x.ColName).Distinct()));
            orderColumns = string.Join(",", allColumns.Select(x => x.ColName).Distinct().Take(5).Select((x, i) => (i + 1).ToString()));
        }

        // The (1=1) term lets every filter below start with " and ".
        sql.AppendLine(" from q  where (1=1) ");

        foreach(var p in _params)
        {
            sql.Append(" and ");
            sql.Append(p.Key);
            sql.Append(" = @");
            sql.Append(p.Key);
            sql.AppendLine();
        }


        if (!string.IsNullOrEmpty(orderColumns))
        {
            sql.Append(" order by ");
            sql.Append(orderColumns);
            sql.AppendLine();
        }

        // These are added after the filter loop, so they get no where clause here. They only
        // become named parameters that the parent SQL can use.
        if (FromDate != null)
        {
            _params.Add("FromDate", FromDate);
        }

        if (ToDate != null)
        {
            _params.Add("ToDate", ToDate);
        }

        if (!string.IsNullOrWhiteSpace(Account))
        {
            _params.Add("AccountNumber", Account);
        }

        if (!string.IsNullOrWhiteSpace(SiteCode))
        {
            _params.Add("SiteCode", SiteCode);
        }
        _params.Add("OrgCode", OrgCode);

        SqlParameters.AddDynamicParams(_params);


        SqlStatement = sql.ToString();
    }
}
