using System.Globalization;
using System.Reflection;
using BraroLio.Portal.Model;

namespace BraroLio.Common.Extensions;

public static class HttpClientExtensions
{
    /// <summary>
    /// Turns a query request into query-string pairs, sending paging fields only when positive and
    /// strings only when not blank, so server defaults apply otherwise.
    /// </summary>
    public static QueryStringBuilder ReadQueryRequest<T>(this T queryRequest) where T : QueryRequest
    {
        var httpParams = new QueryStringBuilder();
        if (queryRequest is null)
            return httpParams;

        // Base fields are written first under fixed names; subclass properties follow through
        // reflection.
        var queryRequestBase = (QueryRequest)queryRequest;

        if (queryRequestBase.NoCount)
            httpParams.Add("NoCount", queryRequestBase.NoCount.ToString());

        if (queryRequestBase.CountOnly)
            httpParams.Add("CountOnly", queryRequestBase.CountOnly.ToString());

        if (queryRequestBase.IsDescending)
            httpParams.Add("IsDescending", queryRequestBase.IsDescending.ToString());

        if (!string.IsNullOrWhiteSpace(queryRequestBase.Where))
            httpParams.Add("Where", queryRequestBase.Where);

        if (!string.IsNullOrWhiteSpace(queryRequestBase.Search))
            httpParams.Add("Search", queryRequestBase.Search);

        if (!string.IsNullOrWhiteSpace(queryRequestBase.OrderBy))
            httpParams.Add("OrderBy", queryRequestBase.OrderBy);

        if (queryRequestBase.PageNum > 0)
            httpParams.Add("PageNum", queryRequestBase.PageNum.ToString());

        if (queryRequestBase.PageSize > 0)
            httpParams.Add("PageSize", queryRequestBase.PageSize.ToString());

        // Names of the base properties, so the reflection loop below skips them and sends each
        // field once.
        var baseProperties = typeof(QueryRequest).GetProperties().Select(x => x.Name).ToList();

        // Only properties declared beyond QueryRequest are read; null values are skipped.
        foreach (var property in queryRequest.GetType().GetProperties().Where(x =>
                     !baseProperties.Contains(x.Name) &&
                     (x.GetType().Name == "string" || !x.GetType().IsPrimitive)).ToArray())
        {
            var propValue = property.GetValue(queryRequest);
            if (propValue == null)
                continue;

            switch (propValue)
            {
                // Collections go out as one key with several values, so match them before the
                // default ToString case.
                case IEnumerable<string> values:
                    httpParams.Add(property.Name, values);
                    break;
                case IEnumerable<int> values:
                    httpParams.Add(property.Name, values.Select(x => x.ToString()));
                    break;
                case DateTime dateTime:
                    // Round-trip "o" format with invariant culture keeps dates readable by the
                    // server whatever the client locale.
                    httpParams.Add(property.Name,
                        dateTime.ToString("o", CultureInfo.InvariantCulture));
                    break;
                case DateOnly dateOnly:
                    httpParams.Add(property.Name,
                        dateOnly.ToString("o", CultureInfo.InvariantCulture));
                    break;
                default:
                {
                    var value = propValue.ToString();
                    if (!string.IsNullOrWhiteSpace(value))
                        httpParams.Add(property.Name, value);
                    break;
                }
            }
        }

        return httpParams;
    }
}
