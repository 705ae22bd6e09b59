/*
 * Adds zero-based paging and single-key sorting to IQueryable queries.
 */
using System;
using System.Linq;
using System.Linq.Expressions;

namespace BraroLio.Common.Extensions
{
    public static class QueryableExtension
    {
        public static IQueryable<T> Paging<T>(this IQueryable<T> query, int currentPage = 0, int take = 100)
            where T : class
        {
            // Page 2 with take 100 skips 200 rows and returns up to 100.
            var startingPoint = currentPage * take;

            return query.Skip(startingPoint).Take(take);
        }
        public static IOrderedQueryable<T> Sort<T>(this IQueryable<T> query, Expression<Func<T, object>> orderBy, bool desc = true)
        {
            // Descending order is the default when desc is not given.
            if (desc)
            {
                return query.OrderByDescending(orderBy);
            }

            return query.OrderBy(orderBy);
        }

    }
}
