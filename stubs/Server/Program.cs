// Stand-in for the back office the app syncs with (its Azure Mobile App service and custom APIs):
// an ASP.NET Core minimal API over ServerStore, speaking the plain JSON protocol of
// stubs/Microsoft.Azure.Mobile.Client/PROTOCOL.md. Start: dotnet run --project stubs/Server --
// --urls http://127.0.0.1:5080 (optional --data <folder> for server.db, seed.json and files/).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using EvbeVo.v2.Server;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.IdentityModel.Tokens;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var dataFolder = builder.Configuration["data"] ?? builder.Environment.ContentRootPath;
var store = new ServerStore(Path.Combine(dataFolder, "server.db"), Path.Combine(dataFolder, "seed.json"));
var filesFolder = Path.Combine(dataFolder, "files");
var tokenHours = double.Parse(builder.Configuration["tokenHours"] ?? "12", CultureInfo.InvariantCulture);

// The signing key lives in the store, so tokens outlast a restart of the server.
store.EnsureTable("__ServerKey", new[] { "Value" });
var keyRow = store.Query("SELECT Value FROM __ServerKey", null).FirstOrDefault();
if (keyRow == null)
{
    keyRow = new JObject { { "Value", Convert.ToBase64String(RandomNumberGenerator.GetBytes(32)) } };
    store.Execute("INSERT INTO __ServerKey (id, Value) VALUES ('key', @v)", new Dictionary<string, object> { { "@v", keyRow.Value<string>("Value") } });
}

var signingKey = new SymmetricSecurityKey(Convert.FromBase64String(keyRow.Value<string>("Value")));

async Task<string> ReadBody(HttpRequest request)
{
    using var reader = new StreamReader(request.Body, Encoding.UTF8);
    return await reader.ReadToEndAsync();
}

async Task<JToken> ReadJson(HttpRequest request)
{
    var text = await ReadBody(request);
    return string.IsNullOrWhiteSpace(text) ? null : JToken.Parse(text);
}

IResult Json(JToken token) => Results.Text(token?.ToString(Formatting.None) ?? "null", "application/json");

IResult Error(int status, string message) => Results.Text(message, "text/plain", Encoding.UTF8, status);

// The body of some APIs is a JSON string holding JSON; this unwraps it.
JToken Unwrap(JToken token) => token?.Type == JTokenType.String && ((string)token).TrimStart().StartsWith("{") ? JToken.Parse((string)token) : token;

string Md5Hex(byte[] bytes) => Convert.ToHexString(bytes).ToLowerInvariant();

string UserOf(HttpContext context) => context.User?.FindFirst(JwtRegisteredClaimNames.Sub)?.Value;

// Every table and API request needs a valid, unexpired token in X-ZUMO-AUTH.
app.Use(async (context, next) =>
{
    var path = context.Request.Path.Value ?? string.Empty;
    if (path.StartsWith("/tables", StringComparison.OrdinalIgnoreCase) || path.StartsWith("/api", StringComparison.OrdinalIgnoreCase))
    {
        var token = context.Request.Headers["X-ZUMO-AUTH"].FirstOrDefault();
        try
        {
            context.User = new JwtSecurityTokenHandler { MapInboundClaims = false }.ValidateToken(token, new TokenValidationParameters
            {
                IssuerSigningKey = signingKey,
                ValidateIssuer = false,
                ValidateAudience = false,
                ClockSkew = TimeSpan.Zero,
            }, out _);
        }
        catch (Exception)
        {
            context.Response.StatusCode = StatusCodes.Status401Unauthorized;
            await context.Response.WriteAsync("UNAUTHORIZED");
            return;
        }
    }

    await next();
});

// Login: the engineer by login name, the password as the lower-case MD5 hex of what was typed,
// checked against the MD5 digest kept in Medewerker.Wachtwoord; an engineer whose Sync is off may
// not sync. The token is a JWT (HS256) with the engineer's id as sub and an exp.
app.MapPost("/.auth/login/{provider}", async (string provider, HttpRequest request) =>
{
    var credentials = (JObject)await ReadJson(request);
    var login = credentials.Value<string>("username") ?? credentials.Value<string>("userId");
    var engineer = store.Query("SELECT * FROM Medewerker WHERE lower(Inlognaam) = lower(@login) AND deleted = 0", new Dictionary<string, object> { { "@login", login } }).FirstOrDefault();
    if (engineer == null)
    {
        return Error(401, "USER NOT FOUND");
    }

    var stored = engineer.Value<string>("Wachtwoord");
    if (stored == null || !Md5Hex(Convert.FromBase64String(stored)).Equals(credentials.Value<string>("password"), StringComparison.OrdinalIgnoreCase))
    {
        return Error(401, "PASSWORD INCORRECT");
    }

    if (engineer["Sync"]?.Type == JTokenType.Integer && engineer.Value<long>("Sync") == 0)
    {
        return Error(401, "NOT ALLOWED TO SYNC");
    }

    var userId = engineer.Value<string>("id");
    var token = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(
        claims: new[] { new Claim(JwtRegisteredClaimNames.Sub, userId), new Claim("provider", provider) },
        expires: DateTime.UtcNow.AddHours(tokenHours),
        signingCredentials: new SigningCredentials(signingKey, SecurityAlgorithms.HmacSha256)));
    return Json(new JObject { { "user", new JObject { { "userId", userId } } }, { "authenticationToken", token } });
});

// Tables.
app.MapGet("/tables/{table}", (string table, string updatedAt, int? skip, int? take) =>
{
    // Pages by the plain query parameters updatedAt, skip and take (take is 50 when absent, as in
    // PullOptions.MaxPageSize). An Azure Mobile App table instead takes an OData $filter, $skip
    // and $top.
    DateTimeOffset? since = updatedAt == null ? null : DateTimeOffset.Parse(updatedAt, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
    return Json(new JArray(store.Read(table, since, skip ?? 0, take ?? 50)));
});

app.MapGet("/tables/{table}/{id}", (string table, string id) =>
{
    var row = store.Find(table, id);
    return row == null || row.Value<long>("deleted") == 1 ? Error(404, $"Item {id} not found in {table}") : Json(row);
});

app.MapPost("/tables/{table}", async (string table, HttpRequest request) =>
{
    // A new row is answered with 200, not with 201 Created as an Azure Mobile App insert is. An
    // item whose id is already stored gets the stored row back with 409.
    var item = (JObject)await ReadJson(request);
    var existing = item["id"] == null ? null : store.Find(table, item.Value<string>("id"));
    return existing != null ? Results.Text(existing.ToString(Formatting.None), "application/json", Encoding.UTF8, 409) : Json(store.Insert(table, item));
});

app.MapMethods("/tables/{table}/{id}", new[] { "PATCH" }, async (string table, string id, HttpRequest request) =>
{
    var item = (JObject)await ReadJson(request);
    var stored = store.Find(table, id);
    if (stored == null)
    {
        return Error(404, $"Item {id} not found in {table}");
    }

    // The version to check comes from the item's own version field, where an Azure Mobile App
    // compares the If-Match header. An absent or null version skips the check, so the update
    // always goes through.
    var version = item["version"];
    if (version != null && version.Type != JTokenType.Null && (string)version != stored.Value<string>("version"))
    {
        return Results.Text(stored.ToString(Formatting.None), "application/json", Encoding.UTF8, 412);
    }

    return Json(store.Update(table, id, item));
});

app.MapDelete("/tables/{table}/{id}", (string table, string id) =>
{
    // Deletes with no version check. An Azure Mobile App also answers 412 to a DELETE whose
    // If-Match version does not match.
    if (store.Find(table, id) == null)
    {
        return Error(404, $"Item {id} not found in {table}");
    }

    store.Delete(table, id);
    return Results.NoContent();
});

// The tables changed since the given moment ("yyyy-MM-dd HH:mm:ss.fff +0h:00"), each with its
// newest updatedAt.
app.MapPost("/api/ChangedTables", async (HttpRequest request) =>
{
    var text = (string)await ReadJson(request);
    var since = DateTimeOffset.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var parsed) ? parsed : DateTimeOffset.MinValue;
    var sinceText = since.UtcDateTime.ToString(ServerStore.DateFormat, CultureInfo.InvariantCulture);
    var changed = new JArray();
    foreach (var table in store.TableNames())
    {
        var newest = store.Query($"SELECT MAX(updatedAt) AS newest FROM {ServerStore.Quote(table)} WHERE updatedAt > @since", new Dictionary<string, object> { { "@since", sinceText } }).First()["newest"];
        if (newest.Type != JTokenType.Null)
        {
            changed.Add(new JObject { { "Name", table }, { "UpdatedAt", (string)newest } });
        }
    }

    return Json(changed);
});

// Rows of a table by a where clause in the back office's SQL.
app.MapPost("/api/CustomTable", async (HttpRequest request) =>
{
    var body = (JObject)Unwrap(await ReadJson(request));
    var table = body.Value<string>("tableName");
    if (!store.HasTable(table))
    {
        return Json(new JArray());
    }

    var where = body.Value<string>("whereClause");
    var sql = $"SELECT * FROM {ServerStore.Quote(table)}" + (string.IsNullOrWhiteSpace(where) ? string.Empty : " WHERE " + where);
    return Json(new JArray(store.Query(ServerStore.Translate(sql), null)));
});

// Runs the given SQL (the back office's dialect) on the store.
app.MapPost("/api/CustomSQL", async (HttpRequest request) =>
{
    var sql = (string)await ReadJson(request);
    try
    {
        return Json(new JArray(store.Query(ServerStore.Translate(sql), null)));
    }
    catch (Microsoft.Data.Sqlite.SqliteException ex)
    {
        return Error(400, ex.Message);
    }
});

// Device sessions: canlogin refuses a blocked device; beginsync opens a session and answers its
// id; endsync closes it with the remark.
app.MapPost("/api/DeviceState", async (HttpRequest request) =>
{
    var body = (JObject)Unwrap(await ReadJson(request));
    var hardwareId = body.Value<string>("hardwareId");
    store.EnsureTable("Device", new[] { "HardwareId", "DeviceName", "Gebruiker", "UserId", "Geblokkeerd", "LaatstGezien" });
    store.EnsureTable("UserActivity", new[] { "HardwareId", "DeviceName", "Gebruiker", "UserId", "Begin", "Einde", "Opmerking" });
    var device = store.Query("SELECT * FROM Device WHERE HardwareId = @h", new Dictionary<string, object> { { "@h", hardwareId } }).FirstOrDefault();
    switch (body.Value<string>("actionType"))
    {
        case "canlogin":
            if (device != null && device.Value<long?>("Geblokkeerd") == 1)
            {
                return Error(403, "DEVICE BLOCKED");
            }

            var deviceRow = new JObject { { "HardwareId", hardwareId }, { "DeviceName", body["deviceName"] }, { "Gebruiker", body["gebruiker"] }, { "UserId", body["userId"] }, { "LaatstGezien", ServerStore.Now() } };
            if (device == null)
            {
                store.Insert("Device", deviceRow);
            }
            else
            {
                store.Update("Device", device.Value<string>("id"), deviceRow);
            }

            return Json(new JValue(true));
        case "beginsync":
            var activity = store.Insert("UserActivity", new JObject
            {
                { "id", Guid.NewGuid().ToString() }, { "HardwareId", hardwareId }, { "DeviceName", body["deviceName"] },
                { "Gebruiker", body["gebruiker"] }, { "UserId", body["userId"] }, { "Begin", ServerStore.Now() },
            });
            return Json(new JValue(activity.Value<string>("id")));
        case "endsync":
            var id = body.Value<string>("userActivityId");
            if (store.Find("UserActivity", id) == null)
            {
                return Error(404, $"Activity {id} not found");
            }

            store.Update("UserActivity", id, new JObject { { "Einde", ServerStore.Now() }, { "Opmerking", body["opmerking"] } });
            return Json(new JValue(true));
        default:
            return Error(400, "Unknown actionType");
    }
});

// Stale data: processed service orders (and their appointments) last changed before the date are
// deleted, so the app's next pull drops them.
app.MapPost("/api/CleanupStaleData", async (HttpRequest request) =>
{
    var before = ((JToken)await ReadJson(request)).ToObject<DateTime>();
    var orders = store.Query("SELECT id, ServiceOrderId FROM ServiceOrder WHERE deleted = 0 AND Verwerkt = 1 AND updatedAt < @before",
        new Dictionary<string, object> { { "@before", ServerStore.ToDb(new JValue(before)) } });
    foreach (var order in orders)
    {
        store.Delete("ServiceOrder", order.Value<string>("id"));
        if (store.HasTable("Afspraak"))
        {
            foreach (var appointment in store.Query("SELECT id FROM Afspraak WHERE deleted = 0 AND ServiceOrderId = @so", new Dictionary<string, object> { { "@so", order.Value<string>("ServiceOrderId") } }))
            {
                store.Delete("Afspraak", appointment.Value<string>("id"));
            }
        }
    }

    return Json(new JValue(orders.Count));
});

// Completed projects last changed before the date are deleted.
app.MapPost("/api/CleanedCompletedProjectMains", async (HttpRequest request) =>
{
    var before = ((JToken)await ReadJson(request)).ToObject<DateTime>();
    if (!store.HasTable("ProjectMain"))
    {
        return Json(new JValue(0));
    }

    var projects = store.Query("SELECT id FROM ProjectMain WHERE deleted = 0 AND Completed = 1 AND updatedAt < @before",
        new Dictionary<string, object> { { "@before", ServerStore.ToDb(new JValue(before)) } });
    projects.ForEach(p => store.Delete("ProjectMain", p.Value<string>("id")));
    return Json(new JValue(projects.Count));
});

// Stock: warehouses (StamtabelMagazijn) with the stock per article (Voorraad) and its mutations
// (VoorraadMutatie).
JObject Warehouse(JObject magazijn, bool withArticles)
{
    var result = new JObject { { "MagazijnId", magazijn["MagazijnId"] }, { "Omschrijving", magazijn["Omschrijving"] }, { "MagCode", magazijn["MagCode"] } };
    if (withArticles)
    {
        store.EnsureTable("Voorraad", new[] { "MagazijnId", "ArtikelId", "HuidigeVoorraad" });
        result["Artikelen"] = new JArray(store.Query("SELECT ArtikelId AS ArtikelNummer, HuidigeVoorraad FROM Voorraad WHERE deleted = 0 AND MagazijnId = @m",
            new Dictionary<string, object> { { "@m", magazijn.Value<string>("MagazijnId") } }));
    }

    return result;
}

app.MapPost("/api/Magezijn/AllWithoutArticles", () =>
    Json(new JArray(store.Query("SELECT * FROM StamtabelMagazijn WHERE deleted = 0 AND (History IS NULL OR History = 0) ORDER BY Omschrijving", null).Select(m => Warehouse(m, false)))));

app.MapGet("/api/Magezijn/{id:guid}", (Guid id) =>
{
    var magazijn = store.Query("SELECT * FROM StamtabelMagazijn WHERE MagazijnId = @m AND deleted = 0", new Dictionary<string, object> { { "@m", id.ToString() } }).FirstOrDefault();
    return magazijn == null ? Error(404, $"Magazijn {id} not found") : Json(Warehouse(magazijn, true));
});

// Moves the amount from one warehouse to the other (within one warehouse: sets its stock), with a
// mutation row per warehouse.
app.MapPost("/api/Magezijn/UpdateVoorraad", async (HttpRequest request) =>
{
    var body = (JObject)Unwrap(await ReadJson(request));
    var from = body.Value<string>("vanMagezijnId");
    var to = body.Value<string>("naarMagezijnId");
    var article = body.Value<string>("artikelId");
    var amount = body.Value<decimal>("nieuwVoorraad");
    store.EnsureTable("Voorraad", new[] { "MagazijnId", "ArtikelId", "HuidigeVoorraad" });
    store.EnsureTable("VoorraadMutatie", new[] { "MagazijnId", "ArtikelId", "mutatie", "huidigeVoorraad", "mutatieDatum" });

    void Change(string magazijn, Func<decimal, decimal> newStock)
    {
        var row = store.Query("SELECT * FROM Voorraad WHERE deleted = 0 AND MagazijnId = @m AND ArtikelId = @a", new Dictionary<string, object> { { "@m", magazijn }, { "@a", article } }).FirstOrDefault();
        var current = row?.Value<decimal?>("HuidigeVoorraad") ?? 0;
        var updated = newStock(current);
        if (row == null)
        {
            store.Insert("Voorraad", new JObject { { "MagazijnId", magazijn }, { "ArtikelId", article }, { "HuidigeVoorraad", updated } });
        }
        else
        {
            store.Update("Voorraad", row.Value<string>("id"), new JObject { { "HuidigeVoorraad", updated } });
        }

        store.Insert("VoorraadMutatie", new JObject { { "MagazijnId", magazijn }, { "ArtikelId", article }, { "mutatie", updated - current }, { "huidigeVoorraad", updated }, { "mutatieDatum", ServerStore.Now() } });
    }

    if (string.Equals(from, to, StringComparison.OrdinalIgnoreCase))
    {
        Change(to, _ => amount);
    }
    else
    {
        Change(from, current => current - amount);
        Change(to, current => current + amount);
    }

    return Json(new JValue(true));
});

IResult History(string article)
{
    store.EnsureTable("VoorraadMutatie", new[] { "MagazijnId", "ArtikelId", "mutatie", "huidigeVoorraad", "mutatieDatum" });
    var sql = "SELECT * FROM VoorraadMutatie WHERE deleted = 0" + (article == null ? string.Empty : " AND ArtikelId = @a") + " ORDER BY mutatieDatum DESC";
    return Json(new JArray(store.Query(sql, new Dictionary<string, object> { { "@a", article } })));
}

app.MapGet("/api/Magezijn/getHistorie", () => History(null));
app.MapGet("/api/Magezijn/getHistorie/{artikelId}", (string artikelId) => History(artikelId));

app.MapGet("/api/Btw", () => Json(new JArray(store.Query("SELECT * FROM Btw WHERE deleted = 0 ORDER BY Percentage", null))));

// Suppliers: the active relations of the "supplier" kind (Relatie.SoortBedrijfId = 2).
app.MapGet("/api/Supplier", () => Json(new JArray(store.Query("SELECT RelatieId AS Key1, Naam AS Display FROM Relatie WHERE deleted = 0 AND Actief = 1 AND SoortBedrijfId = 2 ORDER BY Naam", null))));

// Engineers who may inspect: the active ones.
app.MapGet("/api/Employee/GetInspectionEngineers", () => Json(new JArray(store.Query("SELECT * FROM Medewerker WHERE deleted = 0 AND Actief = 1 ORDER BY VolledigeNaam", null))));

// The photos of an inspection result, read from files/ where the app uploaded them.
app.MapGet("/api/InspectionResult/GetPhotosFromInspection", (Guid inspectionResultId) =>
{
    var photos = new JArray();
    if (store.HasTable("KeuringsResultaatFoto"))
    {
        foreach (var photo in store.Query("SELECT * FROM KeuringsResultaatFoto WHERE deleted = 0 AND KeuringsResultaatId = @id", new Dictionary<string, object> { { "@id", inspectionResultId.ToString() } }))
        {
            var name = photo.Value<string>("FotoLokatie") ?? photo.Value<string>("Bestandsnaam");
            var file = name == null ? null : Directory.EnumerateFiles(filesFolder, Path.GetFileName(name), SearchOption.AllDirectories).FirstOrDefault();
            if (file != null)
            {
                photos.Add(new JObject { { "ImageTitle", Path.GetFileName(file) }, { "Base64", Convert.ToBase64String(File.ReadAllBytes(file)) } });
            }
        }
    }

    return Json(photos);
});

// Prices for a relation: its agreed price and discount (Prijsafspraak), else the article's sales
// price.
app.MapPost("/api/Prijsafspraak/GetPricesBasedOnAgreement", async (Guid relationId, HttpRequest request) =>
{
    var items = (JArray)await ReadJson(request);
    store.EnsureTable("Prijsafspraak", new[] { "RelatieId", "ArtikelId", "Prijs", "Korting" });
    foreach (var item in items.OfType<JObject>())
    {
        var article = store.Query("SELECT ArtikelId, Verkoop FROM StamtabelArtikelen WHERE deleted = 0 AND Nummer = @n", new Dictionary<string, object> { { "@n", item.Value<string>("ArticleNumber") } }).FirstOrDefault();
        var agreement = article == null ? null : store.Query("SELECT * FROM Prijsafspraak WHERE deleted = 0 AND RelatieId = @r AND ArtikelId = @a",
            new Dictionary<string, object> { { "@r", relationId.ToString() }, { "@a", article.Value<string>("ArtikelId") } }).FirstOrDefault();
        item["Price"] = agreement?["Prijs"] ?? article?["Verkoop"];
        item["Discount"] = agreement?.Value<decimal?>("Korting") ?? 0;
    }

    return Json(items);
});

// Files: kept under files/<FilePath>/<FileName>; the body and the answer are the content as a
// JSON string of base64.
string StoredFile(string folder, string name)
{
    var full = Path.GetFullPath(Path.Combine(filesFolder, (folder ?? string.Empty).TrimStart('/', '\\'), name));
    return full.StartsWith(Path.GetFullPath(filesFolder)) ? full : throw new UnauthorizedAccessException(full);
}

// Files the seed carries (table __files: id = the path under files/, Content = base64) are laid out
// where /api/files serves them.
store.EnsureTable("__files", new[] { "Content" });
foreach (var seeded in store.Query("SELECT id, Content FROM __files", null))
{
    var path = StoredFile(Path.GetDirectoryName(seeded.Value<string>("id")), Path.GetFileName(seeded.Value<string>("id")));
    if (!File.Exists(path))
    {
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllBytes(path, Convert.FromBase64String(seeded.Value<string>("Content")));
    }
}

app.MapPost("/api/files", async (string fileName, string filePath, HttpRequest request) =>
{
    var path = StoredFile(filePath, fileName);
    Directory.CreateDirectory(Path.GetDirectoryName(path));
    await File.WriteAllBytesAsync(path, Convert.FromBase64String((string)await ReadJson(request)));
    return Json(new JValue(true));
});

app.MapGet("/api/files", (string fileName, string filePath) =>
{
    var path = StoredFile(filePath, fileName);
    return File.Exists(path) ? Json(new JValue(Convert.ToBase64String(File.ReadAllBytes(path)))) : Results.Json(new { ExceptionMessage = $"File {fileName} not found", ExceptionType = "FileNotFoundException" }, statusCode: 404);
});

// Connector commands are recorded in APKconnectorQueue; the connector that would run them is not
// part of this stand-in.
app.MapPost("/api/APKconnectorQueue", async (HttpContext context) =>
{
    var command = (JObject)await ReadJson(context.Request);
    command["Gebruiker"] = UserOf(context);
    return Json(store.Insert("APKconnectorQueue", command));
});

app.Run();
