using System;

namespace EvbeVo.v2.Client.Domain.Entities.Attributes {
/// <summary>
/// Set direction of synchronisation
/// </summary>
[AttributeUsage(AttributeTargets.All, Inherited = false, AllowMultiple = true)]
public class SyncRestrictionAttribute:Attribute
{
/// <summary>
/// Initializes a new instance of the <see cref="SyncRestrictionAttribute"/> class.
/// </summary>
/// <param name="type">One way or both ways</param>
public SyncRestrictionAttribute(SyncType type)
{
// The direction is fixed at construction; the attribute may be applied more than once and is not
// inherited.
Type = type;
}

/// <summary>
/// Gets a value indicating the synchronisation direction
/// </summary>
public SyncType Type { get; }
}
}
