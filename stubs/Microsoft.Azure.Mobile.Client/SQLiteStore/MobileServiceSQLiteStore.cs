// Stand-in for Microsoft.Azure.Mobile.Client (not served by any registry here): the offline SQLite
// store (Microsoft.WindowsAzure.MobileServices.SQLiteStore) on Microsoft.Data.Sqlite. The file is
// also read by the app's EF Core context, so values are kept in the forms its converters use:
// Guid as text ("d" format, lower case), DateTime/DateTimeOffset as REAL unix seconds (3 decimals),
// bool as 0/1, byte[] as base64 text. The id and Guid columns compare without case.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Microsoft.WindowsAzure.MobileServices.SQLiteStore
{
    /// <summary>
    /// How a column's value is held in SQLite and given back as JSON.
    /// </summary>
    public enum ColumnKind
    {
        String,
        Guid,
        Boolean,
        Integer,
        Real,
        Decimal,
        Date,
        Bytes,
        Json
    }

    public class ColumnDefinition
    {
        public ColumnDefinition(string name, ColumnKind kind)
        {
            Name = name;
            Kind = kind;
        }

        public string Name { get; }

        public ColumnKind Kind { get; }

        internal string StoreType
        {
            get
            {
                switch (Kind)
                {
                    case ColumnKind.Boolean:
                    case ColumnKind.Integer:
                        return "INTEGER";
                    case ColumnKind.Real:
                    case ColumnKind.Decimal:
                    case ColumnKind.Date:
                        return "REAL";
                    case ColumnKind.Guid:
                        return "TEXT COLLATE NOCASE";
                    default:
                        return "TEXT";
                }
            }
        }
    }

    /// <summary>
    /// The columns of one local table by name (names compare without case, as SQLite does).
    /// </summary>
    public class TableDefinition : Dictionary<string, ColumnDefinition>
    {
        public TableDefinition() : base(StringComparer.OrdinalIgnoreCase)
        {
        }
    }

    public class MobileServiceSQLiteStore : IDisposable
    {
        internal const string OperationsTableName = "__operations";
        internal const string ConfigTableName = "__config";

        private readonly Dictionary<string, TableDefinition> mTables = new Dictionary<string, TableDefinition>(StringComparer.OrdinalIgnoreCase);
        private readonly object mLock = new object();
        private readonly string mFileName;
        private SqliteConnection mConnection;
        private bool mInitialized;

        public MobileServiceSQLiteStore(string fileName)
        {
            mFileName = fileName;
            var operations = new TableDefinition();
            operations.Add("id", new ColumnDefinition("id", ColumnKind.String));
            operations.Add("kind", new ColumnDefinition("kind", ColumnKind.Integer));
            operations.Add("state", new ColumnDefinition("state", ColumnKind.Integer));
            operations.Add("tableName", new ColumnDefinition("tableName", ColumnKind.String));
            operations.Add("itemId", new ColumnDefinition("itemId", ColumnKind.String));
            operations.Add("item", new ColumnDefinition("item", ColumnKind.String));
            // Text (ISO 8601) rather than REAL: the app reads this column straight into a DateTime.
            operations.Add("createdAt", new ColumnDefinition("createdAt", ColumnKind.String));
            operations.Add("sequence", new ColumnDefinition("sequence", ColumnKind.Integer));
            operations.Add("version", new ColumnDefinition("version", ColumnKind.Integer));
            mTables[OperationsTableName] = operations;

            var config = new TableDefinition();
            config.Add("id", new ColumnDefinition("id", ColumnKind.String));
            config.Add("value", new ColumnDefinition("value", ColumnKind.String));
            mTables[ConfigTableName] = config;
        }

        internal bool IsInitialized => mInitialized;

        /// <summary>
        /// Adds a table to create at InitializeAsync (or at once, when the store is already open).
        /// </summary>
        internal void DefineTable(string tableName, TableDefinition definition)
        {
            lock (mLock)
            {
                mTables[tableName] = definition;
                // The library's MobileServiceSQLiteStore throws when a table is defined after the
                // store is initialized. This stub instead keeps the definition and creates or
                // extends the table at once.
                if (mInitialized)
                {
                    CreateTable(tableName, definition);
                }
            }
        }

        internal TableDefinition GetTableDefinition(string tableName)
        {
            lock (mLock)
            {
                return mTables.TryGetValue(tableName, out var definition) ? definition : null;
            }
        }

        /// <summary>
        /// Opens the file and creates the defined tables; columns added to a definition since the
        /// file was made are added to the existing table.
        /// </summary>
        public Task InitializeAsync()
        {
            lock (mLock)
            {
                if (mConnection == null)
                {
                    mConnection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = mFileName }.ToString());
                    mConnection.Open();
                }

                if (!mInitialized)
                {
                    foreach (var table in mTables)
                    {
                        CreateTable(table.Key, table.Value);
                    }

                    mInitialized = true;
                }
            }

            return Task.CompletedTask;
        }

        private void CreateTable(string tableName, TableDefinition definition)
        {
            var columns = definition.Values.Where(c => !c.Name.Equals("id", StringComparison.OrdinalIgnoreCase))
                .Select(c => $"{Quote(c.Name)} {c.StoreType}");
            Execute($"CREATE TABLE IF NOT EXISTS {Quote(tableName)} ({Quote("id")} TEXT PRIMARY KEY COLLATE NOCASE{string.Concat(columns.Select(c => ", " + c))})", null);

            var existing = new HashSet<string>(Query($"PRAGMA table_info({Quote(tableName)})", null, null).Select(r => r.Value<string>("name")), StringComparer.OrdinalIgnoreCase);
            foreach (var column in definition.Values.Where(c => !existing.Contains(c.Name)))
            {
                Execute($"ALTER TABLE {Quote(tableName)} ADD COLUMN {Quote(column.Name)} {column.StoreType}", null);
            }
        }

        /// <summary>
        /// Runs SQL on the store. Columns the table definition knows come back in their JSON form
        /// (dates, booleans); other columns as SQLite holds them.
        /// </summary>
        protected IList<JObject> ExecuteQueryInternal(TableDefinition table, string sql, IDictionary<string, object> parameters)
        {
            lock (mLock)
            {
                EnsureOpen();
                return Query(sql, parameters, table);
            }
        }

        public Task<IList<JObject>> ExecuteQueryAsync(string tableName, string sql, IDictionary<string, object> parameters)
        {
            return Task.FromResult(ExecuteQueryInternal(GetTableDefinition(tableName) ?? new TableDefinition(), sql, parameters));
        }

        /// <summary>
        /// Inserts or replaces the items by id. Properties without a column are left out when
        /// ignoreMissingColumns is set, else they are an error.
        /// </summary>
        public Task UpsertAsync(string tableName, IEnumerable<JObject> items, bool ignoreMissingColumns)
        {
            var definition = GetTableDefinition(tableName) ?? throw new InvalidOperationException($"Table '{tableName}' is not defined.");
            lock (mLock)
            {
                EnsureOpen();
                using (var transaction = mConnection.BeginTransaction())
                {
                    foreach (var item in items)
                    {
                        var values = new List<KeyValuePair<ColumnDefinition, object>>();
                        foreach (var property in item.Properties())
                        {
                            if (!definition.TryGetValue(property.Name, out var column))
                            {
                                if (ignoreMissingColumns)
                                {
                                    continue;
                                }

                                throw new InvalidOperationException($"Column with name '{property.Name}' is not defined on the local table '{tableName}'.");
                            }

                            values.Add(new KeyValuePair<ColumnDefinition, object>(column, ToStoreValue(column.Kind, property.Value)));
                        }

                        if (!values.Any(v => v.Key.Name.Equals("id", StringComparison.OrdinalIgnoreCase)))
                        {
                            throw new InvalidOperationException("An item without an id cannot be stored.");
                        }

                        // Columns not given keep their stored value (an UPDATE of an existing row).
                        var names = values.Select(v => Quote(v.Key.Name)).ToList();
                        var parameters = values.Select((v, i) => new KeyValuePair<string, object>("@p" + i, v.Value)).ToDictionary(p => p.Key, p => p.Value);
                        var updates = values.Select((v, i) => $"{Quote(v.Key.Name)} = @p{i}").ToList();
                        Execute($"INSERT INTO {Quote(tableName)} ({string.Join(", ", names)}) VALUES ({string.Join(", ", parameters.Keys)}) " +
                                $"ON CONFLICT({Quote("id")}) DO UPDATE SET {string.Join(", ", updates)}", parameters, transaction);
                    }

                    transaction.Commit();
                }
            }

            return Task.CompletedTask;
        }

        internal JObject Lookup(string tableName, string id)
        {
            return ExecuteQueryInternal(GetTableDefinition(tableName), $"SELECT * FROM {Quote(tableName)} WHERE {Quote("id")} = @id", new Dictionary<string, object> { { "@id", id } }).FirstOrDefault();
        }

        internal IList<JObject> ReadAll(string tableName)
        {
            return ExecuteQueryInternal(GetTableDefinition(tableName), $"SELECT * FROM {Quote(tableName)}", null);
        }

        internal void Delete(string tableName, IEnumerable<string> ids)
        {
            lock (mLock)
            {
                EnsureOpen();
                foreach (var id in ids)
                {
                    Execute($"DELETE FROM {Quote(tableName)} WHERE {Quote("id")} = @id", new Dictionary<string, object> { { "@id", id } });
                }
            }
        }

        internal void ExecuteNonQuery(string sql, IDictionary<string, object> parameters)
        {
            lock (mLock)
            {
                EnsureOpen();
                Execute(sql, parameters);
            }
        }

        private void EnsureOpen()
        {
            if (!mInitialized)
            {
                throw new InvalidOperationException("The store must be initialized before it is used.");
            }
        }

        private void Execute(string sql, IDictionary<string, object> parameters, SqliteTransaction transaction = null)
        {
            using (var command = CreateCommand(sql, parameters, transaction))
            {
                command.ExecuteNonQuery();
            }
        }

        private IList<JObject> Query(string sql, IDictionary<string, object> parameters, TableDefinition table)
        {
            var rows = new List<JObject>();
            using (var command = CreateCommand(sql, parameters, null))
            using (var reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var row = new JObject();
                    for (var i = 0; i < reader.FieldCount; i++)
                    {
                        var name = reader.GetName(i);
                        var value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                        ColumnDefinition column = null;
                        row[name] = table != null && table.TryGetValue(name, out column) ? FromStoreValue(column.Kind, value) : RawValue(value);
                    }

                    rows.Add(row);
                }
            }

            return rows;
        }

        private SqliteCommand CreateCommand(string sql, IDictionary<string, object> parameters, SqliteTransaction transaction)
        {
            var command = mConnection.CreateCommand();
            command.CommandText = sql;
            command.Transaction = transaction;
            if (parameters != null)
            {
                foreach (var parameter in parameters)
                {
                    command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
                }
            }

            return command;
        }

        internal static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private static JToken RawValue(object value)
        {
            switch (value)
            {
                case null:
                    return JValue.CreateNull();
                case byte[] bytes:
                    return new JValue(Convert.ToBase64String(bytes));
                default:
                    return new JValue(value);
            }
        }

        internal static object ToStoreValue(ColumnKind kind, JToken token)
        {
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined)
            {
                return null;
            }

            var value = (token as JValue)?.Value;
            switch (kind)
            {
                case ColumnKind.Boolean:
                    if (value is string text)
                    {
                        return text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) ? 1L : 0L;
                    }

                    return Convert.ToBoolean(value, CultureInfo.InvariantCulture) ? 1L : 0L;
                case ColumnKind.Integer:
                    return value is bool flag ? (flag ? 1L : 0L) : Convert.ToInt64(value, CultureInfo.InvariantCulture);
                case ColumnKind.Real:
                case ColumnKind.Decimal:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                case ColumnKind.Date:
                    return ToUnixSeconds(value);
                case ColumnKind.Guid:
                    return Guid.TryParse(value?.ToString(), out var guid) ? guid.ToString() : value?.ToString();
                case ColumnKind.Bytes:
                    return value is byte[] bytes ? Convert.ToBase64String(bytes) : value?.ToString();
                case ColumnKind.Json:
                    return token.ToString(Formatting.None);
                default:
                    switch (value)
                    {
                        case null:
                            return token.ToString(Formatting.None);
                        case DateTime dateTime:
                            return dateTime.ToString("o", CultureInfo.InvariantCulture);
                        case DateTimeOffset dateTimeOffset:
                            return dateTimeOffset.ToString("o", CultureInfo.InvariantCulture);
                        case IFormattable formattable:
                            return formattable.ToString(null, CultureInfo.InvariantCulture);
                        default:
                            return value.ToString();
                    }
            }
        }

        private static double ToUnixSeconds(object value)
        {
            DateTime utc;
            switch (value)
            {
                case DateTime dateTime:
                    // Unspecified is taken as UTC, as the app's EF Core converter does.
                    utc = dateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dateTime, DateTimeKind.Utc) : dateTime.ToUniversalTime();
                    break;
                case DateTimeOffset dateTimeOffset:
                    utc = dateTimeOffset.UtcDateTime;
                    break;
                case string text:
                    utc = DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).UtcDateTime;
                    break;
                default:
                    return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            }

            return Math.Round((utc - Epoch).TotalSeconds, 3);
        }

        internal static JToken FromStoreValue(ColumnKind kind, object value)
        {
            if (value == null)
            {
                return JValue.CreateNull();
            }

            switch (kind)
            {
                case ColumnKind.Boolean:
                    return new JValue(value is string text ? text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase) : Convert.ToInt64(value, CultureInfo.InvariantCulture) != 0);
                case ColumnKind.Integer:
                    return new JValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                case ColumnKind.Real:
                    return new JValue(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                case ColumnKind.Decimal:
                    return new JValue(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
                case ColumnKind.Date:
                    if (value is string dateText)
                    {
                        return new JValue(DateTimeOffset.Parse(dateText, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).UtcDateTime);
                    }

                    return new JValue(Epoch.AddSeconds(Convert.ToDouble(value, CultureInfo.InvariantCulture)));
                case ColumnKind.Bytes:
                    return new JValue(value is byte[] bytes ? Convert.ToBase64String(bytes) : value.ToString());
                case ColumnKind.Json:
                    return JToken.Parse(value.ToString());
                default:
                    return new JValue(value is byte[] blob ? Convert.ToBase64String(blob) : Convert.ToString(value, CultureInfo.InvariantCulture));
            }
        }

        public void Dispose()
        {
            lock (mLock)
            {
                // Out of the pool: the file may be deleted or moved, and a new store on the same
                // path must open the new file rather than get this handle back.
                if (mConnection != null)
                    SqliteConnection.ClearPool(mConnection);
                mConnection?.Dispose();
                mConnection = null;
                mInitialized = false;
            }
        }
    }
}
