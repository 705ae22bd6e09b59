/*
 * Turns a QueryRequest, or any subclass, into parameters on a new QueryStringBuilder. The fixed
 * base fields are written first, each one only when it carries a meaningful value. Reflection then
 * walks the public properties that the runtime type adds and writes each one that is not null.
 * Collections of strings or ints become several values under one name, DateTime and DateOnly use
 * the invariant round-trip "o" format, and any other value uses its ToString text unless that text
 * is blank. A fresh builder is made on every call, so calls share nothing.
 */
using System.Globalization;
using System.Reflection;
using BraroLio.Portal.Model;

namespace BraroLio.Common.Extensions;

public static class HttpClientExtensions
{
    public static QueryStringBuilder ReadQueryRequest<T>(this T queryRequest) where T : QueryRequest
    {
        var httpParams = new QueryStringBuilder();
        // A null request yields an empty builder rather than an exception, so callers can always
        // append the result.
        if (queryRequest is null)
            return httpParams;

        // Each flag is written only when it is true, so a false flag leaves no key at all in the
        // query string.
        if (queryRequest.NoCount)
            httpParams.Add("NoCount", queryRequest.NoCount.ToString());

        if (queryRequest.CountOnly)
            httpParams.Add("CountOnly", queryRequest.CountOnly.ToString());

        if (queryRequest.IsDescending)
            httpParams.Add("IsDescending", queryRequest.IsDescending.ToString());

        if (!string.IsNullOrWhiteSpace(queryRequest.Where))
            httpParams.Add("Where", queryRequest.Where);

        if (!string.IsNullOrWhiteSpace(queryRequest.Search))
            httpParams.Add("Search", queryRequest.Search);

        if (!string.IsNullOrWhiteSpace(queryRequest.OrderBy))
            httpParams.Add("OrderBy", queryRequest.OrderBy);

        // Zero or negative paging values are left out; with QueryRequest's defaults of 1 and 1000,
        // both keys are normally sent.
        if (queryRequest.PageNum > 0)
            httpParams.Add("PageNum", queryRequest.PageNum.ToString());

        if (queryRequest.PageSize > 0)
            httpParams.Add("PageSize", queryRequest.PageSize.ToString());

        // Base-class property names are collected so the loop below skips them and the fields
        // written above are not added a second time.
        var baseProperties = typeof(QueryRequest).GetProperties().Select(x => x.Name).ToList();

        foreach (var property in queryRequest.GetType().GetProperties().Where(x =>
                     !baseProperties.Contains(x.Name) &&
                     (x.GetType().Name == "string" || !x.GetType().IsPrimitive)).ToArray())
        {
            var propValue = property.GetValue(queryRequest);
            if (propValue == null)
                continue;

            // The order of cases matters: a string is an IEnumerable<char>, not an
            // IEnumerable<string>, so a plain string property falls through to the default branch.
            switch (propValue)
            {
                // A string array such as QueryRequestWithLabels.Labels with two entries goes
                // through the multi-value Add, not as one joined string.
                case IEnumerable<string> values:
                    httpParams.Add(property.Name, values);
                    break;
                case IEnumerable<int> values:
                    httpParams.Add(property.Name, values.Select(x => x.ToString()));
                    break;
                case DateTime dateTime:
                    httpParams.Add(property.Name,
                        dateTime.ToString("o", CultureInfo.InvariantCulture));
                    break;
                case DateOnly dateOnly:
                    httpParams.Add(property.Name,
                        dateOnly.ToString("o", CultureInfo.InvariantCulture));
                    break;
                // Derived int or bool properties arrive boxed and land here, so an int 0 is
                // written as "0", unlike PageNum, which is dropped when it is 0.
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
