// Stand-in for Microsoft.Azure.Mobile.Client (not served by any registry here): table queries.
// A query is kept as a LINQ expression over a stand-in source; running it loads the table's rows
// (local store or server) and evaluates the expression over them in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>
    /// The library's IQueryResultEnumerable also has a NextLink property that points to the
    /// server's next page of results. This stub interface has only TotalCount.
    /// </summary>
    public interface IQueryResultEnumerable<out T> : IEnumerable<T>
    {
        /// <summary>
        /// The number of matching rows before Skip/Take; -1 unless IncludeTotalCount was asked.
        /// </summary>
        long TotalCount { get; }
    }

    public class QueryResultEnumerable<T> : IQueryResultEnumerable<T>
    {
        private readonly IEnumerable<T> mItems;

        public QueryResultEnumerable(long totalCount, IEnumerable<T> items)
        {
            TotalCount = totalCount;
            mItems = items;
        }

        public long TotalCount { get; }

        public IEnumerator<T> GetEnumerator() => mItems.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class QueryResultList<T> : List<T>, IQueryResultEnumerable<T>
    {
        public QueryResultList(long totalCount, IEnumerable<T> items) : base(items)
        {
            TotalCount = totalCount;
        }

        public long TotalCount { get; }
    }

    public interface IMobileServiceTableQuery<T>
    {
        IQueryable<T> Query { get; }

        IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate);

        IMobileServiceTableQuery<U> Select<U>(Expression<Func<T, U>> selector);

        IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector);

        IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector);

        IMobileServiceTableQuery<T> Skip(int count);

        IMobileServiceTableQuery<T> Take(int count);

        IMobileServiceTableQuery<T> IncludeTotalCount();

        Task<IEnumerable<T>> ToEnumerableAsync();

        Task<List<T>> ToListAsync();
    }

    /// <summary>
    /// Where a query's rows come from: a stand-in source the expression is built on, and the
    /// loader that gives the real rows (of the table's entity type) when the query runs.
    /// </summary>
    internal sealed class QueryRoot
    {
        public QueryRoot(IQueryable placeholder, Func<Task<IQueryable>> load)
        {
            Placeholder = placeholder;
            Load = load;
        }

        public IQueryable Placeholder { get; }

        public Func<Task<IQueryable>> Load { get; }

        public static QueryRoot For<TSource>(Func<Task<IEnumerable<TSource>>> load)
        {
            return new QueryRoot(new List<TSource>().AsQueryable(), async () => (await load()).ToList().AsQueryable());
        }
    }

    internal sealed class MobileServiceTableQuery<T> : IMobileServiceTableQuery<T>
    {
        private readonly int? mSkip;
        private readonly int? mTake;
        private readonly bool mIncludeTotalCount;

        internal MobileServiceTableQuery(QueryRoot root, IQueryable<T> query, int? skip = null, int? take = null, bool includeTotalCount = false)
        {
            Root = root;
            Query = query;
            mSkip = skip;
            mTake = take;
            mIncludeTotalCount = includeTotalCount;
        }

        internal QueryRoot Root { get; }

        public IQueryable<T> Query { get; }

        public IMobileServiceTableQuery<T> Where(Expression<Func<T, bool>> predicate) => With(Query.Where(predicate));

        public IMobileServiceTableQuery<U> Select<U>(Expression<Func<T, U>> selector) => new MobileServiceTableQuery<U>(Root, Query.Select(selector), mSkip, mTake, mIncludeTotalCount);

        public IMobileServiceTableQuery<T> OrderBy<TKey>(Expression<Func<T, TKey>> keySelector) => With(Query.OrderBy(keySelector));

        public IMobileServiceTableQuery<T> OrderByDescending<TKey>(Expression<Func<T, TKey>> keySelector) => With(Query.OrderByDescending(keySelector));

        public IMobileServiceTableQuery<T> Skip(int count) => new MobileServiceTableQuery<T>(Root, Query, (mSkip ?? 0) + count, mTake, mIncludeTotalCount);

        public IMobileServiceTableQuery<T> Take(int count) => new MobileServiceTableQuery<T>(Root, Query, mSkip, mTake.HasValue ? Math.Min(mTake.Value, count) : count, mIncludeTotalCount);

        public IMobileServiceTableQuery<T> IncludeTotalCount() => new MobileServiceTableQuery<T>(Root, Query, mSkip, mTake, true);

        private MobileServiceTableQuery<T> With(IQueryable<T> query) => new MobileServiceTableQuery<T>(Root, query, mSkip, mTake, mIncludeTotalCount);

        public async Task<IEnumerable<T>> ToEnumerableAsync()
        {
            var (items, totalCount) = await RunAsync();
            return new QueryResultEnumerable<T>(totalCount, items);
        }

        public async Task<List<T>> ToListAsync()
        {
            var (items, totalCount) = await RunAsync();
            return new QueryResultList<T>(totalCount, items);
        }

        private async Task<(List<T> Items, long TotalCount)> RunAsync()
        {
            var all = Evaluate(await Root.Load()).ToList();
            IEnumerable<T> page = all;
            if (mSkip.HasValue)
            {
                page = page.Skip(mSkip.Value);
            }

            if (mTake.HasValue)
            {
                page = page.Take(mTake.Value);
            }

            return (page.ToList(), mIncludeTotalCount ? all.Count : -1);
        }

        /// <summary>
        /// The query's expression (without Skip/Take) run over the given rows.
        /// </summary>
        internal IQueryable<T> Evaluate(IQueryable rows)
        {
            var expression = new SourceReplacer(Root.Placeholder, rows.Expression).Visit(Query.Expression);
            return rows.Provider.CreateQuery<T>(expression);
        }

        private sealed class SourceReplacer : ExpressionVisitor
        {
            private readonly IQueryable mPlaceholder;
            private readonly Expression mSource;

            public SourceReplacer(IQueryable placeholder, Expression source)
            {
                mPlaceholder = placeholder;
                mSource = source;
            }

            protected override Expression VisitConstant(ConstantExpression node)
            {
                return ReferenceEquals(node.Value, mPlaceholder) ? mSource : base.VisitConstant(node);
            }
        }
    }
}
