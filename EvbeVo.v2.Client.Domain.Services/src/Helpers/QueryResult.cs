/*
 * Pairs one list of results with a separate total count; the internal constructor keeps creation
 * inside this assembly.
 */
using System.Collections.Generic;

namespace EvbeVo.v2.Client.Domain.Services.Helpers
{
    public class QueryResult<T>
    {
        internal QueryResult(List<T> result, int totalCount)
        {
            Result = result;
            TotalCount = totalCount;
        }

        public List<T> Result { get; }
        public int TotalCount { get; }
    }
}
