// Stand-in for Microsoft.Azure.Mobile.Client (not served by any registry here): the attributes
// that mark an entity's system columns (createdAt, updatedAt, deleted, version).
using System;

namespace Microsoft.WindowsAzure.MobileServices
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CreatedAtAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class UpdatedAtAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class DeletedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class VersionAttribute : Attribute { }
}
