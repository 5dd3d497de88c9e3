// Stand-in for the back office the app syncs with: its data store. One SQLite file, made on first
// start from seed.json ({ "Table": [ {row}, ... ], ... }); a table per entity, columns named as the
// entity's JSON properties, plus id, createdAt, updatedAt, deleted, version. Dates are kept as ISO
// 8601 UTC text, booleans as 0/1. Every change sets updatedAt, so a pull after a moment sees it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace EvbeVo.v2.Server
{
    public class ServerStore
    {
        public const string DateFormat = "yyyy-MM-dd'T'HH:mm:ss.fff'Z'";
        private static readonly string[] SystemColumns = { "id", "createdAt", "updatedAt", "deleted", "version" };
        private static readonly Regex IsoDate = new Regex(@"^\d{4}-\d{2}-\d{2}T\d{2}:\d{2}");
        private readonly object mLock = new object();
        private readonly SqliteConnection mConnection;

        public ServerStore(string databaseFile, string seedFile)
        {
            var exists = File.Exists(databaseFile);
            mConnection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = databaseFile }.ToString());
            mConnection.Open();
            RegisterFunctions();
            if (!exists)
            {
                Seed(JObject.Parse(File.ReadAllText(seedFile)));
            }

            // The back office's view of inspection objects with their characteristics' names, which
            // the app's object lookup (CustomSQL) reads.
            EnsureTable("KeuringsObject", new[] { "Nummmer", "Lokatiepad", "Categorieid", "Soortid", "Merkid", "Typeid" });
            EnsureTable("StamtabelKeuringsObjectKenmerk", new[] { "KenmerkId", "Omschrijving" });
            Execute("CREATE VIEW IF NOT EXISTS KeuringsObject_Categorie_Soort_Merk_Type_Lokatie AS SELECT ko.*, ko.Nummmer AS Nummer, " +
                    "c.Omschrijving AS Categorie, s.Omschrijving AS Soort, m.Omschrijving AS Merk, t.Omschrijving AS Type FROM KeuringsObject ko " +
                    "LEFT JOIN StamtabelKeuringsObjectKenmerk c ON c.KenmerkId = ko.Categorieid LEFT JOIN StamtabelKeuringsObjectKenmerk s ON s.KenmerkId = ko.Soortid " +
                    "LEFT JOIN StamtabelKeuringsObjectKenmerk m ON m.KenmerkId = ko.Merkid LEFT JOIN StamtabelKeuringsObjectKenmerk t ON t.KenmerkId = ko.Typeid WHERE ko.deleted = 0", null);
        }

        public static string Now() => DateTime.UtcNow.ToString(DateFormat, CultureInfo.InvariantCulture);

        private static string NewVersion() => Convert.ToBase64String(BitConverter.GetBytes(DateTime.UtcNow.Ticks));

        private void Seed(JObject seed)
        {
            lock (mLock)
            {
                foreach (var table in seed.Properties())
                {
                    var rows = table.Value.OfType<JObject>().ToList();
                    EnsureTable(table.Name, rows.SelectMany(r => r.Properties().Select(p => p.Name)));
                    foreach (var row in rows)
                    {
                        foreach (var property in row.Properties().Where(p => p.Value.Type == JTokenType.String))
                        {
                            property.Value = Relative((string)property.Value) ?? property.Value;
                        }

                        var now = Now();
                        row["id"] = row["id"] ?? Guid.NewGuid().ToString().ToUpperInvariant();
                        row["createdAt"] = row["createdAt"] ?? now;
                        row["updatedAt"] = row["updatedAt"] ?? now;
                        row["deleted"] = row["deleted"] ?? false;
                        row["version"] = row["version"] ?? NewVersion();
                        Write(table.Name, row, true);
                    }
                }
            }
        }

        /// <summary>
        /// Seed dates relative to the first start: "today", "today+1 09:30", "today-7" (local
        /// time of day).
        /// </summary>
        private static JToken Relative(string text)
        {
            var match = Regex.Match(text, @"^today([+-]\d+)?(?: (\d{2}):(\d{2}))?$");
            if (!match.Success)
            {
                return null;
            }

            var date = DateTime.Today.AddDays(match.Groups[1].Success ? int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) : 0);
            if (match.Groups[2].Success)
            {
                date = date.AddHours(int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture)).AddMinutes(int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture));
            }

            return date.ToUniversalTime().ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        public IEnumerable<string> TableNames()
        {
            return Query("SELECT name FROM sqlite_master WHERE type = 'table' AND name NOT LIKE 'sqlite%' AND name NOT LIKE '\\_\\_%' ESCAPE '\\'", null)
                .Select(r => r.Value<string>("name")).ToList();
        }

        public bool HasTable(string table) => TableNames().Contains(table, StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Makes the table if needed and adds the columns it lacks.
        /// </summary>
        public void EnsureTable(string table, IEnumerable<string> columns)
        {
            lock (mLock)
            {
                Execute($"CREATE TABLE IF NOT EXISTS {Quote(table)} (id TEXT PRIMARY KEY COLLATE NOCASE, createdAt TEXT, updatedAt TEXT, deleted INTEGER NOT NULL DEFAULT 0, version TEXT)", null);
                var existing = new HashSet<string>(Query($"PRAGMA table_info({Quote(table)})", null).Select(r => r.Value<string>("name")), StringComparer.OrdinalIgnoreCase);
                foreach (var column in columns.Where(c => !existing.Contains(c)).Distinct(StringComparer.OrdinalIgnoreCase).ToList())
                {
                    // Columns ending in Id hold Guids (or ids): they compare without case.
                    var collate = column.EndsWith("id", StringComparison.OrdinalIgnoreCase) ? " COLLATE NOCASE" : string.Empty;
                    Execute($"ALTER TABLE {Quote(table)} ADD COLUMN {Quote(column)}{collate}", null);
                    existing.Add(column);
                }
            }
        }

        public List<JObject> Query(string sql, IDictionary<string, object> parameters)
        {
            lock (mLock)
            {
                using (var command = Command(sql, parameters))
                using (var reader = command.ExecuteReader())
                {
                    var rows = new List<JObject>();
                    while (reader.Read())
                    {
                        var row = new JObject();
                        for (var i = 0; i < reader.FieldCount; i++)
                        {
                            var value = reader.IsDBNull(i) ? null : reader.GetValue(i);
                            row[reader.GetName(i)] = value is byte[] bytes ? new JValue(Convert.ToBase64String(bytes)) : new JValue(value);
                        }

                        rows.Add(row);
                    }

                    return rows;
                }
            }
        }

        public int Execute(string sql, IDictionary<string, object> parameters)
        {
            lock (mLock)
            {
                using (var command = Command(sql, parameters))
                {
                    return command.ExecuteNonQuery();
                }
            }
        }

        private SqliteCommand Command(string sql, IDictionary<string, object> parameters)
        {
            var command = mConnection.CreateCommand();
            command.CommandText = sql;
            foreach (var parameter in parameters ?? new Dictionary<string, object>())
            {
                command.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            }

            return command;
        }

        public static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        /// <summary>
        /// A JSON value as the store keeps it: booleans 0/1, dates ISO 8601 UTC, objects and
        /// arrays left out (null).
        /// </summary>
        public static object ToDb(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null || token.Type == JTokenType.Undefined || token is JContainer)
            {
                return null;
            }

            var value = ((JValue)token).Value;
            switch (value)
            {
                case bool flag:
                    return flag ? 1L : 0L;
                case DateTime dateTime:
                    return (dateTime.Kind == DateTimeKind.Unspecified ? DateTime.SpecifyKind(dateTime, DateTimeKind.Utc) : dateTime.ToUniversalTime()).ToString(DateFormat, CultureInfo.InvariantCulture);
                case DateTimeOffset offset:
                    return offset.UtcDateTime.ToString(DateFormat, CultureInfo.InvariantCulture);
                case string text when IsoDate.IsMatch(text) && DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var parsed):
                    return parsed.UtcDateTime.ToString(DateFormat, CultureInfo.InvariantCulture);
                case Guid guid:
                    return guid.ToString();
                default:
                    return value;
            }
        }

        /// <summary>
        /// Inserts the row (all its values), or with replace overwrites the given columns.
        /// </summary>
        private void Write(string table, JObject row, bool replace)
        {
            var values = row.Properties().Where(p => !(p.Value is JContainer)).ToList();
            EnsureTable(table, values.Select(p => p.Name));
            var parameters = values.Select((p, i) => new KeyValuePair<string, object>("@p" + i, ToDb(p.Value))).ToDictionary(p => p.Key, p => p.Value);
            var sql = $"INSERT INTO {Quote(table)} ({string.Join(", ", values.Select(p => Quote(p.Name)))}) VALUES ({string.Join(", ", parameters.Keys)})";
            if (replace)
            {
                sql += $" ON CONFLICT(id) DO UPDATE SET {string.Join(", ", values.Select((p, i) => $"{Quote(p.Name)} = @p{i}"))}";
            }

            Execute(sql, parameters);
        }

        public JObject Find(string table, string id)
        {
            return HasTable(table) ? Query($"SELECT * FROM {Quote(table)} WHERE id = @id", new Dictionary<string, object> { { "@id", id } }).FirstOrDefault() : null;
        }

        /// <summary>
        /// Rows in order of change. Since a moment: those changed after it, deleted ones
        /// included; else the rows not deleted.
        /// </summary>
        public List<JObject> Read(string table, DateTimeOffset? since, int skip, int take)
        {
            if (!HasTable(table))
            {
                return new List<JObject>();
            }

            var parameters = new Dictionary<string, object> { { "@skip", skip }, { "@take", take } };
            var where = "deleted = 0";
            if (since.HasValue)
            {
                where = "updatedAt > @since";
                parameters.Add("@since", since.Value.UtcDateTime.ToString(DateFormat, CultureInfo.InvariantCulture));
            }

            return Query($"SELECT * FROM {Quote(table)} WHERE {where} ORDER BY updatedAt, id LIMIT @take OFFSET @skip", parameters);
        }

        public JObject Insert(string table, JObject item)
        {
            lock (mLock)
            {
                var now = Now();
                item["id"] = item["id"] ?? Guid.NewGuid().ToString().ToUpperInvariant();
                item["createdAt"] = now;
                item["updatedAt"] = now;
                item["deleted"] = false;
                item["version"] = NewVersion();
                Write(table, item, false);
                return Find(table, item.Value<string>("id"));
            }
        }

        /// <summary>
        /// Sets the given columns, a new updatedAt and version; each changed column is written to
        /// TableHistory (UPDATE, old and new value).
        /// </summary>
        public JObject Update(string table, string id, JObject item)
        {
            lock (mLock)
            {
                var stored = Find(table, id);
                var changes = new JObject();
                foreach (var property in item.Properties().Where(p => !(p.Value is JContainer) && !SystemColumns.Contains(p.Name, StringComparer.OrdinalIgnoreCase)))
                {
                    var old = stored.Properties().FirstOrDefault(p => p.Name.Equals(property.Name, StringComparison.OrdinalIgnoreCase))?.Value;
                    var oldText = Convert.ToString((old as JValue)?.Value, CultureInfo.InvariantCulture);
                    var newText = Convert.ToString(ToDb(property.Value), CultureInfo.InvariantCulture);
                    if (!string.Equals(oldText, newText, StringComparison.Ordinal))
                    {
                        changes[property.Name] = property.Value;
                        WriteHistory(table, stored, "UPDATE", property.Name, oldText, newText);
                    }
                }

                changes["id"] = id;
                changes["updatedAt"] = Now();
                changes["version"] = NewVersion();
                Write(table, changes, true);
                return Find(table, id);
            }
        }

        /// <summary>
        /// Marks the row deleted (it stays, so delta pulls see the delete) and writes the delete to
        /// TableHistory.
        /// </summary>
        public void Delete(string table, string id)
        {
            lock (mLock)
            {
                var stored = Find(table, id);
                Write(table, new JObject { { "id", id }, { "deleted", true }, { "updatedAt", Now() }, { "version", NewVersion() } }, true);
                WriteHistory(table, stored, "DELETE", null, null, null);
            }
        }

        /// <summary>
        /// Key1 is the row's own key column ({Table}Id when it has one, else id); the table name
        /// starts in lower case, as the back office writes it.
        /// </summary>
        private void WriteHistory(string table, JObject row, string action, string property, string oldValue, string newValue)
        {
            if (table.Equals("TableHistory", StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            var key = row.Properties().FirstOrDefault(p => p.Name.Equals(table + "Id", StringComparison.OrdinalIgnoreCase))?.Value ?? row["id"];
            EnsureTable("TableHistory", new[] { "TableHistoryID", "TableName", "Key1", "ActionType", "Property", "OldValue", "NewValue", "ActionUserName", "ActionDateTime" });
            var number = Query("SELECT IFNULL(MAX(TableHistoryID), 0) + 1 AS n FROM TableHistory", null).First().Value<long>("n");
            var now = Now();
            Write("TableHistory", new JObject
            {
                { "id", number.ToString(CultureInfo.InvariantCulture) }, { "TableHistoryID", number },
                { "TableName", char.ToLowerInvariant(table[0]) + table.Substring(1) }, { "Key1", Convert.ToString((key as JValue)?.Value, CultureInfo.InvariantCulture) },
                { "ActionType", action }, { "Property", property == null ? null : char.ToLowerInvariant(property[0]) + property.Substring(1) },
                { "OldValue", oldValue }, { "NewValue", newValue }, { "ActionUserName", "app" }, { "ActionDateTime", now },
                { "createdAt", now }, { "updatedAt", now }, { "deleted", false }, { "version", NewVersion() },
            }, false);
        }

        /// <summary>
        /// The back office's SQL is SQL Server's; the few constructs the app sends are rewritten
        /// for SQLite: TOP n, DATEADD(DAY, n, d), GETDATE(), ISNULL, dbo., "alias = expr" in a
        /// select list and "+" between strings.
        /// </summary>
        public static string Translate(string sql)
        {
            sql = sql.Trim();
            if (sql.Length > 1 && sql.StartsWith("\"") && sql.EndsWith("\""))
            {
                sql = sql.Substring(1, sql.Length - 2);
            }

            int? limit = null;
            var top = Regex.Match(sql, @"^\s*SELECT\s+TOP\s+(\d+)\s", RegexOptions.IgnoreCase);
            if (top.Success)
            {
                limit = int.Parse(top.Groups[1].Value);
            }

            // Every TOP n is stripped, but only a TOP right after the leading SELECT becomes a
            // trailing LIMIT. A TOP in a subquery or a later SELECT therefore limits nothing here,
            // unlike SQL Server, where it limits that query's rows.
            sql = Regex.Replace(sql, @"\bTOP\s+\d+\s", string.Empty, RegexOptions.IgnoreCase);
            // GETDATE() becomes the current UTC time as ISO text here, unlike SQL Server, where it
            // gives the server's local date and time as a datetime value.
            sql = Regex.Replace(sql, @"\bGETDATE\(\)", $"strftime('%Y-%m-%dT%H:%M:%fZ', 'now')", RegexOptions.IgnoreCase);
            // Only the DAY datepart is rewritten. DATEADD with any other datepart, or with an
            // abbreviation such as dd, passes through unchanged, and SQLite rejects it because no
            // DATEADD function is registered. SQL Server accepts all of these.
            sql = Regex.Replace(sql, @"\bDATEADD\(\s*DAY\s*,\s*([^,]+?)\s*,", "DATEADD_DAY($1,", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bISNULL\(", "IFNULL(", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\bdbo\.", string.Empty, RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"(^|,|\bSELECT)(\s*)(\w+)\s*=\s*(?!=)", "$1$2/*$3*/", RegexOptions.IgnoreCase | RegexOptions.Multiline);
            sql = Regex.Replace(sql, @"/\*(\w+)\*/([^\r\n]*?)(?=\r?\n\s*(,|FROM\b))", "$2 AS $1", RegexOptions.IgnoreCase);
            // Any + between words, quotes or parentheses becomes string concatenation, numeric
            // operands included. For example, Aantal + 1 with Aantal = 5 yields the text 51 here,
            // while SQL Server adds the numbers and gives 6.
            sql = Regex.Replace(sql, @"(?<=['\)\w])\s*\+\s*(?=['\w(])", " || ");
            return limit.HasValue ? $"{sql} LIMIT {limit}" : sql;
        }

        private void RegisterFunctions()
        {
            // AddDays keeps a fractional day count, so 1.5 days adds 36 hours here, whereas SQL
            // Server's DATEADD truncates a fractional number toward zero and adds one day.
            mConnection.CreateFunction("DATEADD_DAY", (double days, string date) =>
                DateTimeOffset.Parse(date, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal).AddDays(days).UtcDateTime.ToString(DateFormat, CultureInfo.InvariantCulture));
            // The advice of an inspection result: the follow-up actions its checklist answers ask
            // for, one a line.
            mConnection.CreateFunction("fnAdviezenPerKeuring", (string keuringsResultaatId, long kind) => Advice(keuringsResultaatId));
        }

        private string Advice(string keuringsResultaatId)
        {
            if (!HasTable("KeuringsResultaatBevindingen"))
            {
                return null;
            }

            var rows = Query("SELECT Opmerking FROM KeuringsResultaatBevindingen WHERE KeuringsResultaatId = @id AND deleted = 0 AND Opmerking IS NOT NULL",
                new Dictionary<string, object> { { "@id", keuringsResultaatId } });
            return rows.Count == 0 ? null : string.Join("\n", rows.Select(r => r.Value<string>("Opmerking")));
        }
    }
}
