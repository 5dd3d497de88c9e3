using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using EvbeVo.v2.Client.Interfaces.MobileService;
using Microsoft.WindowsAzure.MobileServices.SQLiteStore;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;

namespace EvbeVo.v2.Client.Domain.Services.MobileService.SQLiteStore {
    /// <summary>
    /// SQLite offline store that can define all entity tables by reflection and patch null columns.
    /// </summary>
    public class PdaMobileServiceSQLiteStore : MobileServiceSQLiteStore, IPdaMobileServiceSQLiteStore {
        readonly IAPKLogger mLogger;

        public PdaMobileServiceSQLiteStore(string fileName, IAPKLogger logger) : base(fileName) {
            mLogger = logger;
        }

        /// <summary>
        /// Runs raw SQL against the store with an empty table definition, so rows come back as
        /// untyped JObjects.
        /// </summary>
        public IList<JObject> ExecuteQuery(string sql) {
            return base.ExecuteQueryInternal(new TableDefinition(), sql, null);
        }

        /// <summary>
        /// Calls the generic DefineTable&lt;T&gt; for every type in the assembly of assemblyToUse
        /// that implements baseType. A type that fails is logged and the rest still get defined.
        /// </summary>
        public void DefineAllInNameSpace(Type assemblyToUse, Type baseType) {
            var typeDefinitions = Assembly.GetAssembly(assemblyToUse).DefinedTypes
                   .Where(definedType => definedType.GetInterface(baseType.FullName) != null)
                   .ToArray();

            // Get the method information
            var defineTableMethod = typeof(MobileServiceSQLiteStoreExtensions).GetMethod($"{nameof(MobileServiceSQLiteStoreExtensions.DefineTable)}", new Type[] { typeof(MobileServiceSQLiteStore) });

            // Returns without defining anything when the DefineTable overload cannot be found by
            // reflection.
            if (defineTableMethod == null) {
                return;
            }

            foreach (var typeDefinition in typeDefinitions) {
                try {
                    defineTableMethod.MakeGenericMethod(typeDefinition).Invoke(null, new object[] { this });
                } catch (Exception ex) { mLogger.Error(ex); }
            }
        }

        /// <summary>
        /// Sets NULL columns to 0 for the bool and byte properties of every matching type, so reads
        /// into non-nullable fields do not fail.
        /// </summary>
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

        void FillNonNullableFieldsForType(TypeInfo typeDefinition) {
            try {
                foreach (var foundProperty in typeDefinition.DeclaredProperties) {
                    // NotMapped properties have no column, so an UPDATE on them would fail.
                    if (Attribute.IsDefined(foundProperty, typeof(NotMappedAttribute))) {
                        continue;
                    }
                    if (foundProperty.PropertyType == typeof(bool)) {
                        // Table and column names come from the type and property names, so they
                        // must match the store schema exactly.
                        ExecuteQuery($"UPDATE {typeDefinition.Name} SET {foundProperty.Name} = 0 WHERE {foundProperty.Name} ISNULL");
                    }
                    if (foundProperty.PropertyType == typeof(Byte)) {
                        ExecuteQuery($"UPDATE {typeDefinition.Name} SET {foundProperty.Name} = 0 WHERE {foundProperty.Name} ISNULL");
                    }
                }
            } catch (Exception ex) { mLogger.Error(ex); }
        }
    }
}
