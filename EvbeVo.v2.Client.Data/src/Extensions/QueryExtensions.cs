/*
 * Filters a queryable to rows whose selected member is in a given set of values and returns the
 * matches as a list. The set is deduplicated and split into chunks of 2000, and each chunk runs as
 * its own Contains query whose results are added in chunk order. For example, 4500 distinct values
 * run three queries of 2000, 2000 and 500; an empty set runs none and returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq.Expressions;
using System.Linq;

namespace EvbeVo.v2.Client.Data.Extensions
{
    public static class QueryExtensions
    {
        public static List<TSource> WhereMemberInUniverse<TSource, TUniverse>(
    this IQueryable<TSource> source,
    Expression<Func<TSource, TUniverse>> memberSelector,
    IEnumerable<TUniverse> universe)
        {
            List<TUniverse> distinctUniverses = universe.Distinct().ToList();

            // Maximum aantal parameters per query
            int batchSize = 2000;

            // List waarin je alle gevonden items gaat verzamelen
            List<TSource> finder = new List<TSource>();

            // Loop in teken batchSize over universe
            for (int start = 0; start < distinctUniverses.Count; start += batchSize)
            {
                // Pak nu de volgende chunk van maximaal batchSize items
                var subUniverse = distinctUniverses.Skip(start).Take(batchSize);

                // Builds a predicate equivalent to x => chunk.Contains(selector body), reusing the
                // selector's own parameter so the body stays bound to it.
                var containsExpression = Expression.Lambda<Func<TSource, bool>>(
                    Expression.Call(
                        typeof(Enumerable),
                        nameof(Enumerable.Contains),
                        new Type[] { typeof(TUniverse) },
                        Expression.Constant(subUniverse),
                        memberSelector.Body),
                    memberSelector.Parameters);

                var query = source.Where(containsExpression);
                // Enumerating the query here executes it, so there is one database round trip per
                // chunk. Because the values are distinct, a row can match only one chunk.
                finder.AddRange(query);
            }

            return finder;
        }
    }
}
