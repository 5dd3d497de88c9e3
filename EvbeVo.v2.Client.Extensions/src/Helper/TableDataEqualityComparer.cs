/*
 * Treats two entities as equal when their Id values match, with two nulls equal. GetHashCode needs
 * a non-null object.
 */
using System.Collections.Generic;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Extensions.Helper
{
    public class TableDataEqualityComparer<T> : IEqualityComparer<T>
        where T : IPdaEntity

    {
        public bool Equals(T x, T y)
        {
            return x?.Id == y?.Id;
        }

        public int GetHashCode(T obj)
        {
            return obj.Id.GetHashCode();
        }
    }
}
