/*
 * Marks any kind of code element with one or more SyncType values; derived types and overriding
 * members do not inherit the marking.
 */
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    [AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
    public class SyncRestrictionAttribute : Attribute
    {
        public SyncRestrictionAttribute(SyncType type)
        {
            Type = type;
        }

        public SyncType Type { get; }
    }
}
