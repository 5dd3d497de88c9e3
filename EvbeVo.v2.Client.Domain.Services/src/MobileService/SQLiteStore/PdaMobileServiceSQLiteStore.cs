/*
 * SQLite offline store that adds raw SQL access, a record of which tables have queued local
 * changes, and reflection-driven table setup. GetChangedTables counts rows in __operations created
 * after a marker kept in __config, and SaveChangedTables moves that marker to the current UTC
 * time, so the two are called in turn once changes are handled. DefineAllInNameSpace and
 * FillNonNullableFields walk the same set of types: those in an assembly implementing a given
 * interface.
 */
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Interfaces.MobileService;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using System.Globalization;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.Domain.Services.MobileService.SQLiteStore {
    public class PdaMobileServiceSQLiteStore : MobileServiceSQLiteStore, IPdaMobileServiceSQLiteStore {
        /// <summary>
        /// Id of the single __config row holding the marker.
        /// </summary>
        const string cChangedTablesSavedAt = "changedTablesSavedAt";
        readonly IAPKLogger mLogger;

        public PdaMobileServiceSQLiteStore(string fileName, IAPKLogger logger) : base(fileName) {
            mLogger = logger;
        }

        public IList<JObject> ExecuteQuery(string sql) {
            // Runs the SQL text as given with no parameters, so callers build any values into it
            // themselves.
            return base.ExecuteQueryInternal(new TableDefinition(), sql, null);
        }

        /// <summary>
        /// The tables with local changes queued in __operations since the last SaveChangedTables,
        /// each with the number of its queued operations.
        /// </summary>
        public IEnumerable<ChangedTable> GetChangedTables() {
            // Reads the stored marker; if none was saved yet an empty value is used.
            var savedAt = ExecuteQueryInternal(new TableDefinition(), "SELECT value FROM __config WHERE id = @id", new Dictionary<string, object> { { "@id", cChangedTablesSavedAt } })
                .Select(x => x.Value<string>("value")).FirstOrDefault() ?? string.Empty;
            return ExecuteQueryInternal(new TableDefinition(), "SELECT tableName AS Name, COUNT(*) AS Operations FROM __operations WHERE createdAt > @savedAt GROUP BY tableName", new Dictionary<string, object> { { "@savedAt", savedAt } })
                .Select(x => x.ToObject<ChangedTable>()).ToList();
        }

        /// <summary>
        /// Stores the moment up to which the changed tables have been handled, so GetChangedTables
        /// reports only changes queued after it.
        /// </summary>
        public Task SaveChangedTables() {
            // Round-trip format in invariant culture keeps the marker independent of device
            // locale.
            var now = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
            // Upserting the fixed id overwrites the previous marker instead of adding rows.
            return UpsertAsync("__config", new[] { new JObject { { "id", cChangedTablesSavedAt }, { "value", now } } }, false);
        }

        public void DefineAllInNameSpace(Type assemblyToUse, Type baseType) {
            // Selects every type in assemblyToUse's assembly that implements the interface named
            // by baseType's full name.
            var typeDefinitions = Assembly.GetAssembly(assemblyToUse).DefinedTypes
                   .Where(definedType => definedType.GetInterface(baseType.FullName) != null)
                   .ToArray();

            // Get the method information
            var defineTableMethod = typeof(MobileServiceSQLiteStoreExtensions).GetMethod($"{nameof(MobileServiceSQLiteStoreExtensions.DefineTable)}", new Type[] { typeof(MobileServiceSQLiteStore) });

            // Without the DefineTable overload there is nothing to do.
            if (defineTableMethod == null) {
                return;
            }

            foreach (var typeDefinition in typeDefinitions) {
                try {
                    // Calls DefineTable<T> on this store for each type; a failing type is logged
                    // and the rest still get defined.
                    defineTableMethod.MakeGenericMethod(typeDefinition).Invoke(null, new object[] { this });
                } catch (Exception ex) { mLogger.Error(ex); }
            }
        }

        public void FillNonNullableFields(Type assemblyToUse, Type baseType) {
            var typeDefinitions = Assembly.GetAssembly(assemblyToUse).DefinedTypes
                   .Where(definedType => definedType.GetInterface(baseType.FullName) != null)
                   .ToArray();

            var defineTableMethod = typeof(MobileServiceSQLiteStoreExtensions).GetMethod($"{nameof(MobileServiceSQLiteStoreExtensions.DefineTable)}", new Type[] { typeof(MobileServiceSQLiteStore) });

            if (defineTableMethod == null) {
                return;
            }

            foreach (var typeDefinition in typeDefinitions) {
                try {
                    FillNonNullableFieldsForType(typeDefinition);
                } catch (Exception ex) { mLogger.Error(ex); }
            }
        }

        /// <summary>
        /// For every mapped bool or byte property declared on the type itself, sets NULL cells to 0
        /// in the table named after the type and the column named after the property; inherited
        /// properties are not visited.
        /// </summary>
        void FillNonNullableFieldsForType(TypeInfo typeDefinition) {
            // An error stops the remaining properties of this type only; other types are still
            // processed.
            try {
                foreach (var foundProperty in typeDefinition.DeclaredProperties) {
                    if (Attribute.IsDefined(foundProperty, typeof(NotMappedAttribute))) {
                        continue;
                    }
                    if (foundProperty.PropertyType == typeof(bool)) {
                        ExecuteQuery($"UPDATE {typeDefinition.Name} SET {foundProperty.Name} = 0 WHERE {foundProperty.Name} ISNULL");
                    }
                    if (foundProperty.PropertyType == typeof(Byte)) {
                        ExecuteQuery($"UPDATE {typeDefinition.Name} SET {foundProperty.Name} = 0 WHERE {foundProperty.Name} ISNULL");
                    }
                }
            } catch (Exception ex) { mLogger.Error(ex); }
        }
    }

    /// <summary>
    /// A table with local changes waiting to be pushed.
    /// </summary>
    public class ChangedTable {
        /// <summary>
        /// Name and Operations match the column aliases in GetChangedTables' query, which ToObject
        /// relies on.
        /// </summary>
        public string Name { get; set; }
        public long Operations { get; set; }
    }
}
