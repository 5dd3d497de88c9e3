// Stand-in for Microsoft.Azure.Mobile.Client (not served by any registry here): defines a local
// table from an entity type's JSON contract.
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Reflection;
using Newtonsoft.Json.Serialization;

namespace Microsoft.WindowsAzure.MobileServices.SQLiteStore
{
    public static class MobileServiceSQLiteStoreExtensions
    {
        private static readonly MobileServiceContractResolver ContractResolver = new MobileServiceContractResolver();

        /// <summary>
        /// One column per serialized property of T with a plain value type (navigation and
        /// collection properties have none), plus the system columns. The table is named after
        /// T's [Table] name, else the class name.
        /// </summary>
        public static void DefineTable<T>(this MobileServiceSQLiteStore store)
        {
            store.DefineTable(GetTableName(typeof(T)), GetTableDefinition(typeof(T)));
        }

        internal static string GetTableName(Type type)
        {
            return type.GetCustomAttribute<TableAttribute>()?.Name ?? type.Name;
        }

        internal static TableDefinition GetTableDefinition(Type type)
        {
            var definition = new TableDefinition();
            if (ContractResolver.ResolveContract(type) is JsonObjectContract contract)
            {
                foreach (var property in contract.Properties)
                {
                    var kind = GetColumnKind(property.PropertyType);
                    // The first of two names that differ only in case wins, as SQLite has one
                    // column for both.
                    if (property.Ignored || kind == null || definition.ContainsKey(property.PropertyName))
                    {
                        continue;
                    }

                    definition.Add(property.PropertyName, new ColumnDefinition(property.PropertyName, kind.Value));
                }
            }

            AddSystemColumn(definition, MobileServiceSystemColumns.Id, ColumnKind.String);
            AddSystemColumn(definition, MobileServiceSystemColumns.CreatedAt, ColumnKind.Date);
            AddSystemColumn(definition, MobileServiceSystemColumns.UpdatedAt, ColumnKind.Date);
            AddSystemColumn(definition, MobileServiceSystemColumns.Deleted, ColumnKind.Boolean);
            AddSystemColumn(definition, MobileServiceSystemColumns.Version, ColumnKind.Bytes);
            return definition;
        }

        private static void AddSystemColumn(TableDefinition definition, string name, ColumnKind kind)
        {
            if (!definition.ContainsKey(name))
            {
                definition.Add(name, new ColumnDefinition(name, kind));
            }
        }

        internal static ColumnKind? GetColumnKind(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
            {
                return ColumnKind.Integer;
            }

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.String:
                case TypeCode.Char:
                    return ColumnKind.String;
                case TypeCode.Boolean:
                    return ColumnKind.Boolean;
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    return ColumnKind.Integer;
                case TypeCode.Single:
                case TypeCode.Double:
                    return ColumnKind.Real;
                case TypeCode.Decimal:
                    return ColumnKind.Decimal;
                case TypeCode.DateTime:
                    return ColumnKind.Date;
            }

            if (type == typeof(DateTimeOffset))
            {
                return ColumnKind.Date;
            }

            if (type == typeof(Guid))
            {
                return ColumnKind.Guid;
            }

            if (type == typeof(byte[]))
            {
                return ColumnKind.Bytes;
            }

            if (type == typeof(TimeSpan))
            {
                return ColumnKind.String;
            }

            // A property type with no mapping here gets no column, so navigation and collection
            // properties are left out. The library instead stores object and array properties as
            // JSON text columns.
            return null;
        }
    }
}
