/*
 * Performs a full outer join, pairing items from two sequences by key.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraroLio.Common.Extensions;

public static class LinqExtensions
{
    public static IEnumerable<TResult> FullJoin<TOuter, TInner, TKey, TResult>(
        this IEnumerable<TOuter> outer,
        IEnumerable<TInner> inner,
        Func<TOuter, TKey> outerKeySelector,
        Func<TInner, TKey> innerKeySelector,
        Func<TOuter, TInner, TResult> resultSelector)
    {
        var outerLookup = outer.ToLookup(outerKeySelector);
        var innerLookup = inner.ToLookup(innerKeySelector);

        // Holds the union of keys from both sides. Output order follows the HashSet, not either
        // input.
        var allKeys = new HashSet<TKey>(
            outerLookup.Select(g => g.Key).Concat(innerLookup.Select(g => g.Key)));

        foreach (var key in allKeys)
        {
            // DefaultIfEmpty supplies default for the missing side. Outer keys {1,2} and inner
            // keys {2,3} yield (o1, default), (o2, i2) and (default, i3), and duplicate keys yield
            // every pairing.
            foreach (var outerItem in outerLookup[key].DefaultIfEmpty())
            {
                foreach (var innerItem in innerLookup[key].DefaultIfEmpty())
                {
                    yield return resultSelector(outerItem, innerItem);
                }
            }
        }
    }
}
