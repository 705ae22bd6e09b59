/*
 * Applies a request's text filter and ordering with Dynamic LINQ, skipping blank ones and
 * filtering before ordering, then pages results using the skip and take held by a QueryResult.
 */
using System.Linq.Dynamic.Core;
using Microsoft.EntityFrameworkCore;
using BraroLio.Portal.Model;

namespace BraroLio.Portal.Service.ExtensionMethods;

public static class QueryRequestExtensions
{
    public static IQueryable<T> ApplyQueryRequest<T>(this IQueryable<T> query, QueryRequest request)
    {
        if (!string.IsNullOrWhiteSpace(request.Where))
        {
            query = query.Where(request.Where);
        }

        if (!string.IsNullOrWhiteSpace(request.OrderBy))
        {
            query = query.OrderBy(request.OrderBy);
        }

        return query;
    }

    public static async Task<List<T>> GetResultItems<T>(this IQueryable<T> query, QueryResult<T> result)
    {
        // ToListAsync needs an EF async query provider.
        return await query.Skip(result.Skip()).Take(result.Take()).ToListAsync();
    }
}
