// Stand-in for Microsoft.Azure.Mobile.Client (not served by any registry here): the client's JSON
// settings. Property names stay as declared, except the id member ("id") and the system
// properties (createdAt, updatedAt, deleted, version), found by attribute or by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace Microsoft.WindowsAzure.MobileServices
{
    /// <summary>
    /// The names of the system columns every table carries.
    /// </summary>
    public static class MobileServiceSystemColumns
    {
        public const string Id = "id";
        public const string CreatedAt = "createdAt";
        public const string UpdatedAt = "updatedAt";
        public const string Version = "version";
        public const string Deleted = "deleted";
    }

    public class MobileServiceContractResolver : DefaultContractResolver
    {
        private static readonly Dictionary<Type, string> SystemAttributes = new Dictionary<Type, string>
        {
            { typeof(CreatedAtAttribute), MobileServiceSystemColumns.CreatedAt },
            { typeof(UpdatedAtAttribute), MobileServiceSystemColumns.UpdatedAt },
            { typeof(DeletedAttribute), MobileServiceSystemColumns.Deleted },
            { typeof(VersionAttribute), MobileServiceSystemColumns.Version },
        };

        private static readonly string[] SystemNames =
        {
            MobileServiceSystemColumns.Id, MobileServiceSystemColumns.CreatedAt, MobileServiceSystemColumns.UpdatedAt,
            MobileServiceSystemColumns.Deleted, MobileServiceSystemColumns.Version
        };

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (member.GetCustomAttribute<JsonPropertyAttribute>() != null)
            {
                return property;
            }

            var attribute = member.GetCustomAttributes().Select(a => a.GetType()).FirstOrDefault(SystemAttributes.ContainsKey);
            if (attribute != null)
            {
                property.PropertyName = SystemAttributes[attribute];
            }
            else
            {
                var systemName = SystemNames.FirstOrDefault(n => n.Equals(property.PropertyName, StringComparison.OrdinalIgnoreCase));
                if (systemName != null)
                {
                    property.PropertyName = systemName;
                }
            }

            return property;
        }
    }

    /// <summary>
    /// Writes dates as ISO 8601 in UTC and reads them back; the default date converter of the
    /// client's settings.
    /// </summary>
    public class MobileServiceIsoDateTimeConverter : IsoDateTimeConverter
    {
        public MobileServiceIsoDateTimeConverter()
        {
            Culture = CultureInfo.InvariantCulture;
            DateTimeFormat = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";
            DateTimeStyles = DateTimeStyles.AdjustToUniversal;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            base.WriteJson(writer, value is DateTimeOffset offset ? offset.UtcDateTime : ((DateTime)value).ToUniversalTime(), serializer);
        }
    }

    /// <summary>
    /// Unlike the library's settings, there is no CamelCasePropertyNames switch here, so property
    /// names are never camel-cased.
    /// </summary>
    public class MobileServiceJsonSerializerSettings : JsonSerializerSettings
    {
        public MobileServiceJsonSerializerSettings()
        {
            ContractResolver = new MobileServiceContractResolver();
            NullValueHandling = NullValueHandling.Include;
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            Converters.Add(new MobileServiceIsoDateTimeConverter());
        }
    }
}
