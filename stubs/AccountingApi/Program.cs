// Stand-in for the outside servers of the BusinessApp (003): its accounting HTTP API, its sign-in
// server and billing. Not the real services: one plain ASP.NET Core program that keeps everything
// in memory and lets the app's code run. Start: dotnet run --project stubs/AccountingApi
// It listens on "Urls" in appsettings.json (http://127.0.0.1:5080), overridable with --urls.
// - Sign-in: POST api/auth/login, api/auth/refresh, api/auth/logout, api/passwords/forgot and
//   api/passwords/reset, against "Users" in appsettings.json. Tokens are JWT-shaped (HS256 with
//   "TokenKey") and carry exp, app_id, user_code, full_name, email, role and, once a company is
//   chosen, company_id. A reset token is written to the log, as no mail is sent.
// - api/app-onboarding/my-companies lists the companies created by POST api/Organization/companies;
//   POST api/app-onboarding/select/{id} answers a company-scoped token.
// - api/setup-wizard/* keeps the first-run wizard state on the company; api/Organization/companies/
//   {id}/setup-status and /provision report it.
// - api/navigation/me answers the "Navigation" menu of appsettings.json.
// - api/billing/entitlements/me answers unpaid: enforcementMode "Enforce", modules POS and
//   DOCUMENT_IMPORT not Active.
// - api/banking/bank-accounts/{id}/unreconciled-transactions lists that account's stored bank
//   transactions not yet reconciled; POST api/banking/bank-transactions/{id}/reconcile marks one
//   and records a reconciliation entry, .../unreconcile clears the mark.
// - The core setup (wizard apply-core, companies/{id}/provision) installs voucher types, the chart of
//   accounts and the lookups of "CoreSetup"; "ReferenceData" (currencies, countries, states) is
//   shared. Records saved in the generic store get the names their ids point to ("NameFields"); a
//   bank or cash account gets its own ledger ("RegisterLedgers").
// - api/Organization/branches|financial-years|domains/{id} read, update and remove what sits under
//   companies/{id}/...; tax-codes/{id}/rates, countries/{id}/states and states/{id}/districts list the
//   flat tax-rates, states and districts. A company-setup import answers a nameless row as a row error.
// - api/quick-order: parties from the customers (or vendors), products from the product master with
//   the selling (or cost) price, GST rate and stock; an order placed there is filed as a sales (or
//   purchase) order.
// - api/Credit/policy answers the credit rule last saved there, changeable by an administrator.
// - The trade pages: api/trade/* (challans over sales dispatches, product extras and parts, party
//   rates, agents and statements, field orders as sales orders, lots/trace/variant stock from posted
//   bills), api/Pos/packs, and api/Credit/check, dues, interest, approvals, reminders from the
//   customers' limits, open invoices and the saved credit rule.
// - api/trade/line-options: a product's packs, active variants with their stock, the lots and serials
//   in stock (in the line's warehouse where the lot names one), warranty, the scheme in force today,
//   and its GST slab and default tax code, each with its rate.
// - Stock: posting a purchase or sales invoice, a sales credit note or a goods receipt, a POS bill or
//   return, and approve -> post of a stock adjustment, records api/inventory/stock-transactions and moves
//   stock-balances per product and warehouse (the first warehouse when none is named); cancelling (a POS
//   void too) moves it back. Every stock screen reads these. A confirmed sales order reserves
//   (stock-reservations) until it is cancelled or its invoice posted. stock-balances/by-product/{id}
//   lists a product's balances; stock-valuation-snapshots/refresh writes today's snapshot of each
//   balance at the weighted average cost of what came in.
// - api/product-media/upload-* keeps the file in memory and answers the URL it is served from
//   (media/{name}). A fund transfer saved as Posted makes a Debit and a Credit bank transaction on its
//   bank accounts. api/company-data/export (administrators) is a zip of CSV files, one per kind of
//   stored record. Store collections carry productCount.
// - View-only roles (only ACC_VIEWER/ACC_AUDITOR/USER) get 403 on any write, except sign-in/out,
//   choosing a company and PDFs.
// - downloads/{name} serves the files of the downloads folder: latest.json is the update manifest
//   (this build's version, so no update is offered).
// - api/reports/* (registers, summaries, by customer/vendor, outstanding, party statement, tax
//   summary, GSTR-1/3B, voucher journal, stock), api/report-center/day-book and hsn-summary,
//   api/dashboard/charts and api/bi/data/status|refresh are worked out from the stored documents in
//   Reports.cs.
// - api/Dashboard/cycles counts what waits at each order-to-cash and procure-to-pay step.
// - POST api/DocumentImport/analyze reads the file's text (DocumentReader.cs) into a draft matched to
//   the stored parties and products; /recalculate, /create-missing and /convert work from the edited
//   draft (convert files it as its document; a vendor quote keeps its RFQ). Analyze needs the plan paid.
// - api/Rfq: an RFQ gets its number and line ids; the list counts items, vendors and quotes;
//   /comparison ranks the quotations tied to it by price; /award raises one purchase order per chosen
//   vendor and marks it Awarded.
// - api/Pos/*: the counters of "PosCounters", sessions, catalogue, bills, returns and shift summaries
//   (see "POS counter" below); held bills are in the generic store, stamped when held.
// - api/Pos/cash/options: the income and expense heads are the company's ledgers under Income /
//   Expenses groups, hasBank from its bank accounts; POST api/Pos/cash and api/Pos/dues keep an entry
//   on the open session (counted in the shift summary); api/Pos/customers/{id}/dues lists its posted
//   invoices with a balance.
// - Documents: posting sets the statuses and the settlement, an update works the balance out again,
//   an invoice from an order leaves it Invoiced, convert-to-invoice keeps the supply type; .../pdf
//   lists the document's number, party, lines and totals.
// - api/quotation/{id}/to-sales-order and to-purchase-order answer the quotation with the next SO or
//   PO number; next-no?type= takes the series prefix from "SeriesPrefixes".
// - Test-only paths, which the app never calls: POST /test/billing/paid makes the entitlements
//   paid (both modules Active), POST /test/billing/unpaid makes them unpaid again;
//   GET /test/passwords/reset-token?user=NAME gives the last reset token made for that user.
// - Everything else is one generic JSON store in the ApiResult envelope {success, message, data,
//   errors}, kept per company (api/Organization/* is shared) and keyed by the lower-cased path:
//   POST on a collection creates with a new id, GET lists it (search/q, page or pageNumber,
//   pageSize or take, other query names filter equal fields), GET/PUT/DELETE {id} read, update and
//   remove, a plural segment after {id} (lines, addresses...) is a child collection, any other
//   POST {id}/{action} records the action on the document, GET {id}/{view} reads the document,
//   .../pdf answers a small PDF made from the document, .../next-doc-no a next number. A list is a
//   page (data.data with currentPage, pageSize, totalCount, totalPages, hasPrevious, hasNext),
//   or a plain array where the app reads one (PlainList below) and no paging is asked.
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using GalvoTro.Accounting.Model.DTOs.Dashboard;
using GalvoTro.Accounting.Model.DTOs.Pos;
using GalvoTro.Accounting.Model.DTOs.Trade;
using GalvoTro.Accounting.Model.Pos;

var app = WebApplication.CreateBuilder(args).Build();
var cfg = app.Configuration;
var key = Encoding.UTF8.GetBytes(cfg["TokenKey"]!);
var appId = cfg.GetValue<long>("AppId");
var tokenMinutes = cfg.GetValue("AccessTokenMinutes", 60);
var users = cfg.GetSection("Users").Get<List<User>>()!;
// Seed data of appsettings.json as written, numbers and flags kept (NameFields, RegisterLedgers, CoreSetup, ReferenceData).
var seeds = JsonNode.Parse(File.ReadAllText(Path.Combine(app.Environment.ContentRootPath, "appsettings.json")))!;
var nodeOptions = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
var json = new JsonSerializerOptions(JsonSerializerDefaults.Web);
var gate = new object();
var store = new Dictionary<string, List<JsonObject>>();   // "company:path" -> documents
var singles = new Dictionary<string, JsonNode?>();        // "company:path" -> document PUT there
var refreshTokens = new Dictionary<string, string>();     // refresh token -> username
var resetTokens = new Dictionary<string, string>();       // reset token -> username
var lastReset = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
var lastId = 0;
var paid = false;
const string Companies = "0:api/organization/companies";
// GETs that the app reads as a plain array (ApiResult<List<T>>) when no paging is asked; other lists are pages.
var plainList = new Regex(@"/(lines(/all)?|allocations|references|dispatches|items|journal-maps|attribute-values|images"
    + @"|unreconciled-transactions|domains|financial-years|periods|states|districts|stock-locations|variants|rates"
    + @"|lookup(/[^/]+)?|fields|batches|rules|counters|tax-options|recent|held|tax-types|tax-treatments"
    + @"|product-document-types|currencies|countries|sales-targets|budget|packs|agents|field-orders|approvals|trace"
    + @"|lots|parts"
    + @"|variant-stock|by-product/\d+)$|^api/products/\d+/documents$");
// Creates whose callers read back a bool or the new id instead of the document.
string[] boolReplies = ["api/trade/schemes", "api/trade/party-rates", "api/trade/invoice-agent", "api/trade/cross-refs", "api/credit/reminders"];
string[] idReplies = ["api/intelligence/budget", "api/intelligence/sales-targets"];
string[] reserved = ["page", "pageNumber", "pageSize", "take", "search", "q"];

IResult Reply(int status, bool success, string message, object? data) =>
    Results.Text(JsonSerializer.Serialize(new { success, message, data, errors = success ? Array.Empty<string>() : new[] { message } }, json),
                 "application/json", statusCode: status);
IResult Ok(object? data, string message = "Success") => Reply(200, true, message, data);
IResult Fail(int status, string message) => Reply(status, false, message, null);

async Task<JsonNode?> Body(HttpRequest req)
{
    try { return await JsonNode.ParseAsync(req.Body, nodeOptions); }
    catch { return null; }
}

string B64(byte[] b) => Convert.ToBase64String(b).TrimEnd('=').Replace('+', '-').Replace('/', '_');
string Sign(string head) => B64(HMACSHA256.HashData(key, Encoding.ASCII.GetBytes(head)));
User? Find(string name) => users.FirstOrDefault(u => u.Username.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase)
                                                  || u.Email.Equals(name.Trim(), StringComparison.OrdinalIgnoreCase));
bool Admin(User u) => u.Roles.Any(r => r is "ACC_ADMIN" or "SUPER_ADMIN");

(string Token, DateTime Expires) Token(User u, int? companyId)
{
    var exp = DateTimeOffset.UtcNow.AddMinutes(tokenMinutes);
    var claims = new JsonObject
    {
        ["sub"] = u.Username, ["user_code"] = u.Username, ["full_name"] = u.FullName, ["email"] = u.Email,
        ["role"] = new JsonArray(u.Roles.Select(r => (JsonNode?)r).ToArray()), ["app_id"] = appId,
        ["iat"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), ["exp"] = exp.ToUnixTimeSeconds(),
    };
    if (companyId is int c) claims["company_id"] = c;
    var head = B64("""{"alg":"HS256","typ":"JWT"}"""u8.ToArray()) + "." + B64(Encoding.UTF8.GetBytes(claims.ToJsonString()));
    return (head + "." + Sign(head), exp.UtcDateTime);
}

// The signed-in user and company of a request, or null without a valid, unexpired token.
(User User, int Company)? Caller(HttpRequest req)
{
    var parts = req.Headers.Authorization.ToString().Replace("Bearer ", "").Split('.');
    if (parts.Length != 3 || !CryptographicOperations.FixedTimeEquals(
            Encoding.ASCII.GetBytes(Sign(parts[0] + "." + parts[1])), Encoding.ASCII.GetBytes(parts[2])))
        return null;
    var b64 = parts[1].Replace('-', '+').Replace('_', '/');
    var claims = JsonNode.Parse(Convert.FromBase64String(b64 + new string('=', (4 - b64.Length % 4) % 4)))!;
    var user = users.FirstOrDefault(u => u.Username == (string?)claims["user_code"]);
    if (user is null || (long)claims["exp"]! <= DateTimeOffset.UtcNow.ToUnixTimeSeconds()) return null;
    return (user, (int?)claims["company_id"] ?? 0);
}

object Session(User u)
{
    var refresh = Convert.ToHexString(RandomNumberGenerator.GetBytes(32));
    refreshTokens[refresh] = u.Username;
    var (token, expires) = Token(u, null);
    return new
    {
        accessToken = token, refreshToken = refresh, expiresAtUtc = expires,
        user = new { username = u.Username, fullName = u.FullName, email = u.Email, roles = u.Roles },
        application = new { id = appId },
    };
}

// appsettings sections answered as they are written.
JsonNode? Section(IConfigurationSection s)
{
    var kids = s.GetChildren().ToList();
    if (kids.Count == 0) return s.Value;
    if (kids.All(k => int.TryParse(k.Key, out _)))
        return new JsonArray(kids.OrderBy(k => int.Parse(k.Key)).Select(Section).ToArray());
    var o = new JsonObject();
    foreach (var k in kids) o[k.Key] = Section(k);
    return o;
}

List<JsonObject> Docs(string k) => store.TryGetValue(k, out var l) ? l : store[k] = [];
bool Flag(JsonObject o, string name) => o[name] is JsonValue v && v.GetValueKind() == JsonValueKind.True;

JsonObject SetupStatus(JsonObject co) => new()
{
    ["companyId"] = (int)co["id"]!, ["isProvisioned"] = Flag(co, "isCoreProvisioned"),
    ["isReadyForTransactions"] = Flag(co, "isCoreProvisioned"), ["lastEvaluatedOnUtc"] = DateTime.UtcNow,
    ["steps"] = new JsonArray(new JsonObject
    {
        ["stepKey"] = "CoreAccounting", ["stepName"] = "Core accounting setup", ["isRequired"] = true,
        ["isCompleted"] = Flag(co, "isCoreProvisioned"), ["generatedCount"] = CoreCount((int)co["id"]!),
    }),
    ["missingSteps"] = Flag(co, "isCoreProvisioned") ? new JsonArray() : new JsonArray("CoreAccounting"),
};

JsonObject WizardState(JsonObject co)
{
    var status = (string?)co["setupStatus"];
    var state = new JsonObject { ["companyId"] = (int)co["id"]! };
    foreach (var f in new[] { "companyName", "entityType", "industryCode", "msmeCategory", "udyamNumber", "setupMethod" })
        state[f] = co[f]?.DeepClone();
    state["setupStatus"] = status;
    state["isProfileComplete"] = Flag(co, "isProfileComplete");
    state["isCoreProvisioned"] = Flag(co, "isCoreProvisioned");
    state["isCompleted"] = status is "Completed" or "Skipped";
    state["isSkipped"] = status == "Skipped";
    state["isTemplateApplied"] = false;
    state["templatesAvailable"] = false;
    state["provisioning"] = SetupStatus(co);
    return state;
}

// ---- sign-in ----
app.MapPost("api/auth/login", async (HttpRequest req) =>
{
    var b = await Body(req);
    lock (gate)
    {
        var u = Find((string?)b?["username"] ?? "");
        return u is null || u.Password != (string?)b?["password"]
            ? Fail(401, "Invalid username or password.")
            : Ok(Session(u));
    }
});

app.MapPost("api/auth/refresh", async (HttpRequest req) =>
{
    var b = await Body(req);
    lock (gate)
        return refreshTokens.Remove((string?)b?["refreshToken"] ?? "", out var name)
            ? Ok(Session(Find(name)!))
            : Fail(401, "Your session has ended. Please sign in again.");
});

app.MapPost("api/auth/logout", async (HttpRequest req) =>
{
    var b = await Body(req);
    lock (gate) refreshTokens.Remove((string?)b?["refreshToken"] ?? "");
    return Ok(null, "Signed out.");
});

app.MapPost("api/passwords/forgot", async (HttpRequest req) =>
{
    var b = await Body(req);
    lock (gate)
        if (Find((string?)b?["usernameOrEmail"] ?? "") is { } u)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16));
            resetTokens[token] = u.Username;
            lastReset[u.Username] = token;
            app.Logger.LogInformation("Password reset token for {User}: {Token}", u.Username, token);
        }
    return Ok(null, "If an account exists, a reset link has been sent.");
});

app.MapPost("api/passwords/reset", async (HttpRequest req) =>
{
    var b = await Body(req);
    var password = (string?)b?["newPassword"];
    lock (gate)
    {
        if (!resetTokens.TryGetValue((string?)b?["token"] ?? "", out var name))
            return Fail(400, "This reset link is invalid or has expired.");
        if (string.IsNullOrEmpty(password) || password != (string?)b?["confirmedPassword"])
            return Fail(400, "The new password and its confirmation do not match.");
        resetTokens.Remove((string)b!["token"]!);
        Find(name)!.Password = password;
        return Ok(null, "Your password has been reset.");
    }
});

app.MapGet("test/passwords/reset-token", (string user) =>
{
    lock (gate) return lastReset.TryGetValue(user, out var t) ? Ok(t) : Fail(404, "No reset token for that user.");
});

// ---- companies and onboarding ----
app.MapGet("api/app-onboarding/my-companies", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(Docs(Companies).Select(co =>
        {
            var o = co.DeepClone().AsObject();
            o["awaitingSetup"] = (string?)co["setupStatus"] != "Completed" && !Admin(who.User);
            return o;
        }).ToList());
});

app.MapPost("api/app-onboarding/select/{id:int}", (HttpRequest req, int id) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Docs(Companies).FirstOrDefault(c => (int)c["id"]! == id) is not { } co) return Fail(404, "Company not found.");
        var (token, expires) = Token(who.User, id);
        return Ok(new { accessToken = token, expiresAtUtc = expires, companyId = id, companyName = (string?)co["companyName"] });
    }
});

app.MapPost("api/organization/companies", async (HttpRequest req) =>
{
    var b = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (!Admin(who.User)) return Fail(403, "Only an administrator can add a company.");
    lock (gate)
    {
        b["id"] = ++lastId;
        b["isActive"] = true;
        b["setupStatus"] = "Pending";
        b["createdOn"] = DateTime.UtcNow;
        Docs(Companies).Add(b);
        return Ok(b, "Company created.");
    }
});

app.MapMethods("api/organization/companies/{id:int}/{step:regex(^(setup-status|provision)$)}", ["GET", "POST"],
    (HttpRequest req, int id, string step) =>
{
    if (Caller(req) is null) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Docs(Companies).FirstOrDefault(c => (int)c["id"]! == id) is not { } co) return Fail(404, "Company not found.");
        if (step == "provision") { co["isCoreProvisioned"] = true; CoreSetup(id); }
        return Ok(SetupStatus(co));
    }
});

app.MapMethods("api/setup-wizard/{step}", ["GET", "POST", "PUT"], async (HttpRequest req, string step) =>
{
    var b = await Body(req);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (step == "lookups") return Ok(Section(cfg.GetSection("SetupLookups")));
        if (Docs(Companies).FirstOrDefault(c => (int)c["id"]! == who.Company) is not { } co) return Fail(400, "Select a company first.");
        switch (req.Method + " " + step)
        {
            case "GET state": break;
            case "GET template-preview":
                return Ok(new { hasTemplates = false, notes = new[] { "No template package here; the core accounting setup is installed." } });
            case "PUT profile":
                foreach (var f in new[] { "entityType", "industryCode", "msmeCategory", "udyamNumber" }) co[f] = b?[f]?.DeepClone();
                co["isProfileComplete"] = true;
                break;
            case "POST method": co["setupMethod"] = b?["method"]?.DeepClone(); break;
            case "POST apply-core": co["isCoreProvisioned"] = true; CoreSetup(who.Company); break;
            case "POST complete":
                if (!Flag(co, "isCoreProvisioned")) return Fail(400, "Install the core accounting setup first.");
                co["setupStatus"] = "Completed";
                break;
            case "POST skip": co["setupStatus"] = "Skipped"; break;
            case "POST reopen": co["setupStatus"] = "InProgress"; break;
            default: return Fail(404, "Not found.");
        }
        if (req.Method != "GET" && (string?)co["setupStatus"] == "Pending") co["setupStatus"] = "InProgress";
        return Ok(WizardState(co));
    }
});

// ---- reference data and the names of referenced records ----
// Currencies, countries and states are shared by all companies (api/Organization/*), from "ReferenceData".
foreach (var (path, rows) in seeds["ReferenceData"]!.AsObject())
    foreach (var row in rows!.AsArray()) Seed(0, path, row!.AsObject());

// The list a path's records are kept in: api/Organization/* is shared (company 0).
List<JsonObject> At(int company, string path) => Docs($"{(path.StartsWith("api/organization/") ? 0 : company)}:{path}");

// A seed record saved with a new id, its references found by name (Link).
JsonObject Seed(int company, string path, JsonObject row)
{
    var rec = row.DeepClone().AsObject();
    rec["id"] = ++lastId;
    rec["isActive"] ??= true;
    Link(rec, company, true);
    At(company, path).Add(rec);
    return rec;
}

// Fills each name field of "NameFields" from the record its id points to; byName (seed data and
// imports) finds a missing id from the name instead.
void Link(JsonObject d, int company, bool byName = false)
{
    foreach (var f in seeds["NameFields"]!.AsArray())
    {
        string id = (string)f!["id"]!, name = (string)f["name"]!, field = (string)f["field"]!;
        var refs = At(company, (string)f["from"]!);
        if (int.TryParse($"{d[id]}", out var n) && n > 0)
        {
            if (refs.FirstOrDefault(r => (int)r["id"]! == n) is { } hit) d[name] = hit[field]?.DeepClone();
        }
        else if (byName && d[name] is JsonValue v && refs.FirstOrDefault(r => $"{r[field]}".Equals($"{v}", StringComparison.OrdinalIgnoreCase)) is { } match)
            d[id] = match["id"]!.DeepClone();
    }
}

// What the server fills in when the generic store saves a record: a bank or cash account without a
// ledger gets one of its own ("RegisterLedgers"), and every record the names its ids point to (Link).
void Refs(JsonObject d, int company, string key)
{
    if (key.Contains(":api/banking/") && seeds["RegisterLedgers"]![key[(key.LastIndexOf('/') + 1)..]] is JsonObject reg
        && !(int.TryParse($"{d["ledgerAccountId"]}", out var given) && given > 0))
    {
        var link = (string)reg["link"]!;
        var ledger = At(company, "api/accounting/ledgers").FirstOrDefault(l => $"{l[link]}" == $"{d["id"]}");
        if (ledger is null)
        {
            ledger = reg["ledger"]!.DeepClone().AsObject();
            ledger["accountCode"] = $"{ledger["accountType"]}-{d["id"]}".ToUpperInvariant();
            ledger["accountName"] = d[(string)reg["name"]!]?.DeepClone();
            ledger[link] = d["id"]!.DeepClone();
            ledger = Seed(company, "api/accounting/ledgers", ledger);
        }
        d["ledgerAccountId"] = ledger["id"]!.DeepClone();
    }
    Link(d, company);
}

// How many records the core setup holds: voucher types and the "CoreSetup" masters.
int CoreCount(int company) =>
    Docs($"{company}:api/vouchers/types").Count + seeds["CoreSetup"]!.AsObject().Sum(s => Docs($"{company}:{s.Key}").Count);

// A tax code's rates, a country's states and a state's districts are created flat (tax-rates,
// states, districts) and listed under their parent's id.
IResult Children(HttpRequest req, string path, string parent, int id)
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate) return Ok(At(who.Company, path).Where(d => $"{d[parent]}" == $"{id}").ToList());
}
app.MapGet("api/taxmasters/tax-codes/{id:int}/rates", (HttpRequest req, int id) => Children(req, "api/taxmasters/tax-rates", "taxCodeId", id));
app.MapGet("api/organization/countries/{id:int}/states", (HttpRequest req, int id) => Children(req, "api/organization/states", "countryId", id));
app.MapGet("api/organization/states/{id:int}/districts", (HttpRequest req, int id) => Children(req, "api/organization/districts", "stateId", id));

// ---- a company's branches, financial years and domains by their own id (kept under
// companies/{id}/...): read, changed, removed; a domain enabled, disabled or made primary ----
(List<JsonObject>? List, JsonObject? Doc) OrgRecord(string kind, int id)
{
    var list = store.Where(s => s.Key.StartsWith("0:api/organization/companies/") && s.Key.EndsWith("/" + kind.ToLowerInvariant()))
        .Select(s => s.Value).FirstOrDefault(l => l.Any(d => (int)d["id"]! == id));
    return (list, list?.First(d => (int)d["id"]! == id));
}

app.MapMethods("api/organization/{kind:regex(^(branches|financial-years|domains)$)}/{id:int}", ["GET", "PUT", "DELETE"], async (HttpRequest req, string kind, int id) =>
{
    var body = await Body(req) as JsonObject;
    if (Caller(req) is null) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (OrgRecord(kind, id) is not { List: { } list, Doc: { } doc }) return Fail(404, "Not found.");
        if (req.Method == "DELETE") { list.Remove(doc); return Ok(true, "Deleted."); }
        if (req.Method == "GET") return Ok(doc);
        foreach (var (name, value) in body ?? []) if (name != "id") doc[name] = value?.DeepClone();
        Link(doc, 0);
        return Ok(doc, "Updated.");
    }
});

app.MapPost("api/organization/domains/{id:int}/{act:regex(^(enable|disable|set-primary)$)}", (HttpRequest req, int id, string act) =>
{
    if (Caller(req) is null) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (OrgRecord("domains", id) is not { List: { } list, Doc: { } doc }) return Fail(404, "Not found.");
        if (act == "set-primary") foreach (var d in list) d["isPrimary"] = d == doc;
        else doc["isActive"] = act == "enable";
        return Ok(doc, "Done.");
    }
});

// ---- access and billing ----
app.MapGet("api/navigation/me", (HttpRequest req) => Caller(req) is null
    ? Fail(401, "Please sign in.")
    : Ok(new JsonObject { ["applicationId"] = appId, ["items"] = Section(cfg.GetSection("Navigation")) }));

app.MapGet("api/billing/entitlements/me", (HttpRequest req) =>
{
    if (Caller(req) is null) return Fail(401, "Please sign in.");
    var state = paid ? "Active" : "NotPurchased";
    DateTime? until = paid ? DateTime.UtcNow.AddYears(1) : null;
    return Ok(new
    {
        applicationId = appId, planCode = paid ? "PAID" : "FREE", enforcementMode = "Enforce",
        modules = new[] { "POS", "DOCUMENT_IMPORT" }.Select(code => new { code, state, validToUtc = until }),
        features = Array.Empty<object>(),
    });
});

app.MapPost("test/billing/{state:regex(^(paid|unpaid)$)}", (string state) =>
{
    paid = state == "paid";
    return Ok(new { paid });
});

// ---- RFQ comparison: an RFQ gets its number and line ids; the register counts its items, vendors and
// quotes; the comparison ranks each vendor's quotation tied to it (rfqId) by price, line by line; the
// award raises one purchase order per chosen vendor and marks the RFQ awarded ----
app.MapPost("api/rfq", async (HttpRequest req) =>
{
    var rfq = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        rfq["id"] = ++lastId;
        rfq["documentNo"] = (string?)rfq["documentNo"] is { Length: > 0 } no ? no : NextNo(who.Company, "api/rfq/next-no", "RFQ");
        rfq["status"] ??= "Open";
        rfq["isActive"] = true;
        foreach (var line in (rfq["lines"] as JsonArray ?? []).OfType<JsonObject>()) line["id"] = ++lastId;
        Docs($"{who.Company}:api/rfq").Add(rfq);
        return Ok(RfqView(rfq, who.Company), "Created.");
    }
});

app.MapGet("api/rfq", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Listing(Docs($"{who.Company}:api/rfq").Select(r =>
        {
            var row = r.DeepClone().AsObject();
            row["itemCount"] = (r["lines"] as JsonArray)?.Count ?? 0;
            row["vendorCount"] = (r["vendorIds"] as JsonArray)?.Count ?? 0;
            row["quotesReceived"] = RfqQuotes(r, who.Company).Select(q => (int?)q["vendorId"]).Distinct().Count();
            return row;
        }).ToList(), req.Query, true);
});

app.MapGet("api/rfq/{id:int}/comparison", (HttpRequest req, int id) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Docs($"{who.Company}:api/rfq").FirstOrDefault(r => (int)r["id"]! == id) is not { } rfq) return Fail(404, "Not found.");
        var view = RfqView(rfq, who.Company);
        var rfqLines = view["lines"]!.AsArray().OfType<JsonObject>().ToList();
        var quotes = view["vendors"]!.AsArray().OfType<JsonObject>().Where(v => v["quotationId"] is not null)
            .Select(v => Docs($"{who.Company}:api/quotation").First(q => (int)q["id"]! == (int)v["quotationId"]!)).ToList();
        // Each line's offers: every quote's line of the same product, at its rate less its discount, cheapest first.
        var lines = rfqLines.Select(l =>
        {
            var offers = quotes.Select(q => (q, x: QuotedLine(q, l))).Where(o => o.x is not null)
                .Select(o => (o.q, rate: Amount(o.x!["rate"]), disc: Amount(o.x!["discountPercentage"])))
                .Select(o => (o.q, o.rate, o.disc, landed: Math.Round(o.rate * (1 - o.disc / 100), 2))).OrderBy(o => o.landed).ToList();
            var low = offers.Count > 0 ? offers[0].landed : 0;
            return (line: l, offers: offers.Select(o => new JsonObject
            {
                ["vendorId"] = o.q["vendorId"]?.DeepClone(), ["quotationId"] = o.q["id"]?.DeepClone(), ["quotedRate"] = o.rate,
                ["discountPercentage"] = o.disc, ["landedRate"] = o.landed, ["priceScore"] = o.landed > 0 ? Math.Round(100 * low / o.landed, 1) : 100,
                ["isLowest"] = o.landed == low, ["isRecommended"] = o.q == offers[0].q,
            }).ToList());
        }).ToList();
        // A vendor's price score: the lowest offers' cost of the lines it quoted against its own, in
        // the share of the lines it quoted.
        var vendors = view["vendors"]!.AsArray().OfType<JsonObject>().Select(v =>
        {
            var mine = lines.Select(l => l.offers.FirstOrDefault(o => (int?)o["vendorId"] == (int?)v["vendorId"])).ToList();
            var (low, own) = lines.Zip(mine).Where(x => x.Second is not null).Aggregate((low: 0m, own: 0m), (t, x) =>
                (t.low + Amount(x.First.line["quantity"]) * Amount(x.First.offers[0]["landedRate"]), t.own + Amount(x.First.line["quantity"]) * Amount(x.Second!["landedRate"])));
            var price = own == 0 ? 0 : Math.Round(100 * low / own * mine.Count(o => o is not null) / rfqLines.Count, 1);
            var quote = quotes.FirstOrDefault(q => (int?)q["id"] == (int?)v["quotationId"]);
            return new JsonObject
            {
                ["vendorId"] = v["vendorId"]?.DeepClone(), ["vendorName"] = v["vendorName"]?.DeepClone(), ["quotationId"] = v["quotationId"]?.DeepClone(),
                ["quotationNo"] = v["quotationNo"]?.DeepClone(), ["quotationTotal"] = v["quotationTotal"]?.DeepClone() ?? 0,
                ["deliveryDays"] = quote?["deliveryDays"]?.DeepClone(), ["paymentTermDays"] = quote?["paymentTermDays"]?.DeepClone(),
                ["linesQuoted"] = mine.Count(o => o is not null), ["linesRequested"] = rfqLines.Count, ["priceScore"] = price, ["totalScore"] = price,
                ["weights"] = new JsonObject { ["price"] = 100 }, ["reason"] = "Ranked by price",
            };
        }).OrderByDescending(v => Amount(v["totalScore"])).ToList();
        for (var i = 0; i < vendors.Count; i++) vendors[i]["rank"] = i + 1;
        // The cheapest vendor quoting every line, against taking each line from its cheapest offer.
        decimal Cost(Func<List<JsonObject>, JsonObject?> pick) => lines.Sum(l => Amount(l.line["quantity"]) * Amount(pick(l.offers)?["landedRate"]));
        var single = vendors.Where(v => (int)v["linesQuoted"]! == rfqLines.Count && rfqLines.Count > 0)
            .Select(v => (v, total: Cost(o => o.FirstOrDefault(x => (int?)x["vendorId"] == (int?)v["vendorId"])))).OrderBy(x => x.total).FirstOrDefault();
        var split = lines.All(l => l.offers.Count > 0) ? Cost(o => o.FirstOrDefault()) : (decimal?)null;
        return Ok(new JsonObject
        {
            ["rfq"] = view, ["vendors"] = new JsonArray(vendors.ToArray<JsonNode?>()),
            ["lines"] = new JsonArray(lines.Select(l => (JsonNode)new JsonObject
            {
                ["rfqLineId"] = l.line["id"]?.DeepClone(), ["productId"] = l.line["productId"]?.DeepClone(), ["productName"] = l.line["productName"]?.DeepClone(),
                ["quantity"] = l.line["quantity"]?.DeepClone(), ["targetRate"] = l.line["targetRate"]?.DeepClone(),
                ["awardedQuotationId"] = l.line["awardedQuotationId"]?.DeepClone(), ["offers"] = new JsonArray(l.offers.ToArray<JsonNode?>()),
                ["recommendedVendorId"] = l.offers.FirstOrDefault()?["vendorId"]?.DeepClone(),
            }).ToArray()),
            ["bestSingleVendorId"] = single.v?["vendorId"]?.DeepClone(), ["bestSingleVendorTotal"] = single.v is null ? null : single.total,
            ["splitTotal"] = split, ["splitSavings"] = single.v is null || split is null ? null : single.total - split,
            ["recommendation"] = split is null ? null : single.v is not null && single.total <= split
                ? $"{single.v["vendorName"]} quotes the lowest total for every item: {single.total:N2}."
                : $"Take each item from its lowest offer: {split:N2}" + (single.v is null ? "." : $", {single.total - split:N2} less than {single.v["vendorName"]} alone."),
        });
    }
});

// Award: each chosen line goes on the purchase order of its quotation's vendor, at the quoted rate.
app.MapPost("api/rfq/{id:int}/award", async (HttpRequest req, int id) =>
{
    var ask = (await Body(req))?.Deserialize<GalvoTro.Accounting.Model.DTOs.Quotation.AwardRfqRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Docs($"{who.Company}:api/rfq").FirstOrDefault(r => (int)r["id"]! == id) is not { } rfq) return Fail(404, "Not found.");
        if ((string?)rfq["status"] is not ("Draft" or "Open")) return Fail(400, $"This RFQ is {rfq["status"]}.");
        var quotes = RfqQuotes(rfq, who.Company);
        var awards = (ask?.Awards ?? []).Select(a => (line: (rfq["lines"] as JsonArray ?? []).OfType<JsonObject>().FirstOrDefault(l => (int?)l["id"] == a.RfqLineId),
            quote: quotes.FirstOrDefault(q => (int)q["id"]! == a.QuotationId))).Where(a => a.line is not null && a.quote is not null).ToList();
        if (awards.Count == 0) return Fail(400, "Choose a quote for at least one item.");
        var result = new GalvoTro.Accounting.Model.DTOs.Quotation.AwardRfqResult();
        foreach (var (line, quote) in awards) line!["awardedQuotationId"] = quote!["id"]!.DeepClone();
        foreach (var q in quotes) q["status"] = awards.Any(a => a.quote == q) ? "Accepted" : "Rejected";
        foreach (var byQuote in awards.GroupBy(a => a.quote!).Where(_ => ask!.CreatePurchaseOrders))
        {
            var quoted = byQuote.Select(a => (a.line!, QuotedLine(byQuote.Key, a.line!))).ToList();
            var bill = GalvoTro.Accounting.Model.Billing.BillCalculator.Calculate(quoted.Select(x => new GalvoTro.Accounting.Model.Billing.BillLineInput(
                Amount(x.Item1["quantity"]), Amount(x.Item2?["rate"]), Amount(x.Item2?["taxPercentage"]), Amount(x.Item2?["discountPercentage"]))).ToList(),
                0, 0, Amount(byQuote.Key["totalIgst"]) == 0, false, true);
            var order = new JsonObject
            {
                ["id"] = ++lastId, ["documentNo"] = NextNo(who.Company, "api/purchase/next-doc-no", "PO"), ["documentDate"] = DateTime.Today.ToString("yyyy-MM-dd"),
                ["vendorId"] = byQuote.Key["vendorId"]?.DeepClone(), ["referenceNo"] = rfq["documentNo"]?.DeepClone(), ["expectedDeliveryDate"] = rfq["requiredByDate"]?.DeepClone(),
                ["quotationId"] = byQuote.Key["id"]!.DeepClone(), ["rfqId"] = id, ["notes"] = ask!.Note,
                ["subTotal"] = bill.SubTotal, ["discountAmount"] = bill.Discount, ["taxableAmount"] = bill.Taxable, ["totalTaxAmount"] = bill.Tax,
                ["roundOff"] = bill.RoundOff, ["grandTotal"] = bill.GrandTotal, ["isActive"] = true,
                ["lines"] = new JsonArray(quoted.Zip(bill.Lines, (x, r) => (JsonNode)new JsonObject
                {
                    ["id"] = ++lastId, ["productId"] = x.Item1["productId"]?.DeepClone(), ["productName"] = ProductName(who.Company, x.Item1["productId"]),
                    ["description"] = ProductName(who.Company, x.Item1["productId"]), ["quantity"] = x.Item1["quantity"]?.DeepClone(), ["rate"] = x.Item2?["rate"]?.DeepClone() ?? 0,
                    ["grossAmount"] = r.Gross, ["discountPercentage"] = x.Item2?["discountPercentage"]?.DeepClone(), ["discountAmount"] = r.Discount,
                    ["taxableAmount"] = r.Taxable, ["taxPercentage"] = r.TaxPercent, ["cgstAmount"] = r.Cgst, ["sgstAmount"] = r.Sgst, ["igstAmount"] = r.Igst,
                    ["totalTaxAmount"] = r.Tax, ["netAmount"] = r.Net,
                }).ToArray()),
            };
            NewDocument(order, who.Company, $"{who.Company}:api/purchase/orders");
            Docs($"{who.Company}:api/purchase/orders").Add(order);
            byQuote.Key["status"] = "Converted";
            byQuote.Key["convertedToType"] = "PurchaseOrder";
            byQuote.Key["convertedToId"] = order["id"]!.DeepClone();
            result.PurchaseOrderIds.Add((int)order["id"]!);
            result.PurchaseOrderNos.Add((string)order["documentNo"]!);
        }
        rfq["status"] = "Awarded";
        rfq["awardNote"] = ask?.Note;
        rfq["awardedOn"] = DateTime.Now;
        rfq["awardedBy"] = who.User.FullName;
        return Ok(result, "Awarded.");
    }
});

// The vendor quotations tied to an RFQ, and the RFQ as read: its lines' products named, and each
// invited vendor with its latest quotation.
List<JsonObject> RfqQuotes(JsonObject rfq, int company) =>
    Docs($"{company}:api/quotation").Where(q => (int?)q["rfqId"] == (int)rfq["id"]! && (string?)q["quotationType"] == "Purchase").ToList();

JsonObject RfqView(JsonObject rfq, int company)
{
    var quotes = RfqQuotes(rfq, company);
    var view = rfq.DeepClone().AsObject();
    foreach (var l in (view["lines"] as JsonArray ?? []).OfType<JsonObject>()) l["productName"] = ProductName(company, l["productId"]);
    view["vendors"] = new JsonArray((rfq["vendorIds"] as JsonArray ?? []).Select(v =>
    {
        var quote = quotes.LastOrDefault(q => (int?)q["vendorId"] == (int?)v);
        return (JsonNode)new JsonObject
        {
            ["vendorId"] = v?.DeepClone(), ["vendorName"] = PartyName(Docs($"{company}:api/vendor").FirstOrDefault(x => (int)x["id"]! == (int?)v)),
            ["status"] = quote is null ? "Invited" : "Quoted", ["quotationId"] = quote?["id"]?.DeepClone(),
            ["quotationNo"] = quote?["documentNo"]?.DeepClone(), ["quotationTotal"] = quote?["grandTotal"]?.DeepClone(),
        };
    }).ToArray());
    return view;
}

// A quotation's line for an RFQ line: the one tied to it, else the first of its product.
JsonObject? QuotedLine(JsonObject quote, JsonObject rfqLine) => (quote["lines"] as JsonArray ?? []).OfType<JsonObject>()
    .OrderBy(x => (int?)x["rfqLineId"] == (int?)rfqLine["id"] ? 0 : 1).FirstOrDefault(x => (int?)x["rfqLineId"] == (int?)rfqLine["id"] || (int?)x["productId"] == (int?)rfqLine["productId"]);

string? ProductName(int company, JsonNode? id) => (string?)Record(company, "api/commercialmasters/products", id)?["productName"];

// The next unused number of a series the app also draws from (GET .../next-doc-no?prefix= or next-no?type=, a
// quotation type's series prefix from "SeriesPrefixes"): one past the highest number of that prefix stored
// under the series' path (api/sales/next-doc-no: the sales documents), so reading it uses none up. A master's
// code left blank is drawn the same way from the codes (field) of its list.
string NextNo(int company, string series, string prefix, string field = "documentNo")
{
    var under = $"{company}:{series[..series.LastIndexOf('/')]}";
    var used = store.Where(s => s.Key == under || s.Key.StartsWith(under + "/")).SelectMany(s => s.Value)
        .Select(d => $"{d[field]}").Where(no => no.StartsWith(prefix + "-"))
        .Select(no => int.TryParse(no[(prefix.Length + 1)..], out var n) ? n : 0);
    return $"{prefix}-{used.DefaultIfEmpty().Max() + 1:D4}";
}

// ---- quotation to order: the order drafted from a quotation is the quotation with the next number of the order series ----
app.MapGet("api/quotation/{id:int}/to-{side}-order", (HttpRequest req, int id, string side) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Docs($"{who.Company}:api/quotation").FirstOrDefault(x => (int?)x["id"] == id)?.DeepClone() is not JsonObject draft) return Fail(404, "Not found.");
        draft["documentNo"] = side == "sales" ? NextNo(who.Company, "api/sales/next-doc-no", "SO") : NextNo(who.Company, "api/purchase/next-doc-no", "PO");
        return Ok(draft);
    }
});

// Cash and bank accounts in one list, as the server derives it from both masters (fund transfers
// pick from it), with any added directly.
app.MapGet("api/banking/cash-bank-accounts", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    JsonObject Row(JsonObject a, string name, string type, string link) => new()
    {
        ["id"] = a["id"]?.DeepClone(), ["accountName"] = a[name]?.DeepClone(), ["accountType"] = type,
        [link] = a["id"]?.DeepClone(), ["isActive"] = a["isActive"]?.DeepClone(),
    };
    lock (gate)
        return Listing(Docs($"{who.Company}:api/banking/bank-accounts").Select(a => Row(a, "bankName", "BANK", "bankAccountId"))
            .Concat(Docs($"{who.Company}:api/banking/cash-accounts").Select(a => Row(a, "cashAccountName", "CASH", "cashAccountId")))
            .Concat(Docs($"{who.Company}:api/banking/cash-bank-accounts")).ToList(), req.Query, true);
});

// Global search: the stored masters and documents whose fields hold the text, a few of each kind.
app.MapGet("api/search", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var term = $"{req.Query["q"]}".Trim();
    var per = int.TryParse(req.Query["perType"], out var n) ? n : 8;
    (string Type, string Path, string Route)[] kinds =
    [
        ("customer", "api/customer", "/m/customer"), ("vendor", "api/vendor", "/m/vendor"),
        ("product", "api/commercialmasters/products", "/m/product"),
        ("sales-invoice", "api/sales/invoices", "/doc/sales-invoice"), ("sales-order", "api/sales/orders", "/doc/sales-order"),
        ("purchase-invoice", "api/purchase/invoices", "/doc/purchase-invoice"),
        ("purchase-order", "api/purchase/orders", "/doc/purchase-order"), ("payment", "api/payments", "/payments"),
    ];
    lock (gate)
        return Ok(new
        {
            query = term,
            hits = term == "" ? [] : kinds.SelectMany(k => Docs($"{who.Company}:{k.Path}")
                .Where(d => Holds(d, term))
                .Take(per).Select(d => new
                {
                    type = k.Type, id = (int)d["id"]!,
                    title = Reports.Text(d, "tradeName", "legalName", "productName", "documentNo") ?? $"#{d["id"]}",
                    subtitle = Reports.Text(d, "customerCode", "vendorCode", "productCode", "customerName", "vendorName", "partyName"),
                    route = $"{k.Route}/{d["id"]}",
                })).ToList(),
        });
});

// Company-setup imports of masters: each row becomes (or, by code or name, updates) a record of
// the master's list; DryRun previews without saving. Other kinds keep their rows as documents.
app.MapPost("api/company-setup/{entity:regex(^(account-groups|ledgers|customers|vendors|items|opening-balances|sales-bills|purchase-bills)$)}", async (HttpRequest req, string entity) =>
{
    var body = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    (string Path, string Name, string Code, string Prefix, Dictionary<string, string> Names) target = entity.ToLowerInvariant() switch
    {
        "customers" => ("api/customer", "legalName", "customerCode", "CUS", new() { ["Code"] = "customerCode", ["PartyType"] = "customerType" }),
        "vendors" => ("api/vendor", "legalName", "vendorCode", "VEN", new() { ["Code"] = "vendorCode", ["PartyType"] = "vendorType" }),
        "account-groups" => ("api/accounting/account-groups", "groupName", "groupCode", "GRP", new() { ["Nature"] = "natureOfGroup", ["ParentGroup"] = "parentGroupName" }),
        "ledgers" => ("api/accounting/ledgers", "accountName", "accountCode", "LED", new() { ["LedgerName"] = "accountName", ["LedgerCode"] = "accountCode", ["Group"] = "accountGroupName", ["IsBank"] = "isBankAccount", ["IsCash"] = "isCashAccount" }),
        "items" => ("api/commercialmasters/products", "productName", "productCode", "PRD", new() { ["Category"] = "categoryName", ["Uom"] = "uomName", ["Quantity"] = "openingStock", ["Rate"] = "openingRate" }),
        var other => ($"api/company-setup/{other}", "", "", "", new()),
    };
    string[] numbers = ["CreditLimit", "CreditDays", "SortOrder", "ReorderLevel", "SalesPrice", "CostPrice", "Mrp", "Quantity", "Rate", "Debit", "Credit", "Amount"];
    string[] flags = ["IsBank", "IsCash", "IsService", "StockTracked"];
    var dry = Flag(body, "dryRun");
    var skip = (string?)body["duplicateMode"] == "Skip";
    var preview = new JsonArray();
    var errors = new JsonArray();
    int created = 0, updated = 0, skipped = 0, rows = 0;
    lock (gate)
    {
        var docs = Docs($"{who.Company}:{target.Path}");
        foreach (var row in body["rows"] as JsonArray ?? [])
        {
            rows++;
            var rec = new JsonObject();
            foreach (var (name, value) in row?["values"] as JsonObject ?? [])
            {
                var field = target.Names.GetValueOrDefault(name, char.ToLowerInvariant(name[0]) + name[1..]);
                var text = value?.ToString();
                rec[field] = text is null ? null
                    : numbers.Contains(name) && decimal.TryParse(text, out var d) ? d
                    : flags.Contains(name) ? text.Trim().ToLowerInvariant() is "yes" or "y" or "true" or "1"
                    : text;
            }
            // A row without its name (the required value of every master) is not saved.
            if (target.Name != "" && string.IsNullOrWhiteSpace((string?)rec[target.Name]))
            {
                var column = target.Names.FirstOrDefault(n => n.Value == target.Name).Key ?? char.ToUpperInvariant(target.Name[0]) + target.Name[1..];
                errors.Add(new JsonObject { ["row"] = row?["rowNumber"]?.DeepClone(), ["field"] = column, ["message"] = "The name is required." });
                continue;
            }
            var key = target.Code == "" ? null : (string?)rec[target.Code] ?? (string?)rec[target.Name];
            var found = key is null ? null : docs.FirstOrDefault(x => key.Equals((string?)x[target.Code], StringComparison.OrdinalIgnoreCase)
                || key.Equals((string?)x[target.Name], StringComparison.OrdinalIgnoreCase));
            var action = found is null ? "Create" : skip ? "Skip" : "Update";
            preview.Add(new JsonObject { ["row"] = row?["rowNumber"]?.DeepClone(), ["action"] = action, ["key"] = key ?? "" });
            if (action == "Skip") { skipped++; continue; }
            if (found is null) created++; else updated++;
            if (dry) continue;
            Link(rec, who.Company, true);
            if (found is null)
            {
                rec["id"] = ++lastId;
                rec["isActive"] = true;
                // A master's code left unmapped (or blank) is the next of its kind.
                if (target.Code != "" && string.IsNullOrWhiteSpace((string?)rec[target.Code])) rec[target.Code] = NextNo(who.Company, $"{target.Path}/code", target.Prefix, target.Code);
                docs.Add(rec);
                if (entity == "items" && Amount(rec["openingStock"]) != 0) StockBalance(who.Company, (int)rec["id"]!, null);
            }
            else
                foreach (var (name, value) in rec) found[name] = value?.DeepClone();
        }
    }
    return Ok(new
    {
        success = errors.Count == 0, dryRun = dry, totalRows = rows, created, updated, skipped, preview, errors,
        summary = $"{created} new, {updated} updated, {skipped} skipped",
    });
});

// A product's variants: those saved (on product-variants) with its productId.
app.MapGet("api/commercialmasters/products/{pid:int}/variants", (HttpRequest req, int pid) =>
    Children(req, "api/commercialmasters/product-variants", "productId", pid));

// Tax codes: the GST codes a company's default tax masters hold, each with its rate (on tax-rates),
// saved on the first read, then listed from the store like any other master.
app.MapGet("api/taxmasters/tax-codes", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var codes = Docs($"{who.Company}:api/taxmasters/tax-codes");
        if (codes.Count == 0)
            foreach (var rate in new[] { 0, 5, 12, 18, 28 })
            {
                codes.Add(new JsonObject
                {
                    ["id"] = ++lastId, ["taxCode"] = $"GST{rate}", ["taxName"] = $"GST {rate}%", ["taxTypeName"] = "GST",
                    ["isReverseCharge"] = false, ["isActive"] = true,
                });
                Docs($"{who.Company}:api/taxmasters/tax-rates").Add(new JsonObject
                {
                    ["id"] = ++lastId, ["taxCodeId"] = lastId - 1, ["taxCodeName"] = $"GST {rate}%", ["ratePercentage"] = (decimal)rate,
                    ["effectiveFrom"] = "2017-07-01", ["isActive"] = true,
                });
            }
        return Listing(codes, req.Query, true);
    }
});

// Attribute values of a product or variant: a PUT sets one attribute's value (one row per
// attribute, the row's id being the attribute's, so the generic DELETE by attribute id finds it).
app.MapPut("api/{owner:regex(^(products|product-variants)$)}/{oid:int}/attribute-values", async (HttpRequest req, string owner, int oid) =>
{
    var rec = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var values = Docs($"{who.Company}:api/{owner}/{oid}/attribute-values");
        var attr = Docs($"{who.Company}:api/product-attributes").FirstOrDefault(a => (int?)a["id"] == (int?)rec["attributeId"]);
        rec["id"] = rec["attributeId"]?.DeepClone();
        rec["attributeName"] ??= attr?["attributeName"]?.DeepClone();
        rec["attributeCode"] ??= attr?["attributeCode"]?.DeepClone();
        values.RemoveAll(v => (int?)v["id"] == (int?)rec["id"]);
        values.Add(rec);
        return Ok(rec, "Saved.");
    }
});

// A product's one online-store detail row: read (none yet is no error) and upsert.
app.MapMethods("api/products/{pid:int}/store-detail", ["GET", "PUT"], async (HttpRequest req, int pid) =>
{
    var body = await Body(req) as JsonObject;
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var key = $"{who.Company}:api/products/{pid}/store-detail";
        if (req.Method == "PUT" && body is not null)
        {
            body["productId"] = pid;
            body["id"] = (singles.GetValueOrDefault(key) as JsonObject)?["id"]?.DeepClone() ?? ++lastId;
            singles[key] = body;
        }
        return Ok(singles.GetValueOrDefault(key));
    }
});

// Product document types: the server's own short list, saved on the first read.
app.MapGet("api/product-document-types", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var types = Docs($"{who.Company}:api/product-document-types");
        if (types.Count == 0)
            foreach (var (code, name) in new[] { ("DATASHEET", "Datasheet"), ("MANUAL", "User manual"), ("WARRANTY", "Warranty card"), ("CERT", "Certificate") })
                types.Add(new JsonObject { ["id"] = ++lastId, ["code"] = code, ["name"] = name, ["isActive"] = true });
        return Ok(types);
    }
});

// Company-setup counters: how many records each import area holds.
app.MapGet("api/company-setup/status", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    int N(string path) => Docs($"{who.Company}:{path}").Count;
    lock (gate)
        return Ok(new
        {
            companyId = who.Company, financialYearId = int.TryParse(req.Query["financialYearId"], out var fy) ? fy : (int?)null,
            accountGroups = N("api/accounting/account-groups"), ledgers = N("api/accounting/ledgers"),
            customers = N("api/customer"), vendors = N("api/vendor"), products = N("api/commercialmasters/products"),
            ledgerOpeningBalances = N("api/company-setup/opening-balances"),
            salesOpeningBills = N("api/company-setup/sales-bills"), purchaseOpeningBills = N("api/company-setup/purchase-bills"),
        });
});

// ---- bank reconciliation: a bank account's unreconciled transactions; reconcile marks one and records the entry ----
app.MapGet("api/banking/bank-accounts/{id:int}/unreconciled-transactions", (HttpRequest req, int id) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(Docs($"{who.Company}:api/banking/bank-transactions")
            .Where(t => $"{t["bankAccountId"]}" == $"{id}" && !Flag(t, "isReconciled")).ToList());
});

app.MapPost("api/banking/bank-transactions/{id:int}/{act:regex(^(reconcile|unreconcile)$)}", async (HttpRequest req, int id, string act) =>
{
    var b = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Docs($"{who.Company}:api/banking/bank-transactions").FirstOrDefault(t => (int)t["id"]! == id) is not { } txn)
            return Fail(404, "Not found.");
        txn["isReconciled"] = act == "reconcile";
        if (act == "unreconcile") return Ok(null, "Done.");
        b["id"] = ++lastId;
        b["bankAccountId"] = txn["bankAccountId"]?.DeepClone();
        b["bankName"] = txn["bankName"]?.DeepClone();
        b["bankTransactionId"] = id;
        b["bookAmount"] = txn["amount"]?.DeepClone();
        b["reconciliationStatus"] = "Reconciled";
        b["isActive"] = true;
        Docs($"{who.Company}:api/banking/reconciliation-entries").Add(b);
        return Ok(b, "Reconciled.");
    }
});

// ---- view-only roles: a viewer or auditor reads and changes nothing (403), as the server answers;
// signing in and out, choosing a company and a PDF asked for by POST stay open ----
bool LookOnly(User u) => u.Roles.All(r => r is "ACC_VIEWER" or "ACC_AUDITOR" or "USER") && u.Roles.Any(r => r != "USER");
app.Use(async (ctx, next) =>
{
    var req = ctx.Request;
    if (!HttpMethods.IsGet(req.Method) && Caller(req) is { } who && LookOnly(who.User)
        && !req.Path.StartsWithSegments("/api/auth") && !req.Path.StartsWithSegments("/api/app-onboarding")
        && !req.Path.Value!.EndsWith("/pdf", StringComparison.OrdinalIgnoreCase))
    {
        await Fail(403, "You have view-only access: nothing can be changed.").ExecuteAsync(ctx);
        return;
    }
    await next();
});

// ---- stock: a posted purchase or sales invoice, sales credit note, goods receipt or stock adjustment records
// a stock transaction per line and moves the balance of its product and warehouse (once), and back when it is
// cancelled; a confirmed sales order reserves its quantities until it is cancelled or its invoice is posted ----
// The balance of a product in a warehouse (the company's first when none is named, which also takes a
// balance kept before the company had one), made new with the product's opening stock in the first warehouse.
JsonObject StockBalance(int company, int product, int? warehouse)
{
    var first = (int?)Docs($"{company}:api/commercialmasters/warehouses").FirstOrDefault()?["id"];
    warehouse ??= first;
    var list = Docs($"{company}:api/inventory/stock-balances");
    if (list.FirstOrDefault(b => (int?)b["productId"] == product && ((int?)b["warehouseId"] == warehouse || warehouse == first && b["warehouseId"] is null)) is { } found)
    {
        found["warehouseId"] ??= warehouse;
        found["warehouseName"] ??= Record(company, "api/commercialmasters/warehouses", warehouse)?["warehouseName"]?.DeepClone();
        return found;
    }
    var opening = warehouse == first ? Amount(Record(company, "api/commercialmasters/products", product)?["openingStock"]) : 0m;
    var bal = new JsonObject
    {
        ["id"] = ++lastId, ["productId"] = product, ["productName"] = Record(company, "api/commercialmasters/products", product)?["productName"]?.DeepClone(),
        ["warehouseId"] = warehouse, ["warehouseName"] = Record(company, "api/commercialmasters/warehouses", warehouse)?["warehouseName"]?.DeepClone(),
        ["currentQuantity"] = opening, ["reservedQuantity"] = 0m, ["availableQuantity"] = opening, ["isActive"] = true,
    };
    list.Add(bal);
    return bal;
}

void SettleStock(JsonObject bal, decimal moved, decimal reserved)
{
    bal["currentQuantity"] = Amount(bal["currentQuantity"]) + moved;
    bal["reservedQuantity"] = Amount(bal["reservedQuantity"]) + reserved;
    bal["availableQuantity"] = Amount(bal["currentQuantity"]) - Amount(bal["reservedQuantity"]);
    bal["lastUpdatedOn"] = DateTime.UtcNow;
}

void MoveStock(int company, JsonObject d, string type, JsonNode? product, JsonNode? warehouse, decimal qty, decimal rate)
{
    if ((int?)product is not > 0 || qty == 0) return;
    var bal = StockBalance(company, (int)product!, (int?)warehouse);
    SettleStock(bal, qty, 0);
    Docs($"{company}:api/inventory/stock-transactions").Add(new JsonObject
    {
        ["id"] = ++lastId, ["productId"] = bal["productId"]?.DeepClone(), ["productName"] = bal["productName"]?.DeepClone(),
        ["warehouseId"] = bal["warehouseId"]?.DeepClone(), ["warehouseName"] = bal["warehouseName"]?.DeepClone(),
        ["transactionType"] = qty > 0 ? "IN" : "OUT", ["transactionDate"] = d["documentDate"]?.DeepClone() ?? DateTime.Today.ToString("yyyy-MM-dd"),
        ["referenceDocumentType"] = type, ["referenceDocumentId"] = d["id"]?.DeepClone(), ["referenceDocumentNo"] = d["documentNo"]?.DeepClone(),
        ["quantity"] = Math.Abs(qty), ["rate"] = rate, ["amount"] = Math.Abs(qty) * rate, ["balanceQuantity"] = bal["currentQuantity"]?.DeepClone(),
        ["isActive"] = true,
    });
}

// A sales order's active reservations, closed with the given status.
void Release(int company, JsonNode? orderId, string status)
{
    foreach (var r in Docs($"{company}:api/inventory/stock-reservations")
                 .Where(r => (string?)r["status"] == "Active" && (int?)r["referenceDocumentId"] == (int?)orderId))
    {
        SettleStock(StockBalance(company, (int)r["productId"]!, (int?)r["warehouseId"]), 0, -Amount(r["reservedQuantity"]));
        r["status"] = status;
    }
}

// Called on each workflow action of a stored document.
void StockAction(JsonObject d, string action)
{
    if (store.FirstOrDefault(kv => kv.Value.Contains(d)).Key is not { } key) return;
    var company = int.Parse(key[..key.IndexOf(':')]);
    var path = key[(key.IndexOf(':') + 1)..];
    var lines = Docs($"{key}/{d["id"]}/lines") is { Count: > 0 } kept ? kept : (d["lines"] as JsonArray ?? []).OfType<JsonObject>().ToList();
    switch (path, action)
    {
        case ("api/inventory/stock-adjustments", "approve"):
            d["documentStatus"] = "Approved";
            break;
        case ("api/inventory/stock-adjustments", "post") when !Flag(d, "stockPosted"):
            var q = Amount(d["quantity"]);
            var decrease = $"{d["adjustmentType"]}".Contains("dec", StringComparison.OrdinalIgnoreCase);
            MoveStock(company, d, "StockAdjustment", d["productId"], d["warehouseId"], decrease ? -Math.Abs(q) : q, Amount(d["rate"]));
            d["documentStatus"] = "Posted";
            d["stockPosted"] = true;
            break;
        case ("api/purchase/invoices" or "api/purchase/receipts" or "api/sales/invoices" or "api/sales/credit-notes", "post" or "post-inventory") when !Flag(d, "stockPosted"):
            var sales = path == "api/sales/invoices";
            var type = sales ? "SalesInvoice" : path.EndsWith("credit-notes") ? "SalesReturn" : path.EndsWith("receipts") ? "GoodsReceipt" : "PurchaseInvoice";
            foreach (var l in lines)
                MoveStock(company, d, type, l["productId"], l["warehouseId"] ?? d["warehouseId"],
                    (sales ? -1 : 1) * Amount(l["acceptedQuantity"] ?? l["quantity"]), Amount(l["rate"]));
            d["stockPosted"] = true;
            if (sales && d["salesOrderId"] is not null) Release(company, d["salesOrderId"], "Fulfilled");
            break;
        case ("api/sales/orders", "confirm") when !Flag(d, "stockReserved"):
            foreach (var l in lines.Where(l => (int?)l["productId"] > 0 && Amount(l["quantity"]) > 0))
            {
                var bal = StockBalance(company, (int)l["productId"]!, (int?)(l["warehouseId"] ?? d["warehouseId"]));
                SettleStock(bal, 0, Amount(l["quantity"]));
                Docs($"{company}:api/inventory/stock-reservations").Add(new JsonObject
                {
                    ["id"] = ++lastId, ["productId"] = bal["productId"]?.DeepClone(), ["productName"] = bal["productName"]?.DeepClone(),
                    ["warehouseId"] = bal["warehouseId"]?.DeepClone(), ["warehouseName"] = bal["warehouseName"]?.DeepClone(),
                    ["reservedQuantity"] = Amount(l["quantity"]), ["referenceDocumentType"] = "SalesOrder", ["referenceDocumentId"] = d["id"]?.DeepClone(),
                    ["referenceDocumentNo"] = d["documentNo"]?.DeepClone(), ["reservedOn"] = DateTime.UtcNow, ["status"] = "Active", ["isActive"] = true,
                });
            }
            d["stockReserved"] = true;
            break;
        case ("api/sales/orders", "cancel"):
            Release(company, d["id"], "Released");
            break;
        case (_, "cancel") when Flag(d, "stockPosted"):
            foreach (var t in Docs($"{company}:api/inventory/stock-transactions").Where(t => (int?)t["referenceDocumentId"] == (int?)d["id"]).ToList())
                MoveStock(company, d, "Cancelled", t["productId"], t["warehouseId"], ((string?)t["transactionType"] == "IN" ? -1 : 1) * Amount(t["quantity"]), Amount(t["rate"]));
            d["stockPosted"] = false;
            break;
    }
}

app.MapGet("api/inventory/stock-balances/by-product/{pid:int}", (HttpRequest req, int pid) =>
    Children(req, "api/inventory/stock-balances", "productId", pid));

// A valuation refresh writes today's snapshot of each balance (of a product or warehouse if asked):
// its quantity at the weighted average cost of what came in.
app.MapPost("api/inventory/stock-valuation-snapshots/refresh", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    int? product = int.TryParse(req.Query["productId"], out var p) ? p : null, warehouse = int.TryParse(req.Query["warehouseId"], out var w) ? w : null;
    var today = DateTime.Today.ToString("yyyy-MM-dd");
    lock (gate)
    {
        var snapshots = Docs($"{who.Company}:api/inventory/stock-valuation-snapshots");
        var balances = Docs($"{who.Company}:api/inventory/stock-balances")
            .Where(b => product is null || (int?)b["productId"] == product).Where(b => warehouse is null || (int?)b["warehouseId"] == warehouse).ToList();
        foreach (var b in balances)
        {
            bool Same(JsonObject x) => (int?)x["productId"] == (int?)b["productId"] && (int?)x["warehouseId"] == (int?)b["warehouseId"];
            var inward = Docs($"{who.Company}:api/inventory/stock-transactions").Where(t => Same(t) && (string?)t["transactionType"] == "IN").ToList();
            var qtyIn = inward.Sum(t => Amount(t["quantity"]));
            var cost = qtyIn == 0 ? 0 : Math.Round(inward.Sum(t => Amount(t["amount"])) / qtyIn, 2);
            var qty = Amount(b["currentQuantity"]);
            snapshots.RemoveAll(s => Same(s) && (string?)s["snapshotDate"] == today);
            snapshots.Add(new JsonObject
            {
                ["id"] = ++lastId, ["productId"] = b["productId"]?.DeepClone(), ["productName"] = b["productName"]?.DeepClone(),
                ["warehouseId"] = b["warehouseId"]?.DeepClone(), ["warehouseName"] = b["warehouseName"]?.DeepClone(), ["snapshotDate"] = today,
                ["quantity"] = qty, ["unitCost"] = cost, ["totalValue"] = Math.Round(qty * cost, 2), ["valuationMethod"] = "Weighted average", ["isActive"] = true,
            });
        }
        return Ok(new { snapshots = balances.Count }, $"{balances.Count} stock balances valued.");
    }
});

// ---- product media: an uploaded image, document or video is kept and answered as the URL it is served from ----
var media = new Dictionary<string, (byte[] Bytes, string Type)>();
app.MapPost("api/product-media/{kind:regex(^upload-(image|document|video)$)}", async (HttpRequest req) =>
{
    if (Caller(req) is null) return Fail(401, "Please sign in.");
    var file = req.HasFormContentType ? (await req.ReadFormAsync()).Files["file"] : null;
    if (file is not { Length: > 0 }) return Fail(400, "Choose a file to upload.");
    var ext = Path.GetExtension(file.FileName).ToLowerInvariant();
    var name = Convert.ToHexString(RandomNumberGenerator.GetBytes(8)).ToLowerInvariant() + (Regex.IsMatch(ext, @"^\.[a-z0-9]{1,8}$") ? ext : "");
    using var copy = new MemoryStream();
    await file.CopyToAsync(copy);
    lock (gate) media[name] = (copy.ToArray(), string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType);
    return Ok($"{req.Scheme}://{req.Host}/media/{name}", "Uploaded.");
});

app.MapGet("media/{name}", (string name) =>
{
    lock (gate) return media.TryGetValue(name, out var f) ? Results.File(f.Bytes, f.Type) : Results.NotFound();
});

// ---- fund transfers: each names its two accounts; one saved as Posted withdraws from its bank
// account and deposits into the other, as bank transactions (a cash account keeps none), once ----
app.Use(async (ctx, next) =>
{
    await next();
    if (ctx.Request.Method is not ("POST" or "PUT") || !ctx.Request.Path.StartsWithSegments("/api/banking/fund-transfers")
        || Caller(ctx.Request) is not { } who) return;
    JsonNode? Account(JsonNode? id) =>
        (Record(who.Company, "api/banking/bank-accounts", id)?["bankName"] ?? Record(who.Company, "api/banking/cash-accounts", id)?["cashAccountName"])?.DeepClone();
    lock (gate)
        foreach (var t in Docs($"{who.Company}:api/banking/fund-transfers"))
        {
            foreach (var side in new[] { "from", "to" })
                if (Account(t[side + "AccountId"]) is { } name) t[side + "AccountName"] = name;
            if (!"Posted".Equals((string?)t["status"], StringComparison.OrdinalIgnoreCase) || Flag(t, "bankPosted")) continue;
            foreach (var (side, type, other) in new[] { ("fromAccountId", "Debit", "toAccountName"), ("toAccountId", "Credit", "fromAccountName") })
                if (Record(who.Company, "api/banking/bank-accounts", t[side]) is { } bank)
                    Docs($"{who.Company}:api/banking/bank-transactions").Add(new JsonObject
                    {
                        ["id"] = ++lastId, ["bankAccountId"] = bank["id"]?.DeepClone(), ["bankName"] = bank["bankName"]?.DeepClone(),
                        ["transactionDate"] = t["transferDate"]?.DeepClone(), ["transactionType"] = type, ["amount"] = t["amount"]?.DeepClone(),
                        ["referenceDocumentType"] = "FundTransfer", ["referenceDocumentNo"] = t["referenceNo"]?.DeepClone() ?? $"FT-{t["id"]}",
                        ["description"] = $"Fund transfer {(type == "Debit" ? "to" : "from")} {t[other]}", ["isReconciled"] = false, ["isActive"] = true,
                    });
            t["bankPosted"] = true;
        }
});

// ---- company data export (administrators): a zip of CSV files, one per kind of record the company keeps ----
app.MapGet("api/company-data/export", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (!Admin(who.User)) return Fail(403, "Only a company administrator can export the company's data.");
    static string Cell(string s) => s.IndexOfAny([',', '"', '\n', '\r']) < 0 ? s : "\"" + s.Replace("\"", "\"\"") + "\"";
    using var zip = new MemoryStream();
    lock (gate)
        using (var archive = new System.IO.Compression.ZipArchive(zip, System.IO.Compression.ZipArchiveMode.Create, true))
        {
            var org = $"0:api/organization/companies/{who.Company}/";
            var kinds = store.Where(kv => kv.Value.Count > 0 && (kv.Key.StartsWith($"{who.Company}:") || kv.Key.StartsWith(org)))
                .Select(kv => (Name: kv.Key[(kv.Key.IndexOf(':') + 1)..].Replace("api/", ""), Rows: kv.Value))
                .Prepend(("company", Docs(Companies).Where(c => (int)c["id"]! == who.Company).ToList()));
            foreach (var (name, rows) in kinds)
            {
                var columns = rows.SelectMany(r => r.Select(kv => kv.Key)).Distinct().ToList();
                using var w = new StreamWriter(archive.CreateEntry(name + ".csv").Open(), new UTF8Encoding(false));
                w.WriteLine(string.Join(',', columns.Select(Cell)));
                foreach (var r in rows)
                    w.WriteLine(string.Join(',', columns.Select(c => Cell((r[c] is JsonValue v && v.GetValueKind() == JsonValueKind.String
                        ? JsonSerializer.Deserialize<string>(v.ToJsonString()) : r[c]?.ToJsonString()) ?? ""))));
            }
        }
    return Results.File(zip.ToArray(), "application/zip", "company-data.zip");
});

// ---- store collections: each counts the products put in it ----
app.MapGet("api/store-collections/{id:int?}", (HttpRequest req, int? id) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var list = Docs($"{who.Company}:api/store-collections");
        foreach (var c in list) c["productCount"] = Docs($"{who.Company}:api/store-collections/{c["id"]}/items").Count;
        if (id is null) return Listing(list, req.Query, true);
        return Record(who.Company, "api/store-collections", id) is { } one ? Ok(one) : Fail(404, "Not found.");
    }
});

// ---- quick order (the Trade UI's /quick-order): parties are the customers (or vendors), products the
// product master with its latest price row (the selling price for a sale, the cost price for a purchase),
// its GST rate as the POS catalogue has it and its stock; an order is filed as a sales (or purchase)
// order, each line taxed at its product's rate ----
string QuickParties(string? purchase) => purchase is "true" or "True" ? "api/vendor" : "api/customer";
JsonObject QuickParty(JsonObject c) => new()
{
    ["id"] = (int)c["id"]!, ["name"] = (string?)c["legalName"] ?? (string?)c["tradeName"] ?? "",
    ["phone"] = c["phone"]?.DeepClone(), ["email"] = c["email"]?.DeepClone(),
};

app.MapGet("api/quick-order/{list:regex(^(parties|products)$)}", (HttpRequest req, string list) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var term = $"{req.Query["search"]}".Trim();
    bool Match(JsonObject o) => term == "" || Holds(o, term);
    lock (gate)
        return Ok(list == "parties"
            ? Docs($"{who.Company}:{QuickParties(req.Query["purchase"])}").Where(Match).Select(QuickParty).ToList()
            : Docs($"{who.Company}:api/commercialmasters/products").Where(Match).Select(p => new JsonObject
            {
                ["id"] = (int)p["id"]!, ["name"] = (string?)p["productName"] ?? "", ["code"] = p["productCode"]?.DeepClone(),
                ["rate"] = Docs($"{who.Company}:api/products/{p["id"]}/prices").LastOrDefault()?[req.Query["purchase"] == "true" ? "costPrice" : "sellingPrice"]?.DeepClone(),
                ["taxPercent"] = TaxRate(who.Company, (int?)p["defaultTaxCodeId"]), ["stock"] = Stock(who.Company, (int)p["id"]!),
            }).ToList());
});

app.MapPost("api/quick-order", (HttpRequest req) => QuickPost(req, null));
app.MapPost("api/quick-order/parties", (HttpRequest req) => QuickPost(req, "parties"));
async Task<IResult> QuickPost(HttpRequest req, string? what)
{
    var b = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var purchase = Flag(b, "purchase");
    lock (gate)
    {
        if (what == "parties")
        {
            var party = new JsonObject { ["id"] = ++lastId, ["legalName"] = b["name"]?.DeepClone(), ["phone"] = b["phone"]?.DeepClone(), ["isActive"] = true };
            Docs($"{who.Company}:{QuickParties(purchase ? "true" : null)}").Add(party);
            return Ok(QuickParty(party), "Created.");
        }
        if (Docs($"{who.Company}:{QuickParties(purchase ? "true" : null)}").FirstOrDefault(c => (int)c["id"]! == (int?)b["partyId"]) is not { } c)
            return Fail(400, "Choose the party first.");
        var order = FileOrder(who.Company, purchase, c, (b["lines"] as JsonArray ?? []).Select(l => ((int?)l?["productId"] ?? 0, (decimal?)l?["quantity"] ?? 0, (decimal?)l?["rate"] ?? 0, 0m)));
        return Ok(new JsonObject
        {
            ["id"] = order["id"]!.DeepClone(), ["documentNo"] = order["documentNo"]!.DeepClone(), ["grandTotal"] = order["grandTotal"]!.DeepClone(),
            ["tax"] = order["totalTaxAmount"]!.DeepClone(), ["party"] = QuickParty(c),
        }, "Order placed.");
    }
}

// Files a sales (or purchase) order for the party from (product, quantity, rate, discount %) lines, each
// line taxed at its product's GST rate.
JsonObject FileOrder(int company, bool purchase, JsonObject party, IEnumerable<(int ProductId, decimal Quantity, decimal Rate, decimal DiscountPct)> lines)
{
    var key = $"{company}:api/{(purchase ? "purchase" : "sales")}/orders";
    var rows = new JsonArray();
    foreach (var (pid, qty, rate, discountPct) in lines)
    {
        var product = Record(company, "api/commercialmasters/products", pid);
        var gross = qty * rate;
        var discount = Math.Round(gross * discountPct / 100, 2);
        var pct = TaxRate(company, (int?)product?["defaultTaxCodeId"]);
        var tax = Math.Round((gross - discount) * pct / 100, 2);
        rows.Add(new JsonObject
        {
            ["id"] = ++lastId, ["productId"] = pid, ["productName"] = product?["productName"]?.DeepClone(), ["quantity"] = qty, ["rate"] = rate,
            ["grossAmount"] = gross, ["discountPercentage"] = discountPct, ["discountAmount"] = discount, ["taxableAmount"] = gross - discount,
            ["taxCodeId"] = product?["defaultTaxCodeId"]?.DeepClone(), ["taxPercentage"] = pct, ["totalTaxAmount"] = tax, ["netAmount"] = gross - discount + tax,
        });
    }
    decimal Sum(string field) => rows.Sum(l => (decimal)l![field]!);
    var order = new JsonObject
    {
        ["id"] = ++lastId, ["documentNo"] = NextNo(company, $"api/{(purchase ? "purchase" : "sales")}/next-doc-no", purchase ? "PO" : "SO"), ["documentDate"] = DateTime.Today.ToString("yyyy-MM-dd"),
        [purchase ? "vendorId" : "customerId"] = (int)party["id"]!, [purchase ? "vendorName" : "customerName"] = QuickParty(party)["name"]!.DeepClone(),
        ["lines"] = rows, ["subTotal"] = Sum("grossAmount"), ["discountAmount"] = Sum("discountAmount"), ["taxableAmount"] = Sum("taxableAmount"),
        ["totalTaxAmount"] = Sum("totalTaxAmount"), ["grandTotal"] = Sum("netAmount"), ["companyId"] = company,
        ["documentStatus"] = "Draft", ["workflowStatus"] = "Draft", ["approvalStatus"] = "NotRequired", ["isActive"] = true,
    };
    Docs(key).Add(order);
    return order;
}

// ---- credit control: the company's credit rule as last saved (PUT api/Credit/policy), which an
// administrator may change ----
app.MapGet("api/credit/policy", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var policy = singles.GetValueOrDefault($"{who.Company}:api/credit/policy")?.DeepClone() as JsonObject ?? new JsonObject();
        policy["canManage"] = Admin(who.User);
        return Ok(policy);
    }
});

// ---- credit check, dues and interest (the Trade UI's /trade/credit, /trade/dues, /trade/interest):
// worked out from each customer's credit limit and days, their unpaid sales invoices and the saved
// credit rule; an approval lets one bill over the rule through until it expires ----
JsonObject CreditRule(int company) => singles.GetValueOrDefault($"{company}:api/credit/policy") as JsonObject ?? new JsonObject();

// A customer's unpaid sales invoices (cancelled ones aside), each due on its due date, else on its date
// plus the customer's credit days.
List<(JsonObject Doc, decimal Balance, DateOnly Due)> OpenBills(int company, JsonObject customer, int? except = null) =>
    Docs($"{company}:api/sales/invoices")
        .Where(d => (int?)d["customerId"] == (int)customer["id"]! && (int)d["id"]! != except && (string?)d["documentStatus"] != "Cancelled" && Amount(d["balanceAmount"]) > 0)
        .Select(d => (d, Amount(d["balanceAmount"]), d["dueDate"] is JsonValue due ? Day(due) : Day(d["documentDate"]).AddDays((int?)customer["creditDays"] ?? 0)))
        .ToList();

// Simple interest at a yearly rate on a balance, from the day after the interest-free days (or from) up to a day.
static (int Days, decimal Interest) OverdueInterest(decimal balance, DateOnly due, int graceDays, decimal yearlyRate, DateOnly from, DateOnly upTo)
{
    var days = upTo.DayNumber - Math.Max(due.AddDays(graceDays).DayNumber, from.DayNumber);
    return days > 0 ? (days, Math.Round(balance * yearlyRate / 100 * days / 365, 2)) : (0, 0);
}

app.MapGet("api/credit/check", (HttpRequest req, int customerId, decimal? amount, int? excludeInvoiceId) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Record(who.Company, "api/customer", customerId) is not { } customer) return Fail(404, "Customer not found.");
        var rule = CreditRule(who.Company);
        var today = DateOnly.FromDateTime(DateTime.Today);
        var bills = OpenBills(who.Company, customer, excludeInvoiceId);
        var check = new CreditCheckDto
        {
            CustomerId = customerId, CustomerName = PartyName(customer) ?? "", Limit = (decimal?)customer["creditLimit"] is > 0 and var limit ? limit : null,
            Outstanding = bills.Sum(b => b.Balance), Overdue = bills.Where(b => b.Due < today).Sum(b => b.Balance),
            OldestOverdueDays = bills.Select(b => today.DayNumber - b.Due.DayNumber).Append(0).Max(), Amount = amount ?? 0,
            Mode = (string?)rule["mode"] ?? "Off", CanManage = Admin(who.User),
        };
        if (check.Mode != "Off" && check.Limit is { } max && check.Outstanding + check.Amount > max)
            check.Reasons.Add($"Over the credit limit of {max:N2}: {check.Outstanding:N2} unpaid and {check.Amount:N2} more.");
        if (check.Mode != "Off" && (int?)rule["overdueDays"] is { } allowed && check.OldestOverdueDays > allowed)
            check.Reasons.Add($"A bill is {check.OldestOverdueDays} days overdue; the rule allows {allowed}.");
        check.Approved = Docs($"{who.Company}:api/credit/approvals").Any(a => (int?)a["customerId"] == customerId && a["usedOn"] is null
            && Amount(a["amount"]) >= check.Amount && (DateTime?)a["validUntil"] > DateTime.UtcNow);
        return Ok(check);
    }
});

app.MapPost("api/credit/approvals", async (HttpRequest req) =>
{
    var b = (await Body(req))?.Deserialize<CreditApprovalRequest>(json) ?? new CreditApprovalRequest();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (!Admin(who.User)) return Fail(403, "Only the company owner can approve.");
    lock (gate)
    {
        var approval = new CreditApprovalDto
        {
            Id = ++lastId, CustomerId = b.CustomerId, CustomerName = PartyName(Record(who.Company, "api/customer", b.CustomerId)) ?? "",
            Amount = b.Amount, Reason = b.Reason, ValidUntil = DateTime.UtcNow.AddHours(b.ValidHours), CreatedBy = who.User.FullName,
        };
        Docs($"{who.Company}:api/credit/approvals").Add(JsonSerializer.SerializeToNode(approval, json)!.AsObject());
        return Ok(approval, "Approved.");
    }
});

// A reminder sent is kept with when it was sent.
app.MapPost("api/credit/reminders", async (HttpRequest req) =>
{
    var b = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        b["id"] = ++lastId;
        b["sentOn"] = DateTime.UtcNow;
        Docs($"{who.Company}:api/credit/reminders").Add(b);
        return Ok(true);
    }
});

app.MapGet("api/credit/dues", (HttpRequest req, bool? overdueOnly) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var rule = CreditRule(who.Company);
        var today = DateOnly.FromDateTime(DateTime.Today);
        var companyName = (string?)Docs(Companies).FirstOrDefault(c => (int)c["id"]! == who.Company)?["companyName"] ?? "";
        var parties = Docs($"{who.Company}:api/customer").Select(c =>
        {
            var bills = OpenBills(who.Company, c).Select(b => new DueBillDto
            {
                SalesInvoiceId = (int)b.Doc["id"]!, DocumentNo = (string?)b.Doc["documentNo"] ?? "", DocumentDate = Day(b.Doc["documentDate"]), DueDate = b.Due,
                Balance = b.Balance, OverdueDays = Math.Max(0, today.DayNumber - b.Due.DayNumber),
                Interest = OverdueInterest(b.Balance, b.Due, (int?)rule["interestGraceDays"] ?? 0, (decimal?)rule["interestRate"] ?? 0, DateOnly.MinValue, today).Interest,
            }).ToList();
            var party = new DuePartyDto
            {
                CustomerId = (int)c["id"]!, Name = PartyName(c) ?? "", Phone = (string?)c["phone"], Outstanding = bills.Sum(b => b.Balance),
                Overdue = bills.Where(b => b.OverdueDays > 0).Sum(b => b.Balance), OldestOverdueDays = bills.Select(b => b.OverdueDays).Append(0).Max(),
                Interest = bills.Sum(b => b.Interest), Bills = bills,
                LastReminderOn = Docs($"{who.Company}:api/credit/reminders").Where(r => (int?)r["customerId"] == (int)c["id"]!).Select(r => (DateTime?)r["sentOn"]).Max(),
            };
            party.Message = ((string?)rule["reminderTemplate"] is { Length: > 0 } template ? template : cfg["CreditReminder"] ?? "")
                .Replace("{customer}", party.Name).Replace("{company}", companyName).Replace("{amount}", $"{party.Outstanding:N2}")
                .Replace("{overdue}", $"{party.Overdue:N2}").Replace("{bills}", string.Join(", ", bills.Select(b => b.DocumentNo)));
            party.WhatsAppUrl = $"https://wa.me/{new string((party.Phone ?? "").Where(char.IsDigit).ToArray())}?text={Uri.EscapeDataString(party.Message)}";
            return party;
        }).Where(p => p.Bills.Count > 0 && (overdueOnly != true || p.Overdue > 0)).OrderByDescending(p => p.Overdue).ThenByDescending(p => p.Outstanding).ToList();
        return Ok(new DueListDto { AsOf = today, Outstanding = parties.Sum(p => p.Outstanding), Overdue = parties.Sum(p => p.Overdue), Parties = parties });
    }
});

app.MapGet("api/credit/interest", (HttpRequest req, DateOnly from, DateOnly to, int? customerId, decimal? rate) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var rule = CreditRule(who.Company);
        var yearly = rate ?? (decimal?)rule["interestRate"] ?? 0;
        var grace = (int?)rule["interestGraceDays"] ?? 0;
        var lines = Docs($"{who.Company}:api/customer").Where(c => customerId is null || (int)c["id"]! == customerId)
            .SelectMany(c => OpenBills(who.Company, c).Select(b =>
            {
                var (days, interest) = OverdueInterest(b.Balance, b.Due, grace, yearly, from, to);
                return new InterestLineDto
                {
                    CustomerName = PartyName(c) ?? "", CustomerId = (int)c["id"]!, SalesInvoiceId = (int)b.Doc["id"]!, DocumentNo = (string?)b.Doc["documentNo"] ?? "",
                    DueDate = b.Due, Amount = b.Balance, UpTo = to, Days = days, Interest = interest, Kind = "Overdue",
                };
            })).Where(l => l.Days > 0).ToList();
        return Ok(new InterestReportDto { From = from, To = to, Rate = yearly, GraceDays = grace, Total = lines.Sum(l => l.Interest), Lines = lines });
    }
});

// ---- the trade pages (the Trade UI's /trade screens): what they read is worked out from the stored
// masters and documents; a product's stock from its opening stock and stored stock balances ----

// The lines of posted purchase bills ("purchase") or sales invoices ("sales"), each with its document.
List<(JsonObject Doc, JsonObject Line)> PostedLines(int company, string side) =>
    Docs($"{company}:api/{side}/invoices").Where(d => (string?)d["postingStatus"] == "Posted" && (string?)d["documentStatus"] != "Cancelled")
        .SelectMany(d => (d["lines"] as JsonArray ?? []).OfType<JsonObject>().Select(l => (d, l))).ToList();

// A product's stock: what its stock balances hold (the opening stock and what posted documents moved, as
// the stock reports read them), else its opening stock.
decimal Stock(int company, int productId)
{
    var balances = Docs($"{company}:api/inventory/stock-balances").Where(b => (int?)b["productId"] == productId).ToList();
    return balances.Count > 0 ? balances.Sum(b => Amount(b["currentQuantity"]))
        : Amount(Record(company, "api/commercialmasters/products", productId)?["openingStock"]);
}

static DateOnly Day(JsonNode? n) =>
    DateTime.TryParse(n?.ToJsonString().Trim('"'), System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out var t)
        ? DateOnly.FromDateTime(t) : default;

// ---- delivery challan (/trade/challan): over the sales dispatches; its items are those saved on the
// dispatch, else the order's lines less what other dispatches of the order carry ----
ChallanDto Challan(int company, JsonObject d)
{
    var order = Record(company, "api/sales/orders", d["salesOrderId"]);
    var customer = Record(company, "api/customer", d["customerId"]);
    var co = Docs(Companies).FirstOrDefault(c => (int)c["id"]! == company);
    var sent = Docs($"{company}:api/sales/dispatches").Where(x => x != d && (int?)x["salesOrderId"] == (int?)d["salesOrderId"] && order is not null)
        .SelectMany(x => x["items"]?.Deserialize<List<DispatchItemDto>>(json) ?? []).ToList();
    return new ChallanDto
    {
        DispatchId = (int)d["id"]!, DocumentNo = (string?)d["documentNo"] ?? "", DocumentDate = Day(d["documentDate"]), Status = (string?)d["dispatchStatus"] ?? "",
        CompanyName = (string?)co?["companyName"] ?? "", CompanyGstin = (string?)co?["gstin"], CustomerName = PartyName(customer) ?? (string?)d["customerName"] ?? "",
        OrderNo = (string?)order?["documentNo"], CustomerGstin = (string?)customer?["gstin"], CustomerPhone = (string?)customer?["phone"],
        ShippingAddress = (string?)d["shippingAddress"], Transporter = (string?)d["transporterName"], VehicleNo = (string?)d["vehicleNo"],
        LrNo = (string?)d["lrnumber"], EwayBillNo = (string?)d["ewayBillNo"], Notes = (string?)d["notes"],
        Items = d["items"]?.Deserialize<List<DispatchItemDto>>(json) ?? (order?["lines"] as JsonArray ?? []).OfType<JsonObject>().Select(l =>
        {
            var ordered = Amount(l["quantity"]);
            var earlier = sent.Where(i => i.ProductId == (int?)l["productId"]).Sum(i => i.Quantity);
            return new DispatchItemDto
            {
                ProductId = (int?)l["productId"] ?? 0, ProductName = ProductName(company, l["productId"]) ?? (string?)l["description"] ?? "",
                Description = (string?)l["description"], Quantity = Math.Max(0, ordered - earlier), Ordered = ordered, SentEarlier = earlier,
                Unit = (string?)Record(company, "api/commercialmasters/products", l["productId"])?["uomName"] ?? "",
            };
        }).ToList(),
    };
}

app.MapGet("api/trade/dispatches", (HttpRequest req, string? search) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(Docs($"{who.Company}:api/sales/dispatches").Where(d => Holds(d, (search ?? "").Trim())).Reverse().Select(d => new DispatchPickDto
        {
            Id = (int)d["id"]!, DocumentNo = (string?)d["documentNo"] ?? "", DocumentDate = Day(d["documentDate"]),
            CustomerName = (string?)d["customerName"] ?? "", Status = (string?)d["dispatchStatus"] ?? "", Items = (d["items"] as JsonArray)?.Count ?? 0,
        }).ToList());
});

app.MapMethods("api/trade/dispatches/{id:int}/{part:regex(^(challan|items)$)}", ["GET", "PUT"], async (HttpRequest req, int id, string part) =>
{
    var b = await Body(req);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Record(who.Company, "api/sales/dispatches", id) is not { } d) return Fail(404, "Dispatch not found.");
        if (req.Method == "PUT") d["items"] = b?["items"]?.DeepClone() ?? new JsonArray();
        return Ok(Challan(who.Company, d), req.Method == "PUT" ? "Items saved." : "Success");
    }
});

// ---- product trade settings (/trade/products): warranty and GST slab kept on the product, its other
// part numbers (cross-refs) and free-quantity schemes; a part search over those numbers and the
// products' codes and names ----
CrossRefDto CrossRef(int company, JsonObject r)
{
    var dto = r.Deserialize<CrossRefDto>(json)!;
    dto.ProductName = ProductName(company, r["productId"]) ?? "";
    dto.Stock = Stock(company, dto.ProductId);
    return dto;
}

app.MapMethods("api/trade/products/{id:int}/extras", ["GET", "PUT"], async (HttpRequest req, int id) =>
{
    var b = await Body(req);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Record(who.Company, "api/commercialmasters/products", id) is not { } p) return Fail(404, "Product not found.");
        if (req.Method == "PUT")
            foreach (var f in new[] { "warrantyMonths", "gstSlabPrice", "gstAboveTaxCodeId" }) p[f] = b?[f]?.DeepClone();
        return Ok(new ProductExtrasDto
        {
            ProductId = id, ProductName = (string?)p["productName"] ?? "", WarrantyMonths = (int?)p["warrantyMonths"],
            GstSlabPrice = (decimal?)p["gstSlabPrice"], GstAboveTaxCodeId = (int?)p["gstAboveTaxCodeId"],
            TaxCodes = Docs($"{who.Company}:api/taxmasters/tax-codes").Select(c => new NamedId { Id = (int)c["id"]!, Name = (string?)c["taxName"] ?? "" }).ToList(),
            CrossRefs = Docs($"{who.Company}:api/trade/cross-refs").Where(r => (int?)r["productId"] == id).Select(r => CrossRef(who.Company, r)).ToList(),
            Schemes = Docs($"{who.Company}:api/trade/schemes").Where(s => (int?)s["productId"] == id).Select(s => s.Deserialize<SchemeDto>(json)!).ToList(),
        }, req.Method == "PUT" ? "Saved." : "Success");
    }
});

app.MapGet("api/trade/parts", (HttpRequest req, string? number) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var term = (number ?? "").Trim();
    lock (gate)
        return Ok(Docs($"{who.Company}:api/trade/cross-refs").Where(r => $"{r["refNo"]}".Contains(term, StringComparison.OrdinalIgnoreCase))
            .Select(r => CrossRef(who.Company, r))
            .Concat(Docs($"{who.Company}:api/commercialmasters/products").Where(p => $"{p["productCode"]} {p["productName"]}".Contains(term, StringComparison.OrdinalIgnoreCase))
                .Select(p => new CrossRefDto
                {
                    Id = (int)p["id"]!, ProductId = (int)p["id"]!, ProductName = (string?)p["productName"] ?? "", RefNo = (string?)p["productCode"] ?? "",
                    Stock = Stock(who.Company, (int)p["id"]!),
                })).ToList());
});

// ---- party rates (/trade/rates): a customer's price list and agent kept on the customer, its own
// rates (one per product) ----
app.MapMethods("api/trade/customers/{id:int}/pricing", ["GET", "PUT"], async (HttpRequest req, int id) =>
{
    var b = await Body(req);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Record(who.Company, "api/customer", id) is not { } c) return Fail(404, "Customer not found.");
        if (req.Method == "PUT") { c["priceListId"] = b?["priceListId"]?.DeepClone(); c["agentId"] = b?["agentId"]?.DeepClone(); }
        return Ok(new CustomerPricingDto
        {
            CustomerId = id, CustomerName = PartyName(c) ?? "", PriceListId = (int?)c["priceListId"], AgentId = (int?)c["agentId"],
            PriceLists = Docs($"{who.Company}:api/commercialmasters/price-lists").Select(l => new NamedId { Id = (int)l["id"]!, Name = (string?)l["priceListName"] ?? "" }).ToList(),
            Agents = Docs($"{who.Company}:api/trade/agents").Where(a => a["isActive"] is null || Flag(a, "isActive"))
                .Select(a => new NamedId { Id = (int)a["id"]!, Name = (string?)a["name"] ?? "" }).ToList(),
            Rates = Docs($"{who.Company}:api/trade/party-rates").Where(r => (int?)r["customerId"] == id).Select(r => new PartyRateDto
            {
                Id = (int)r["id"]!, ProductId = (int?)r["productId"] ?? 0, ProductName = ProductName(who.Company, r["productId"]) ?? "", Rate = Amount(r["rate"]),
                NormalRate = (decimal?)Docs($"{who.Company}:api/products/{r["productId"]}/prices").LastOrDefault()?["sellingPrice"],
            }).ToList(),
        }, req.Method == "PUT" ? "Saved." : "Success");
    }
});

app.MapPost("api/trade/party-rates", async (HttpRequest req) =>
{
    var b = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var rates = Docs($"{who.Company}:api/trade/party-rates");
        rates.RemoveAll(r => (int?)r["customerId"] == (int?)b["customerId"] && (int?)r["productId"] == (int?)b["productId"]);
        b["id"] = ++lastId;
        rates.Add(b);
        return Ok(true);
    }
});

// A customer's own rate of a product, as an order picks it up.
app.MapGet("api/trade/rates", (HttpRequest req, int customerId, int? productId) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(Docs($"{who.Company}:api/trade/party-rates").Where(r => (int?)r["customerId"] == customerId && (productId is null || (int?)r["productId"] == productId))
            .Select(r => new RateDto { ProductId = (int?)r["productId"] ?? 0, Rate = Amount(r["rate"]), Source = "Party rate" }).ToList());
});

// ---- agents and commission (/trade/agents): a save with an id changes that agent. An agent's
// invoices are those linked to it, else those of the customers it is set on in Party rates; what is
// due is the commission earned less the payments recorded ----
List<CommissionLineDto> Commissions(int company, JsonObject agent) =>
    Docs($"{company}:api/sales/invoices").Where(d => (string?)d["documentStatus"] != "Cancelled"
            && (d.ContainsKey("agentId") ? (int?)d["agentId"] : (int?)Record(company, "api/customer", d["customerId"])?["agentId"]) == (int)agent["id"]!)
        .Select(d =>
        {
            var total = Amount(d["grandTotal"]);
            var line = new CommissionLineDto
            {
                SalesInvoiceId = (int)d["id"]!, DocumentNo = (string?)d["documentNo"] ?? "", DocumentDate = Day(d["documentDate"]), CustomerName = (string?)d["customerName"] ?? "",
                Taxable = Amount(d["taxableAmount"] ?? d["grandTotal"]), Percent = Amount(d["commissionPct"] ?? agent["commissionPct"]),
                Collected = total > 0 ? Math.Min(1, Amount(d["paidAmount"]) / total) : 0,
            };
            line.Commission = Math.Round(line.Taxable * line.Percent / 100, 2);
            line.Earned = (string?)agent["payableOn"] == "Collection" ? Math.Round(line.Commission * line.Collected, 2) : line.Commission;
            return line;
        }).ToList();

List<CommissionPaymentDto> CommissionPayments(int company, int agentId) =>
    Docs($"{company}:api/trade/commission-payments").Where(p => (int?)p["agentId"] == agentId).Select(p => p.Deserialize<CommissionPaymentDto>(json)!).ToList();

AgentDto Agent(int company, JsonObject a)
{
    var dto = a.Deserialize<AgentDto>(json)!;
    dto.Balance = Commissions(company, a).Sum(l => l.Earned) - CommissionPayments(company, dto.Id).Sum(p => p.Amount);
    return dto;
}

app.MapMethods("api/trade/agents", ["GET", "POST"], async (HttpRequest req) =>
{
    var b = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var agents = Docs($"{who.Company}:api/trade/agents");
        if (req.Method == "GET") return Ok(agents.Select(a => Agent(who.Company, a)).ToList());
        if (agents.FirstOrDefault(a => (int)a["id"]! == (int?)b["id"]) is { } agent)
            foreach (var (name, value) in b) agent[name] = value?.DeepClone();
        else
        {
            b["id"] = ++lastId;
            agents.Add(agent = b);
        }
        return Ok(Agent(who.Company, agent), "Saved.");
    }
});

app.MapGet("api/trade/agents/{id:int}/statement", (HttpRequest req, int id, DateOnly from, DateOnly to) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Record(who.Company, "api/trade/agents", id) is not { } a) return Fail(404, "Agent not found.");
        var lines = Commissions(who.Company, a).Where(l => l.DocumentDate >= from && l.DocumentDate <= to).ToList();
        var payments = CommissionPayments(who.Company, id).Where(p => p.PaidOn >= from && p.PaidOn <= to).ToList();
        return Ok(new CommissionStatementDto
        {
            Agent = Agent(who.Company, a), From = from, To = to, Lines = lines, Payments = payments,
            Commission = lines.Sum(l => l.Commission), Earned = lines.Sum(l => l.Earned), Paid = payments.Sum(p => p.Amount),
        });
    }
});

// Linking an invoice to an agent (or to nobody) takes a sales invoice that exists.
app.MapPost("api/trade/invoice-agent", async (HttpRequest req) =>
{
    var b = (await Body(req))?.Deserialize<InvoiceAgentRequest>(json) ?? new InvoiceAgentRequest();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Docs($"{who.Company}:api/sales/invoices").FirstOrDefault(d => b.DocumentNo.Trim().Equals((string?)d["documentNo"], StringComparison.OrdinalIgnoreCase)) is not { } invoice)
            return Reply(404, false, $"There is no sales invoice {b.DocumentNo.Trim()}.", false);   // the page reads a bool
        invoice["agentId"] = b.AgentId;
        invoice["commissionPct"] = b.CommissionPct;
        return Ok(true);
    }
});

// ---- units and packs (/trade/units): a pack saved is named by its product ----
app.MapPost("api/pos/packs", async (HttpRequest req) =>
{
    var pack = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        pack["id"] = ++lastId;
        pack["productName"] = ProductName(who.Company, pack["productId"]);
        Docs($"{who.Company}:api/pos/packs").Add(pack);
        return Ok(pack, "Pack saved.");
    }
});

// ---- field orders (/trade/order): filed as a sales order for the office to confirm, each line at the
// customer's own rate, else the product's selling price, less the customer's discount; the same
// request sent again answers the order already made. The salesman's recent ones are listed ----
FieldOrderResult FieldOrder(JsonObject o) => new()
{
    SalesOrderId = (int)o["id"]!, DocumentNo = (string?)o["documentNo"] ?? "", DocumentDate = Day(o["documentDate"]), CustomerName = (string?)o["customerName"] ?? "",
    GrandTotal = Amount(o["grandTotal"]), Status = (string?)o["documentStatus"] ?? "",
    Lines = (o["lines"] as JsonArray ?? []).OfType<JsonObject>().Select(l => new FieldOrderLineResult
    {
        ProductName = (string?)l["productName"] ?? "", Quantity = Amount(l["quantity"]), Rate = Amount(l["rate"]),
        Discount = Amount(l["discountAmount"]), Tax = Amount(l["totalTaxAmount"]), Net = Amount(l["netAmount"]),
    }).ToList(),
};

app.MapMethods("api/trade/field-orders", ["GET", "POST"], async (HttpRequest req) =>
{
    var b = (await Body(req))?.Deserialize<FieldOrderRequest>(json) ?? new FieldOrderRequest();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var orders = Docs($"{who.Company}:api/sales/orders").Where(o => (string?)o["source"] == "FieldOrder" && (string?)o["createdBy"] == who.User.Username).ToList();
        if (req.Method == "GET") return Ok(orders.AsEnumerable().Reverse().Take(10).Select(FieldOrder).ToList());
        if (b.ClientRequestId != "" && orders.FirstOrDefault(o => (string?)o["clientRequestId"] == b.ClientRequestId) is { } again)
            return Ok(FieldOrder(again), "Order already saved.");
        if (Record(who.Company, "api/customer", b.CustomerId) is not { } c) return Fail(400, "Choose the customer first.");
        if (b.Lines.Count == 0) return Fail(400, "The order has no items.");
        var order = FileOrder(who.Company, false, c, b.Lines.Select(l => (l.ProductId, l.Quantity,
            Docs($"{who.Company}:api/trade/party-rates").LastOrDefault(r => (int?)r["customerId"] == b.CustomerId && (int?)r["productId"] == l.ProductId)?["rate"] is { } own
                ? Amount(own) : Amount(Docs($"{who.Company}:api/products/{l.ProductId}/prices").LastOrDefault()?["sellingPrice"]),
            Amount(c["defaultDiscountPct"]))));
        order["source"] = "FieldOrder";
        order["createdBy"] = who.User.Username;
        order["clientRequestId"] = b.ClientRequestId;
        order["notes"] = b.Notes;
        return Ok(FieldOrder(order), "Order saved.");
    }
});

// ---- lots, serials and variants (/trade/lots): a lot is a posted purchase bill line with a batch or
// serial number (its expiry from the Batch / Serial master), less what posted sales invoices sold of
// that product and number; variant stock counts the posted lines where a variant was chosen ----
bool SameLot(JsonObject line, int productId, string? batch, string? serial) => (int?)line["productId"] == productId
    && (batch is { Length: > 0 } && batch.Equals((string?)line["batchNo"], StringComparison.OrdinalIgnoreCase)
        || serial is { Length: > 0 } && serial.Equals((string?)line["serialNo"], StringComparison.OrdinalIgnoreCase));

List<LotRowDto> Lots(int company)
{
    var sold = PostedLines(company, "sales");
    return PostedLines(company, "purchase").Where(x => $"{x.Line["batchNo"]}{x.Line["serialNo"]}".Trim() != "")
        .GroupBy(x => ((int?)x.Line["productId"] ?? 0, (string?)x.Line["batchNo"], (string?)x.Line["serialNo"]))
        .Select(g => new LotRowDto
        {
            Id = (int?)g.First().Line["id"] ?? (int)g.First().Doc["id"]!, ProductId = g.Key.Item1, ProductName = ProductName(company, g.Key.Item1) ?? "",
            BatchNo = g.Key.Item2, SerialNo = g.Key.Item3,
            ExpiryDate = Docs($"{company}:api/inventory/batch-serial-trackings").Where(t => SameLot(t, g.Key.Item1, g.Key.Item2, g.Key.Item3))
                .Select(t => t["expiryDate"] is JsonValue e ? Day(e) : (DateOnly?)null).FirstOrDefault(),
            Quantity = g.Sum(x => Amount(x.Line["quantity"])) - sold.Where(x => SameLot(x.Line, g.Key.Item1, g.Key.Item2, g.Key.Item3)).Sum(x => Amount(x.Line["quantity"])),
            Warehouse = (string?)Record(company, "api/commercialmasters/warehouses", g.First().Line["warehouseId"])?["warehouseName"] ?? "",
        }).ToList();
}

app.MapGet("api/trade/lots", (HttpRequest req, string? search, int? expiringInDays) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var until = DateOnly.FromDateTime(DateTime.Today.AddDays(expiringInDays ?? 0));
    lock (gate)
        return Ok(Lots(who.Company).Where(l => l.Quantity > 0 && $"{l.ProductName} {l.BatchNo} {l.SerialNo}".Contains((search ?? "").Trim(), StringComparison.OrdinalIgnoreCase)
            && (expiringInDays is null || l.ExpiryDate <= until)).OrderBy(l => l.ExpiryDate ?? DateOnly.MaxValue).ToList());
});

app.MapGet("api/trade/trace", (HttpRequest req, string? number) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var n = (number ?? "").Trim();
    lock (gate)
        return Ok(Lots(who.Company).Where(l => n != "" && (n.Equals(l.BatchNo, StringComparison.OrdinalIgnoreCase) || n.Equals(l.SerialNo, StringComparison.OrdinalIgnoreCase))).Select(lot =>
        {
            TraceMoveDto Move((JsonObject Doc, JsonObject Line) x, string type, int sign) => new()
            {
                Date = Day(x.Doc["documentDate"]), DocumentType = type, DocumentNo = (string?)x.Doc["documentNo"] ?? "",
                Party = (string?)x.Doc["partyName"] ?? (string?)x.Doc["vendorName"] ?? (string?)x.Doc["customerName"] ?? "", Quantity = sign * Amount(x.Line["quantity"]),
            };
            var moves = PostedLines(who.Company, "purchase").Where(x => SameLot(x.Line, lot.ProductId, lot.BatchNo, lot.SerialNo)).Select(x => Move(x, "Purchase bill", 1))
                .Concat(PostedLines(who.Company, "sales").Where(x => SameLot(x.Line, lot.ProductId, lot.BatchNo, lot.SerialNo)).Select(x => Move(x, "Sales invoice", -1)))
                .OrderBy(m => m.Date).ToList();
            var soldOn = moves.Where(m => m.Quantity < 0).Select(m => (DateOnly?)m.Date).FirstOrDefault();
            var months = (int?)Record(who.Company, "api/commercialmasters/products", lot.ProductId)?["warrantyMonths"];
            return new TraceDto { Lot = lot, Moves = moves, WarrantyMonths = months, SoldOn = soldOn, WarrantyUntil = soldOn?.AddMonths(months ?? 0) };
        }).ToList());
});

List<VariantStockDto> VariantStock(int company) =>
    PostedLines(company, "purchase").Select(x => (x.Line, In: true)).Concat(PostedLines(company, "sales").Select(x => (x.Line, In: false)))
        .Where(x => (int?)x.Line["productVariantId"] is > 0)
        .GroupBy(x => ((int?)x.Line["productId"] ?? 0, (int)x.Line["productVariantId"]!))
        .Select(g => new VariantStockDto
        {
            ProductId = g.Key.Item1, ProductName = ProductName(company, g.Key.Item1) ?? "", VariantId = g.Key.Item2,
            VariantName = (string?)Record(company, "api/commercialmasters/product-variants", g.Key.Item2)?["variantName"] ?? "",
            Bought = g.Where(x => x.In).Sum(x => Amount(x.Line["quantity"])), Sold = g.Where(x => !x.In).Sum(x => Amount(x.Line["quantity"])),
        }).ToList();

app.MapGet("api/trade/variant-stock", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(VariantStock(who.Company));
});

// ---- line options (a document line's "Unit, variant, lot" panel, and the GST slab a line takes): a
// product's packs, its active variants with their stock, the lots and serials in stock (in the line's
// warehouse where the lot names one), its warranty, its scheme in force today, its GST slab and its
// default tax code, each code with its rate ----
app.MapGet("api/trade/line-options", (HttpRequest req, int productId, int? warehouseId) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var today = DateOnly.FromDateTime(DateTime.Today);
    lock (gate)
    {
        if (Record(who.Company, "api/commercialmasters/products", productId) is not { } p) return Fail(404, "Product not found.");
        var warehouse = (string?)Record(who.Company, "api/commercialmasters/warehouses", warehouseId)?["warehouseName"];
        var lots = Lots(who.Company).Where(l => l.ProductId == productId && l.Quantity > 0 && (warehouse is null || l.Warehouse is "" || l.Warehouse == warehouse))
            .OrderBy(l => l.ExpiryDate ?? DateOnly.MaxValue).ToList();
        var stock = VariantStock(who.Company);
        var scheme = Docs($"{who.Company}:api/trade/schemes").Select(s => s.Deserialize<SchemeDto>(json)!)
            .LastOrDefault(s => s.ProductId == productId && s.BuyQty > 0 && (s.FromDate is null || s.FromDate <= today) && (s.ToDate is null || s.ToDate >= today));
        int? above = (int?)p["gstAboveTaxCodeId"], tax = (int?)p["defaultTaxCodeId"];
        return Ok(new LineOptionsDto
        {
            ProductId = productId, ProductName = (string?)p["productName"] ?? "", Unit = (string?)p["uomName"] ?? "",
            Packs = Docs($"{who.Company}:api/pos/packs").Where(k => (int?)k["productId"] == productId).Select(k => new PackChoice
            {
                Id = (int)k["id"]!, Name = (string?)k["packName"] ?? "", Factor = Amount(k["factor"]), Price = Amount(k["sellingPrice"]), Barcode = (string?)k["barcode"],
            }).ToList(),
            Variants = Docs($"{who.Company}:api/commercialmasters/product-variants").Where(v => (int?)v["productId"] == productId && (v["isActive"] is null || Flag(v, "isActive")))
                .Select(v => new VariantChoice
                {
                    Id = (int)v["id"]!, Name = (string?)v["variantName"] ?? "", AdditionalPrice = (decimal?)v["additionalPrice"],
                    Stock = stock.Where(s => s.VariantId == (int)v["id"]!).Sum(s => s.Stock),
                }).ToList(),
            Batches = lots.Where(l => l.BatchNo is { Length: > 0 }).Select(l => new BatchChoice { BatchNo = l.BatchNo, ExpiryDate = l.ExpiryDate, Quantity = l.Quantity }).ToList(),
            Serials = lots.Where(l => l.SerialNo is { Length: > 0 }).Select(l => l.SerialNo).ToList(),
            WarrantyMonths = (int?)p["warrantyMonths"], SchemeBuy = scheme?.BuyQty, SchemeFree = scheme?.FreeQty,
            GstSlabPrice = (decimal?)p["gstSlabPrice"], GstAboveTaxCodeId = above, GstAbovePercent = above is null ? null : TaxRate(who.Company, above),
            DefaultTaxCodeId = tax, DefaultTaxPercent = tax is null ? null : TaxRate(who.Company, tax),
        });
    }
});

// ---- the update server: the files in downloads/ (latest.json is the manifest the app checks) ----
app.MapGet("downloads/{name}", (string name) =>
{
    var file = Path.Combine(app.Environment.ContentRootPath, "downloads", Path.GetFileName(name));
    return File.Exists(file) ? Results.File(file, name.EndsWith(".json") ? "application/json" : "application/octet-stream") : Results.NotFound();
});

// ---- POS counter ----
// The counters are "PosCounters" of appsettings.json; sessions and bills are kept per company. The
// catalogue is the product master (api/CommercialMasters/products with its latest active price row, the GST rate of its
// tax code); a bill is worked out from the catalogue with the model library's PosCart, as the app
// does it offline, and is filed as a sales invoice too. A bill sent again with the same
// ClientRequestId (the offline queue's retry) answers the bill already made.
var counterCfg = cfg.GetSection("PosCounters").Get<List<PosCounterDto>>() ?? [];
var sessions = new List<(int Company, PosSessionDto Session)>();
var bills = new List<(int Company, int SessionId, string? RequestId, PosBillResponse Bill)>();
var shiftEntries = new List<(int Company, int SessionId, string? RequestId, PosShiftEntryDto Entry)>();   // cash in / out, dues received

decimal TaxRate(int company, int? taxCodeId) => taxCodeId is { } t
    ? Docs($"{company}:api/taxmasters/tax-rates").LastOrDefault(r => (int?)r["taxCodeId"] == t)?["ratePercentage"]?.GetValue<decimal>() ?? 0
    : 0;

PosProductDto PosItem(int company, JsonObject p)
{
    var id = (int)p["id"]!;
    var price = Docs($"{company}:api/products/{id}/prices").LastOrDefault(r => r["isActive"] is null || Flag(r, "isActive"));
    return new PosProductDto
    {
        Id = id, Code = (string?)p["productCode"] is { Length: > 0 } c ? c : $"P{id}", Name = (string?)p["productName"] ?? "",
        Barcode = (string?)p["barcode"], Sku = (string?)p["sku"], CategoryId = (int?)p["categoryId"],
        Rate = price?["sellingPrice"]?.GetValue<decimal>(), Mrp = price?["mrp"]?.GetValue<decimal?>(),
        MinRate = price?["minSellingPrice"]?.GetValue<decimal?>(), MaxDiscountPct = p["maxDiscountPct"]?.GetValue<decimal?>(),
        TaxPercent = TaxRate(company, (int?)p["defaultTaxCodeId"]), StockTracked = Flag(p, "stockTracked"),
    };
}

List<PosProductDto> Catalogue(int company) =>
    Docs($"{company}:api/commercialmasters/products").Where(p => p["isActive"] is null || Flag(p, "isActive")).Select(p => PosItem(company, p)).ToList();

PosCustomerDto PosCustomer(JsonObject c) => new() { Id = (int)c["id"]!, Name = (string?)c["legalName"] ?? (string?)c["tradeName"] ?? "", Phone = (string?)c["phone"] };
var walkIn = new PosCustomerDto { Id = 0, Name = "Walk-in customer", IsWalkIn = true };

PosSessionSummaryDto Summary(int company, PosSessionDto s)
{
    var mine = bills.Where(b => b.Company == company && b.SessionId == s.Id).Select(b => b.Bill).ToList();
    var sold = mine.Where(b => b.Status != "Voided").ToList();
    var pays = sold.SelectMany(b => b.Payments).ToList();
    var cash = pays.Where(p => p.Mode == "Cash").Sum(p => p.Amount);
    var returned = mine.Sum(b => b.Status == "Voided" ? 0 : b.ReturnedAmount);
    var entries = shiftEntries.Where(e => e.Company == company && e.SessionId == s.Id).Select(e => e.Entry).ToList();
    decimal Total(string type, bool? inCash = null) => entries.Where(e => e.EntryType == type && (inCash is null || inCash == (e.Mode == "Cash"))).Sum(e => e.Amount);
    return new PosSessionSummaryDto
    {
        Session = s, BillCount = sold.Count, VoidCount = mine.Count - sold.Count, VoidAmount = mine.Where(b => b.Status == "Voided").Sum(b => b.GrandTotal),
        GrossSales = sold.Sum(b => b.SubTotal), DiscountTotal = sold.Sum(b => b.Discount), TaxableTotal = sold.Sum(b => b.Taxable),
        TaxTotal = sold.Sum(b => b.TotalTax), NetSales = sold.Sum(b => b.GrandTotal), FirstBillNo = mine.FirstOrDefault()?.BillNo,
        LastBillNo = mine.LastOrDefault()?.BillNo, OpeningCash = s.OpeningCash, CashSales = cash,
        ByMode = pays.GroupBy(p => p.Mode).Select(g => new PosPaymentModeTotal { Mode = g.Key, Count = g.Count(), Amount = g.Sum(p => p.Amount) }).ToList(),
        ReturnCount = mine.Count(b => b.ReturnedAmount > 0 && b.Status != "Voided"), ReturnAmount = returned, CashRefunds = returned,
        DueCash = Total("Due", true), DueOther = Total("Due", false), CashIn = Total("CashIn"), CashOut = Total("CashOut"),
        Entries = entries.Select(e => new PosShiftLine { EntryType = e.EntryType, Mode = e.Mode, Amount = e.Amount, Description = e.Description }).ToList(),
        ExpectedCash = s.OpeningCash + cash - returned + Total("Due", true) + Total("CashIn") - Total("CashOut"),
    };
}

app.MapGet("api/pos/counters", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(counterCfg.Select(c => c with { HasOpenSession = sessions.Any(s => s.Company == who.Company && s.Session.CounterId == c.Id && s.Session.ClosedOn is null) }));
});

PosSessionDto? OpenSession(int company, User u) =>
    sessions.LastOrDefault(s => s.Company == company && s.Session.CashierUserId == u.Username && s.Session.ClosedOn is null).Session;

app.MapGet("api/pos/session/current", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(OpenSession(who.Company, who.User));
});

app.MapPost("api/pos/session/open", async (HttpRequest req) =>
{
    var b = (await Body(req))?.Deserialize<OpenPosSessionRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (counterCfg.FirstOrDefault(c => c.Id == b?.CounterId) is not { } c) return Fail(400, "Choose a counter.");
        if (sessions.Any(s => s.Company == who.Company && s.Session.CounterId == c.Id && s.Session.ClosedOn is null))
            return Fail(400, $"{c.CounterName} already has an open session.");
        var session = new PosSessionDto
        {
            Id = ++lastId, CounterId = c.Id, CounterCode = c.CounterCode, CounterName = c.CounterName, PricesIncludeTax = c.PricesIncludeTax,
            AllowNegativeStock = c.AllowNegativeStock, CanChangeRate = c.AllowRateChange, AllowQuickAdd = c.AllowQuickAdd, BillType = c.BillType,
            UpiId = cfg["PosUpi:UpiId"], UpiName = cfg["PosUpi:UpiName"], CashierUserId = who.User.Username, CashierName = who.User.FullName,
            Status = "Open", OpenedOn = DateTime.Now, OpeningCash = b!.OpeningCash,
        };
        sessions.Add((who.Company, session));
        return Ok(session, "Session opened.");
    }
});

app.MapMethods("api/pos/session/{id:int}/{step:regex(^(summary|close)$)}", ["GET", "POST"], async (HttpRequest req, int id, string step) =>
{
    var b = (await Body(req))?.Deserialize<ClosePosSessionRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var i = sessions.FindIndex(s => s.Company == who.Company && s.Session.Id == id);
        if (i < 0) return Fail(404, "Session not found.");
        var sum = Summary(who.Company, sessions[i].Session);
        if (step == "summary") return Ok(sum);
        if (sessions[i].Session.ClosedOn is not null) return Fail(400, "This session is closed.");
        var closed = sessions[i].Session with
        {
            Status = "Closed", ClosedOn = DateTime.Now, ExpectedCash = sum.ExpectedCash, CountedCash = b?.CountedCash,
            CashDifference = b?.CountedCash - sum.ExpectedCash, Notes = b?.Notes,
        };
        sessions[i] = (who.Company, closed);
        return Ok(sum with { Session = closed }, "Session closed.");
    }
});

app.MapGet("api/pos/products/{view:regex(^(catalog|lookup|tiles|tax-options)$)}", (HttpRequest req, string view) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var q = req.Query;
    lock (gate)
    {
        var all = Catalogue(who.Company);
        switch (view)
        {
            case "catalog":
                var size = int.TryParse(q["pageSize"], out var ps) ? Math.Max(1, ps) : 500;
                var page = int.TryParse(q["page"], out var pg) ? Math.Max(1, pg) : 1;
                var pages = (all.Count + size - 1) / size;
                return Ok(new
                {
                    data = all.Skip((page - 1) * size).Take(size), currentPage = page, pageSize = size,
                    totalCount = all.Count, totalPages = pages, hasPrevious = page > 1, hasNext = page < pages,
                });
            case "lookup":
                var term = $"{q["q"]}".Trim();
                return Ok(all.Where(p => $"{p.Name} {p.Code} {p.Barcode} {p.Sku}".Contains(term, StringComparison.OrdinalIgnoreCase))
                    .Take(int.TryParse(q["take"], out var t) ? t : 20));
            case "tiles":
                return Ok(new PosTilesResponse { Products = all.Take(int.TryParse(q["take"], out var n) ? n : 40).ToList() });
            default:
                return Ok(Docs($"{who.Company}:api/taxmasters/tax-codes")
                    .Select(c => new PosLookupItem { Id = (int)c["id"]!, Name = (string?)c["taxName"] ?? (string?)c["taxCode"] ?? "" }));
        }
    }
});

app.MapPost("api/pos/products/quick", async (HttpRequest req) =>
{
    var b = (await Body(req))?.Deserialize<PosQuickItemRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (string.IsNullOrWhiteSpace(b?.Name) || b.Rate <= 0) return Fail(400, "Give the item a name and a price.");
    lock (gate)
    {
        var p = new JsonObject
        {
            ["id"] = ++lastId, ["productName"] = b.Name.Trim(), ["barcode"] = b.Barcode, ["defaultTaxCodeId"] = b.TaxCodeId,
            ["isActive"] = true, ["stockTracked"] = false,
        };
        Docs($"{who.Company}:api/commercialmasters/products").Add(p);
        Docs($"{who.Company}:api/products/{lastId}/prices").Add(new JsonObject
            { ["id"] = ++lastId, ["sellingPrice"] = b.Rate, ["mrp"] = b.Mrp, ["isActive"] = true });
        return Ok(PosItem(who.Company, p), "Item added.");
    }
});

app.MapMethods("api/pos/customers/{view:regex(^(walkin|lookup|quick)$)}", ["GET", "POST"], async (HttpRequest req, string view) =>
{
    var b = (await Body(req))?.Deserialize<PosQuickCustomerRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var list = Docs($"{who.Company}:api/customer");
        if (view == "walkin") return Ok(walkIn);
        if (view == "lookup")
            return Ok(list.Select(PosCustomer).Where(c => $"{c.Name} {c.Phone}".Contains($"{req.Query["q"]}".Trim(), StringComparison.OrdinalIgnoreCase)).Take(20));
        if (string.IsNullOrWhiteSpace(b?.Name)) return Fail(400, "Give the customer a name.");
        var c = new JsonObject { ["id"] = ++lastId, ["legalName"] = b.Name.Trim(), ["phone"] = b.Phone, ["isActive"] = true };
        list.Add(c);
        return Ok(PosCustomer(c), "Customer added.");
    }
});

app.MapPost("api/pos/bills", async (HttpRequest req) =>
{
    var b = (await Body(req))?.Deserialize<CreatePosBillRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (b is null || b.Lines.Count == 0) return Fail(400, "The bill has no lines.");
    lock (gate)
    {
        if (b.ClientRequestId is { } rid && bills.FirstOrDefault(x => x.Company == who.Company && x.RequestId == rid).Bill is { } again)
            return Ok(again, "Bill already saved.");
        if (sessions.FirstOrDefault(s => s.Company == who.Company && s.Session.Id == b.SessionId).Session is not { } s)
            return Fail(400, "No open session for this counter.");
        if (s.ClosedOn is not null && !b.FromOfflineQueue) return Fail(400, "This session is closed. Open a new one.");
        var items = Catalogue(who.Company).ToDictionary(p => p.Id);
        var cart = new PosCart { BillType = s.BillType, PricesIncludeTax = s.PricesIncludeTax, BillDiscAmt = b.BillDiscountAmount ?? 0, BillDiscPct = b.BillDiscountPercent ?? 0 };
        foreach (var l in b.Lines)
        {
            if (!items.TryGetValue(l.ProductId ?? 0, out var item)) return Fail(400, $"Product {l.ProductId} is not in the catalogue.");
            var line = cart.Add(item, l.Quantity);
            line.RateOverride = l.Rate;
            line.DiscAmt = l.DiscountAmount ?? 0;
            line.DiscPct = l.DiscountPercent ?? 0;
        }
        var customer = Docs($"{who.Company}:api/customer").FirstOrDefault(c => (int)c["id"]! == b.CustomerId);
        cart.Customer = customer is null ? walkIn : PosCustomer(customer);
        var no = $"{s.CounterCode}-{bills.Count(x => x.Company == who.Company) + 1:D4}";
        var company = Docs(Companies).FirstOrDefault(c => (int)c["id"]! == who.Company);
        var bill = cart.BuildProvisional(no, s.CounterCode, s.CashierName, (string?)company?["companyName"] ?? "", s.PricesIncludeTax, b.Payments);
        // The sales invoice is filed posted, with the bill's lines and totals; what is on credit stays its balance.
        var invoice = new JsonObject
        {
            ["id"] = ++lastId, ["documentNo"] = no, ["documentDate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["customerId"] = b.CustomerId ?? 0,
            ["customerName"] = bill.CustomerName, ["partyName"] = bill.CustomerName, ["source"] = "POS", ["isIntraState"] = true,
            ["lines"] = PosLines(bill.Lines),
            ["subTotal"] = bill.SubTotal, ["discountAmount"] = bill.Discount, ["taxableAmount"] = bill.Taxable, ["totalCgst"] = bill.Cgst,
            ["totalSgst"] = bill.Sgst, ["totalIgst"] = bill.Igst, ["totalTaxAmount"] = bill.TotalTax, ["roundOff"] = bill.RoundOff,
            ["grandTotal"] = bill.GrandTotal, ["paidAmount"] = bill.PaidAmount, ["balanceAmount"] = bill.GrandTotal - bill.PaidAmount,
            ["postingStatus"] = "Posted", ["documentStatus"] = "Posted", ["workflowStatus"] = "Posted", ["approvalStatus"] = "NotRequired",
            ["status"] = "Posted", ["companyId"] = who.Company, ["isActive"] = true,
        };
        Settle(invoice);
        Docs($"{who.Company}:api/sales/invoices").Add(invoice);
        StockAction(invoice, "post");
        bill = bill with
        {
            PosBillId = ++lastId, SalesInvoiceId = (int)invoice["id"]!, Status = "Posted", CustomerId = b.CustomerId ?? 0,
            UpiId = s.UpiId, UpiName = s.UpiName, CompanyState = (string?)company?["state"],
        };
        bills.Add((who.Company, s.Id, b.ClientRequestId, bill));
        return Ok(bill, "Bill saved.");
    }
});

// A POS bill's (or return's) lines as the lines of the sales invoice (or credit note) filed for it, GST split into CGST and SGST.
JsonArray PosLines(IEnumerable<PosReceiptLine> lines) => new(lines.Select(l => (JsonNode)new JsonObject
{
    ["id"] = ++lastId, ["sortOrder"] = l.LineNo, ["productId"] = l.ProductId, ["productName"] = l.Name, ["quantity"] = l.Quantity,
    ["rate"] = l.Rate, ["grossAmount"] = l.Taxable + l.Discount, ["discountAmount"] = l.Discount, ["taxableAmount"] = l.Taxable,
    ["taxPercentage"] = l.TaxPercent, ["cgstAmount"] = Math.Round(l.Tax / 2, 2), ["sgstAmount"] = l.Tax - Math.Round(l.Tax / 2, 2),
    ["totalTaxAmount"] = l.Tax, ["netAmount"] = l.Net, ["isActive"] = true,
}).ToArray());

app.MapGet("api/pos/bills/{key}", (HttpRequest req, string key) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var mine = bills.Where(x => x.Company == who.Company).ToList();
        if (key == "recent")
            return Ok(mine.Where(x => !int.TryParse(req.Query["sessionId"], out var sid) || x.SessionId == sid).Reverse()
                .Take(int.TryParse(req.Query["take"], out var t) ? t : 20)
                .Select(x => new PosBillListItem { PosBillId = x.Bill.PosBillId, BillNo = x.Bill.BillNo, BillDate = x.Bill.BillDate,
                                                    CustomerName = x.Bill.CustomerName, GrandTotal = x.Bill.GrandTotal, Status = x.Bill.Status }));
        return mine.FirstOrDefault(x => $"{x.Bill.PosBillId}" == key).Bill is { } bill ? Ok(bill) : Fail(404, "Bill not found.");
    }
});

app.MapGet("api/pos/bills/by-no/{no}", (HttpRequest req, string no) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return bills.FirstOrDefault(x => x.Company == who.Company && x.Bill.BillNo.Equals(no.Trim(), StringComparison.OrdinalIgnoreCase)).Bill is { } bill
            ? Ok(bill) : Fail(404, $"No bill {no}.");
});

// A held bill is kept in the generic store (which lists, reads and deletes it) with when and by whom.
app.MapPost("api/pos/held", async (HttpRequest req) =>
{
    var held = await Body(req) as JsonObject ?? new JsonObject();
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        held["id"] = ++lastId;
        held["createdOn"] = DateTime.UtcNow;
        held["createdBy"] = who.User.FullName;
        Docs($"{who.Company}:api/pos/held").Add(held);
        return Ok(held, "Bill held.");
    }
});

// A return takes back the given quantities of the bill's lines at their net price, refunded in the mode asked,
// and is filed as a posted sales credit note against the bill's invoice; a void takes back the whole bill,
// refunds each payment in its own mode and cancels the invoice.
app.MapPost("api/pos/bills/{id:int}/{step:regex(^(return|void)$)}", async (HttpRequest req, int id, string step) =>
{
    var body = await Body(req);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var i = bills.FindIndex(x => x.Company == who.Company && x.Bill.PosBillId == id);
        if (i < 0) return Fail(404, "Bill not found.");
        var bill = bills[i].Bill;
        if (bill.Status == "Voided") return Fail(400, "This bill is void.");
        var isVoid = step == "void";
        if (isVoid && bill.ReturnedAmount > 0) return Fail(400, "Part of this bill was returned; return the rest instead.");
        var r = isVoid ? null : body?.Deserialize<CreatePosReturnRequest>(json);
        var wanted = isVoid ? bill.Lines.ToDictionary(l => l.LineNo, l => l.Quantity) : r!.Lines.Where(l => l.Quantity > 0).ToDictionary(l => l.LineNo, l => l.Quantity);
        var back = new List<PosReceiptLine>();
        foreach (var (lineNo, qty) in wanted)
        {
            if (bill.Lines.FirstOrDefault(l => l.LineNo == lineNo) is not { } l) return Fail(400, $"The bill has no line {lineNo}.");
            if (qty > l.Quantity - l.ReturnedQuantity) return Fail(400, $"Only {l.Quantity - l.ReturnedQuantity:0.###} of {l.Name} can be returned.");
            var part = qty / l.Quantity;
            back.Add(l with { Quantity = qty, Discount = Math.Round(l.Discount * part, 2), Taxable = Math.Round(l.Taxable * part, 2), Tax = Math.Round(l.Tax * part, 2), Net = Math.Round(l.Net * part, 2) });
        }
        if (back.Count == 0) return Fail(400, "Choose what comes back.");
        var amount = isVoid ? bill.GrandTotal : back.Sum(l => l.Net);
        var lines = bill.Lines.Select(l => l with { ReturnedQuantity = l.ReturnedQuantity + (wanted.TryGetValue(l.LineNo, out var q) ? q : 0) }).ToList();
        bill = bill with
        {
            Lines = lines, ReturnedAmount = bill.ReturnedAmount + (isVoid ? 0 : amount), VoidReason = isVoid ? (string?)body?["reason"] : bill.VoidReason,
            Status = isVoid ? "Voided" : lines.All(l => l.ReturnedQuantity >= l.Quantity) ? "Returned" : "PartReturned",
        };
        bills[i] = bills[i] with { Bill = bill };
        if (isVoid && Docs($"{who.Company}:api/sales/invoices").FirstOrDefault(x => (int)x["id"]! == bill.SalesInvoiceId) is { } voided)
            DocumentAction(voided, "cancel", null, who.Company);
        var refund = isVoid ? bill.PaidAmount : Math.Min(amount, bill.PaidAmount);
        var returnId = ++lastId;
        var returnNo = isVoid ? $"{bill.BillNo}-V" : $"{bill.BillNo}-R{returnId}";
        if (!isVoid && Record(who.Company, "api/sales/invoices", bill.SalesInvoiceId) is { } sold)
        {
            var taken = PosLines(back);
            decimal Sum(string field) => taken.Sum(l => Amount(l![field]));
            var note = new JsonObject
            {
                ["id"] = returnId, ["documentNo"] = returnNo, ["documentDate"] = DateTime.Today.ToString("yyyy-MM-dd"), ["customerId"] = sold["customerId"]?.DeepClone(),
                ["customerName"] = sold["customerName"]?.DeepClone(), ["partyName"] = sold["customerName"]?.DeepClone(), ["originalInvoiceId"] = bill.SalesInvoiceId,
                ["originalInvoiceNo"] = bill.BillNo, ["originalInvoiceDate"] = sold["documentDate"]?.DeepClone(), ["reason"] = (string?)body?["reason"] ?? "POS return",
                ["source"] = "POS", ["isIntraState"] = true, ["lines"] = taken, ["subTotal"] = Sum("grossAmount"), ["discountAmount"] = Sum("discountAmount"),
                ["taxableAmount"] = Sum("taxableAmount"), ["totalCgst"] = Sum("cgstAmount"), ["totalSgst"] = Sum("sgstAmount"), ["totalIgst"] = 0,
                ["totalTaxAmount"] = Sum("totalTaxAmount"), ["grandTotal"] = amount, ["paidAmount"] = refund, ["balanceAmount"] = amount - refund,
                ["postingStatus"] = "Posted", ["documentStatus"] = "Posted", ["workflowStatus"] = "Posted", ["approvalStatus"] = "NotRequired",
                ["companyId"] = who.Company, ["isActive"] = true,
            };
            Settle(note);
            Docs($"{who.Company}:api/sales/credit-notes").Add(note);
            StockAction(note, "post");
        }
        return Ok(new PosReturnResponse
        {
            ReturnId = returnId, ReturnNo = returnNo, PosBillId = id, BillNo = bill.BillNo,
            BillStatus = bill.Status, IsVoid = isVoid, Reason = (string?)body?["reason"], ReturnDate = DateTime.Now, CompanyName = bill.CompanyName ?? "",
            CounterCode = bill.CounterCode ?? "", CashierName = bill.CashierName, CustomerName = bill.CustomerName ?? "", Lines = back,
            Taxable = back.Sum(l => l.Taxable), Tax = back.Sum(l => l.Tax), Amount = amount, RefundAmount = refund,
            Refunds = isVoid
                ? bill.Payments.Where(p => p.Mode != "Credit").Select(p => new PosReturnRefundDto { Mode = p.Mode, Amount = p.Amount }).ToList()
                : [new PosReturnRefundDto { Mode = r!.RefundMode, Amount = refund }],
        }, isVoid ? "Bill voided." : "Return saved.");
    }
});

// ---- POS cash in / out and customer dues: the heads are the company's ledgers under income and expense
// groups; each entry (a ClientRequestId sent again answers the one made) is kept on the cashier's open
// session, which the shift summary counts. A customer's dues are its posted sales invoices with a balance;
// money received against them settles the oldest first ----
List<PosLookupItem> Heads(int company, string nature)
{
    var groups = Docs($"{company}:api/accounting/account-groups");
    string? Nature(int? id)   // a group without a nature of its own takes its parent's
    {
        for (var depth = 0; depth < 10; depth++)
        {
            if (groups.FirstOrDefault(g => (int)g["id"]! == id) is not { } group) return null;
            if ((string?)group["natureOfGroup"] is { Length: > 0 } n) return n;
            id = (int?)group["parentGroupId"];
        }
        return null;
    }
    return Docs($"{company}:api/accounting/ledgers")
        .Where(l => Nature((int?)l["accountGroupId"])?.StartsWith(nature, StringComparison.OrdinalIgnoreCase) == true)
        .Select(l => new PosLookupItem { Id = (int)l["id"]!, Name = (string?)l["accountName"] ?? "" }).ToList();
}

List<JsonObject> Dues(int company, int customerId) => Docs($"{company}:api/sales/invoices")
    .Where(i => (int?)i["customerId"] == customerId && (string?)i["postingStatus"] == "Posted" && (string?)i["documentStatus"] != "Cancelled"
                && Amount(i["balanceAmount"]) > 0)
    .OrderBy(i => (string?)i["documentDate"]).ThenBy(i => (int)i["id"]!).ToList();

PosShiftEntryDto? EntryAgain(int company, string? requestId) =>
    string.IsNullOrEmpty(requestId) ? null : shiftEntries.FirstOrDefault(e => e.Company == company && e.RequestId == requestId).Entry;

PosShiftEntryDto Keep(int company, PosSessionDto s, string? requestId, PosShiftEntryDto entry)
{
    var co = Docs(Companies).FirstOrDefault(c => (int)c["id"]! == company);
    entry = entry with
    {
        Id = ++lastId, CreatedOn = DateTime.Now, CompanyName = (string?)co?["companyName"], CompanyPhone = (string?)co?["phone"], CounterCode = s.CounterCode,
    };
    shiftEntries.Add((company, s.Id, requestId, entry));
    return entry;
}

app.MapGet("api/pos/cash/options", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
        return Ok(new PosCashOptions
        {
            ExpenseHeads = Heads(who.Company, "Expense"), IncomeHeads = Heads(who.Company, "Income"),
            HasBank = Docs($"{who.Company}:api/banking/bank-accounts").Count > 0 || Docs($"{who.Company}:api/accounting/ledgers").Any(l => Flag(l, "isBankAccount")),
        });
});

app.MapPost("api/pos/cash", async (HttpRequest req) =>
{
    var r = (await Body(req))?.Deserialize<PosCashRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (r is null || r.Amount <= 0) return Fail(400, "Type the amount.");
    lock (gate)
    {
        if (EntryAgain(who.Company, r.ClientRequestId) is { } again) return Ok(again, "Already saved.");
        if (OpenSession(who.Company, who.User) is not { } s) return Fail(400, "Open a session first.");
        var bank = r.Kind == "Bank";
        var head = Docs($"{who.Company}:api/accounting/ledgers").FirstOrDefault(l => (int)l["id"]! == r.HeadId);
        if (!bank && head is null) return Fail(400, r.Direction == "In" ? "Choose what it was received for." : "Choose what it was spent on.");
        var what = bank ? (r.Direction == "In" ? "Brought from bank" : "Deposited in bank") : (string?)head!["accountName"];
        return Ok(Keep(who.Company, s, r.ClientRequestId, new PosShiftEntryDto
        {
            EntryType = r.Direction == "In" ? "CashIn" : "CashOut", Kind = "Direct", Mode = bank ? "Bank" : "Cash", Amount = r.Amount,
            Description = string.IsNullOrWhiteSpace(r.Note) ? what : $"{what}: {r.Note.Trim()}",
        }), "Saved.");
    }
});

app.MapGet("api/pos/customers/{id:int}/dues", (HttpRequest req, int id) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        if (Docs($"{who.Company}:api/customer").FirstOrDefault(c => (int)c["id"]! == id) is not { } c) return Fail(404, "Customer not found.");
        var dues = Dues(who.Company, id);
        return Ok(new PosCustomerDuesDto
        {
            CustomerId = id, Name = PosCustomer(c).Name, Phone = (string?)c["phone"], Outstanding = dues.Sum(i => Amount(i["balanceAmount"])),
            CreditLimit = c["creditLimit"] is null ? null : Amount(c["creditLimit"]),
            Bills = dues.Select(i => new PosDueBill
            {
                SalesInvoiceId = (int)i["id"]!, DocumentNo = (string?)i["documentNo"] ?? "", Balance = Amount(i["balanceAmount"]),
                DocumentDate = DateTime.TryParse((string?)i["documentDate"], out var d) ? DateOnly.FromDateTime(d) : default,
            }).ToList(),
        });
    }
});

app.MapPost("api/pos/dues", async (HttpRequest req) =>
{
    var r = (await Body(req))?.Deserialize<PosDueRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (r is null || r.Amount <= 0) return Fail(400, "Type the amount received.");
    lock (gate)
    {
        if (EntryAgain(who.Company, r.ClientRequestId) is { } again) return Ok(again, "Already saved.");
        if (OpenSession(who.Company, who.User) is not { } s) return Fail(400, "Open a session first.");
        if (Docs($"{who.Company}:api/customer").FirstOrDefault(c => (int)c["id"]! == r.CustomerId) is not { } c) return Fail(404, "Customer not found.");
        var left = r.Amount;
        foreach (var inv in Dues(who.Company, r.CustomerId))
        {
            var pay = Math.Min(left, Amount(inv["balanceAmount"]));
            inv["paidAmount"] = Amount(inv["paidAmount"]) + pay;
            Settle(inv);
            if ((left -= pay) <= 0) break;
        }
        var name = PosCustomer(c).Name;
        return Ok(Keep(who.Company, s, r.ClientRequestId, new PosShiftEntryDto
        {
            EntryType = "Due", Kind = "S2", Mode = r.Mode, Amount = r.Amount, CustomerName = name, CustomerPhone = (string?)c["phone"],
            Description = $"Received from {name}" + (string.IsNullOrWhiteSpace(r.ReferenceNo) ? "" : $" ({r.ReferenceNo.Trim()})"),
            BalanceAfter = Dues(who.Company, r.CustomerId).Sum(i => Amount(i["balanceAmount"])),
        }), "Payment received.");
    }
});

// ---- document import: the file is read by the stand-in reader (DocumentReader.cs) against the
// stored parties and products; recalculate, create-missing and convert work from the edited draft ----
app.MapPost("api/DocumentImport/analyze", async (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (!paid) return Fail(403, "Document import is not part of your plan.");
    var form = await req.ReadFormAsync();
    var draft = new ImportDraft { DocumentType = $"{form["documentType"]}", ProviderUsed = "text" };
    string? text;
    try
    {
        using var file = new MemoryStream();
        if (form.Files["file"] is { } f) await f.CopyToAsync(file);
        text = form.Files["file"] is { } picked ? DocumentReader.Text(file.ToArray(), picked.FileName, picked.ContentType) : null;
    }
    catch (Exception e) { return Fail(400, "The file could not be read: " + e.Message); }
    if (string.IsNullOrWhiteSpace(text))
    {
        draft.ReadMode = "Image";
        draft.Issues.Add(new("Warning", "file", "This file has no text to read (an image or a scan): choose a PDF with text, or enter the document by hand."));
        return Ok(draft);
    }
    lock (gate)
    {
        DocumentReader.Read(text, draft, Docs(ImportParties(who.Company, draft)), Docs($"{who.Company}:api/commercialmasters/products"), CompanyGstin(who.Company));
        return Ok(WorkDraft(draft, who.Company));
    }
});

app.MapPost("api/DocumentImport/recalculate", async (HttpRequest req) =>
{
    var draft = (await Body(req))?.Deserialize<ImportDraft>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (draft is null) return Fail(400, "No draft was sent.");
    lock (gate) return Ok(WorkDraft(draft, who.Company));
});

// The missing party (named as asked, else as read) and products (named as their lines) are added
// to the masters, and the draft is matched again.
app.MapPost("api/DocumentImport/create-missing", async (HttpRequest req) =>
{
    var ask = (await Body(req))?.Deserialize<CreateMissingRequest>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (ask?.Draft is not { } d) return Fail(400, "No draft was sent.");
    var created = new List<string>();
    lock (gate)
    {
        var name = (ask.PartyName ?? d.DetectedPartyName)?.Trim();
        if (ask.CreateParty && !(d.PartyId > 0) && !string.IsNullOrEmpty(name))
        {
            Docs(ImportParties(who.Company, d)).Add(new JsonObject { ["id"] = d.PartyId = ++lastId, ["legalName"] = name, ["gstin"] = d.DetectedPartyGstin, ["isActive"] = true });
            d.PartyMatchedBy = "Created";
            created.Add(name);
        }
        foreach (var (l, i) in d.Lines.Select((l, i) => (l, i)))
            if (ask.CreateProducts && !(l.ProductId > 0) && (ask.OnlyLines?.Contains(i) ?? true) && (l.Description ?? l.ItemCode) is { Length: > 0 } product)
            {
                Docs($"{who.Company}:api/commercialmasters/products").Add(new JsonObject { ["id"] = l.ProductId = ++lastId, ["productName"] = product, ["productCode"] = l.ItemCode, ["isActive"] = true });
                l.MatchStatus = "Created";
                created.Add(product);
            }
        return Ok(new CreateMissingResult { Draft = WorkDraft(d, who.Company), Created = created });
    }
});

// The draft becomes the document of its type, numbered in the app's series; a vendor quote keeps its
// RFQ, each line tied to the RFQ line of its product.
app.MapPost("api/DocumentImport/convert", async (HttpRequest req) =>
{
    var d = (await Body(req))?.Deserialize<ImportDraft>(json);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    if (d is null) return Fail(400, "No draft was sent.");
    (string Path, string Series, string Prefix)? kind = d.DocumentType switch
    {
        ImportDocumentTypes.PurchaseQuotation => ("api/quotation", "api/quotation/next-no", "VQ"),
        ImportDocumentTypes.PurchaseOrder => ("api/purchase/orders", "api/purchase/next-doc-no", "PO"),
        ImportDocumentTypes.PurchaseInvoice => ("api/purchase/invoices", "api/purchase/next-doc-no", "PINV"),
        ImportDocumentTypes.PurchaseCreditNote => ("api/purchase/credit-notes", "api/purchase/next-doc-no", "PCN"),
        ImportDocumentTypes.PurchaseDebitNote => ("api/purchase/debit-notes", "api/purchase/next-doc-no", "PDN"),
        ImportDocumentTypes.SalesOrder => ("api/sales/orders", "api/sales/next-doc-no", "SO"),
        ImportDocumentTypes.SalesInvoice => ("api/sales/invoices", "api/sales/next-doc-no", "INV"),
        ImportDocumentTypes.SalesCreditNote => ("api/sales/credit-notes", "api/sales/next-doc-no", "SCN"),
        ImportDocumentTypes.SalesDebitNote => ("api/sales/debit-notes", "api/sales/next-doc-no", "SDN"),
        _ => null,
    };
    if (kind is not { } k) return Fail(400, "Choose the kind of document to create.");
    lock (gate)
    {
        WorkDraft(d, who.Company);
        if (!(d.PartyId > 0) || d.Lines.Count == 0 || d.Lines.Any(l => !(l.ProductId > 0)) || d.Issues.Any(i => i.Severity == "Error"))
            return Fail(400, "Match the party and every item first.");
        var purchase = ImportDocumentTypes.IsPurchase(d.DocumentType);
        var rfqLines = Docs($"{who.Company}:api/rfq").FirstOrDefault(r => (int)r["id"]! == d.RfqId)?["lines"] as JsonArray ?? [];
        var doc = new JsonObject
        {
            ["id"] = ++lastId, ["documentNo"] = NextNo(who.Company, k.Series, k.Prefix), ["documentDate"] = $"{d.DocumentDate:yyyy-MM-dd}",
            [purchase ? "vendorId" : "customerId"] = d.PartyId, ["referenceNo"] = d.ExternalDocumentNo, ["referenceDate"] = d.ExternalDocumentDate?.ToString("yyyy-MM-dd"),
            ["isIntraState"] = d.IsIntraState, ["subTotal"] = d.SubTotal, ["discountAmount"] = d.DiscountAmount, ["taxableAmount"] = d.TaxableAmount,
            ["totalCgst"] = d.TotalCgst, ["totalSgst"] = d.TotalSgst, ["totalIgst"] = d.TotalIgst, ["totalTaxAmount"] = d.TotalCgst + d.TotalSgst + d.TotalIgst,
            ["roundOff"] = d.RoundOff, ["grandTotal"] = d.GrandTotal, ["notes"] = d.Notes, ["isActive"] = true,
            ["lines"] = new JsonArray(d.Lines.Select(l =>
            {
                var line = JsonSerializer.SerializeToNode(l, json)!.AsObject();
                line["id"] = ++lastId;
                line["grossAmount"] = l.Quantity * l.Rate;
                line["totalTaxAmount"] = l.CgstAmount + l.SgstAmount + l.IgstAmount;
                line["rfqLineId"] = rfqLines.FirstOrDefault(r => (int?)r?["productId"] == l.ProductId)?["id"]?.DeepClone();
                return (JsonNode)line;
            }).ToArray()),
        };
        if (d.DocumentType == ImportDocumentTypes.PurchaseQuotation) { doc["quotationType"] = "Purchase"; doc["rfqId"] = d.RfqId; }
        if (d.DocumentType == ImportDocumentTypes.PurchaseInvoice) { doc["vendorInvoiceNo"] = d.ExternalDocumentNo; doc["vendorInvoiceDate"] = doc["referenceDate"]?.DeepClone(); }
        NewDocument(doc, who.Company, $"{who.Company}:{k.Path}");
        Docs($"{who.Company}:{k.Path}").Add(doc);
        return Ok(new ConvertImportResult(d.DocumentType, (int)doc["id"]!, (string)doc["documentNo"]!), "Created.");
    }
});

// The parties a draft is matched against: vendors for a purchase document, else customers.
string ImportParties(int company, ImportDraft d) => $"{company}:api/{(ImportDocumentTypes.IsPurchase(d.DocumentType) ? "vendor" : "customer")}";
string? CompanyGstin(int company) => (string?)Docs(Companies).FirstOrDefault(c => (int)c["id"]! == company)?["gstin"];

// The draft with its party named from its id, its lines matched to the products and its totals worked out.
ImportDraft WorkDraft(ImportDraft d, int company)
{
    var party = Docs(ImportParties(company, d)).FirstOrDefault(p => (int)p["id"]! == d.PartyId);
    d.PartyId = (int?)party?["id"];
    d.PartyName = PartyName(party);
    d.PartyGstin = (string?)party?["gstin"];
    DocumentReader.Work(d, Docs($"{company}:api/commercialmasters/products"), CompanyGstin(company));
    return d;
}

// ---- reports, dashboard figures and insights data: worked out from the stored documents (Reports.cs);
// insights data keeps the counts read at its last refresh and says when the books have changed since ----
foreach (var path in Reports.Paths)
    app.MapGet("api/" + path, (HttpRequest req) =>
    {
        if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
        lock (gate)
            return Ok(Reports.Answer(path, p => At(who.Company, p), Docs(Companies).FirstOrDefault(c => (int)c["id"]! == who.Company), req.Query));
    });

app.MapMethods("api/bi/data/{step:regex(^(status|refresh)$)}", ["GET", "POST"], (HttpRequest req, string step) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    lock (gate)
    {
        var books = Reports.BiData(p => Docs($"{who.Company}:{p}"));
        if (step == "refresh") singles[$"{who.Company}:api/bi/data"] = JsonSerializer.SerializeToNode(books with { LastRefreshedUtc = DateTime.UtcNow }, json);
        var copied = singles.GetValueOrDefault($"{who.Company}:api/bi/data")?.Deserialize<GalvoTro.Accounting.Model.DTOs.Intelligence.BiDataStatus>(json);
        return Ok(copied is null ? new() { BooksChangedSince = books.LiveRows > 0 } : copied with { BooksChangedSince = !copied.Kinds.SequenceEqual(books.Kinds) });
    }
});

// ---- the work cycles (Work Center, dashboard "waiting", hub badges, month-end close): what waits at each
// step, counted from the stored documents, with the route of its list ----
app.MapGet("api/Dashboard/cycles", (HttpRequest req) =>
{
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    bool Open(JsonObject d) => (string?)d["documentStatus"] != "Cancelled";
    bool Posted(JsonObject d) => (string?)d["postingStatus"] == "Posted";
    bool Quote(JsonObject d, string side, params string[] status) => (string?)d["quotationType"] == side && status.Contains((string?)d["status"]);
    bool Unallocated(JsonObject d, string direction) => (string?)d["paymentDirection"] == direction && Amount(d["amount"]) - Amount(d["allocatedAmount"]) > 0;
    CycleStep Step(string key, string title, string hint, string path, string route, Func<JsonObject, bool> waits, bool amount = false)
    {
        var docs = Docs($"{who.Company}:{path}").Where(d => Open(d) && waits(d)).ToList();
        return new CycleStep
        {
            Key = key, Title = title, Hint = hint, Route = route, Count = docs.Count, Amount = amount ? docs.Sum(d => Amount(d["balanceAmount"])) : null,
            ShouldBeZero = key.StartsWith("m-"),   // a month-end check is clear at zero
        };
    }
    lock (gate)
        return Ok(new CyclesResponse
        {
            Cycles =
            [
                new Cycle { Key = "order-to-cash", Title = "Order to cash", Steps =
                [
                    Step("quote", "Quotations to follow up", "Sent, not yet answered", "api/quotation", "/sales/quotations", d => Quote(d, "Sales", "Sent")),
                    Step("accepted", "Accepted quotations", "Not yet made into orders", "api/quotation", "/sales/quotations", d => Quote(d, "Sales", "Accepted")),
                    Step("order", "Orders to deliver and bill", "Confirmed sales orders", "api/sales/orders", "/sales/orders", d => (string?)d["documentStatus"] == "Confirmed"),
                    Step("invoice", "Invoices to post", "Sales invoices not yet posted", "api/sales/invoices", "/sales/invoices", d => !Posted(d)),
                    Step("collect", "Money to collect", "Posted invoices with a balance", "api/sales/invoices", "/customer-receipts", d => Posted(d) && Amount(d["balanceAmount"]) > 0, true),
                    Step("allocate", "Receipts to match", "Receipts with an amount not matched to invoices", "api/payments", "/payments", d => Unallocated(d, "Inward")),
                ] },
                new Cycle { Key = "procure-to-pay", Title = "Procure to pay", Steps =
                [
                    Step("rfq", "Vendor enquiries", "RFQs not yet awarded", "api/rfq", "/purchases/rfqs", d => (string?)d["status"] is "Draft" or "Open"),
                    Step("compare", "Vendor quotes to decide", "Received, not yet accepted or rejected", "api/quotation", "/purchases/quotations", d => Quote(d, "Purchase", "Received")),
                    Step("po", "Goods to receive", "Confirmed purchase orders", "api/purchase/orders", "/purchases/orders", d => (string?)d["documentStatus"] == "Confirmed"),
                    Step("bill", "Bills to post", "Purchase bills not yet posted", "api/purchase/invoices", "/purchases/invoices", d => !Posted(d)),
                    Step("pay", "Bills to pay", "Posted bills with a balance", "api/purchase/invoices", "/vendor-payments", d => Posted(d) && Amount(d["balanceAmount"]) > 0, true),
                    Step("allocate", "Payments to match", "Payments with an amount not matched to bills", "api/payments", "/payments", d => Unallocated(d, "Outward")),
                ] },
                new Cycle { Key = "month-end", Title = "Month-end close", Steps =
                [
                    Step("m-sales", "Sales to post", "Sales invoices not yet posted", "api/sales/invoices", "/sales/invoices", d => !Posted(d)),
                    Step("m-bills", "Bills to post", "Purchase bills not yet posted", "api/purchase/invoices", "/purchases/invoices", d => !Posted(d)),
                    Step("m-pay", "Money to post", "Receipts and payments not yet posted", "api/payments", "/payments", d => !Posted(d)),
                    Step("m-vch", "Vouchers to post", "Vouchers not yet posted", "api/vouchers", "/vouchers", d => !Posted(d)),
                    Step("m-bank", "Bank entries to match", "Bank transactions not reconciled", "api/banking/bank-transactions", "/banking/reconciliation", d => !Flag(d, "isReconciled")),
                ] },
            ],
        });
});

// ---- the generic store ----
app.Map("{**path}", async (HttpRequest req, string? path) =>
{
    var body = await Body(req);
    if (Caller(req) is not { } who) return Fail(401, "Please sign in.");
    var p = (path ?? "").Trim('/').ToLowerInvariant();
    var q = req.Query;
    var scope = p.StartsWith("api/organization/") ? 0 : who.Company;
    lock (gate)
    {
        if (p.EndsWith("/next-doc-no") || p.EndsWith("/next-no"))
        {
            var prefix = $"{q["prefix"]}{(string?)seeds["SeriesPrefixes"]![$"{q["type"]}"] ?? q["type"]}";
            return Ok(NextNo(scope, p, prefix));
        }

        var seg = p.Split('/');
        var k = Array.FindLastIndex(seg, s => int.TryParse(s, out _));
        var rest = k < 0 ? "" : string.Join('/', seg[(k + 1)..]);
        var doc = k < 0 ? null : Docs($"{scope}:{string.Join('/', seg[..k])}").FirstOrDefault(d => (int)d["id"]! == int.Parse(seg[k]));
        if (seg[^1] == "pdf")
        {
            var company = (string?)Docs(Companies).FirstOrDefault(c => (int)c["id"]! == scope)?["companyName"];
            return (rest == "pdf" ? doc : body as JsonObject) is not { } src ? Fail(404, "Not found.")
                : Results.File(k < 0 && src["title"] is JsonValue ? ReportPdf(src, company) : Pdf(src, q["paper"], k < 0 ? null : string.Join(' ', seg[1..k]), company), "application/pdf");
        }

        var paging = reserved.Take(4).Any(q.ContainsKey);
        var list = k < 0 ? p
            : rest == "lines/all" || !rest.Contains('/') && rest.EndsWith('s') && !rest.EndsWith("us") ? p.Replace("/lines/all", "/lines")
            : req.Method == "GET" && !paging && plainList.IsMatch(p) ? p : null;
        if (list is not null)
        {
            var key = $"{scope}:{list}";
            switch (req.Method)
            {
                case "GET" when singles.TryGetValue(key, out var single): return Ok(single);
                // A child list not kept on its own is the array of that name on the document.
                case "GET" when Docs(key).Count == 0 && (doc?[list[(list.LastIndexOf('/') + 1)..]]) is JsonArray own:
                    return Listing(own.OfType<JsonObject>().ToList(), q, paging || !plainList.IsMatch(p));
                case "GET": return Listing(Docs(key), q, paging || !plainList.IsMatch(p));
                case "PUT": singles[key] = body?.DeepClone(); return Ok(body);
                case "POST":
                    var created = body as JsonObject ?? new JsonObject();
                    created["id"] = ++lastId;
                    created["isActive"] ??= true; // the server's default for a new record
                    // A product saved with its code left blank gets the next one.
                    if (list == "api/commercialmasters/products" && string.IsNullOrWhiteSpace((string?)created["productCode"]))
                        created["productCode"] = NextNo(scope, $"{list}/code", "PRD", "productCode");
                    NewDocument(created, scope, key);
                    Refs(created, scope, key);
                    Docs(key).Add(created);
                    // A product's opening stock stands in the first warehouse's balance from the start.
                    if (list == "api/commercialmasters/products" && Amount(created["openingStock"]) != 0) StockBalance(scope, (int)created["id"]!, null);
                    // The company's first warehouse takes the balances kept before it had one.
                    if (list == "api/commercialmasters/warehouses" && Docs(key).Count == 1)
                        foreach (var kept in Docs($"{scope}:api/inventory/stock-balances").Where(b => b["warehouseId"] is null).ToList()) StockBalance(scope, (int)kept["productId"]!, null);
                    return boolReplies.Contains(list) ? Ok(true) : idReplies.Contains(list) ? Ok(lastId) : Ok(created, "Created.");
                default: return Fail(405, "Not allowed here.");
            }
        }

        if (doc is null) return Fail(404, "Not found.");
        switch (req.Method)
        {
            case "GET": return Ok(doc);
            case "DELETE" when rest == "":
                Docs($"{scope}:{string.Join('/', seg[..k])}").Remove(doc);
                return Ok(true, "Deleted.");
            case "PUT" or "POST" when rest == "":
                foreach (var (name, value) in body as JsonObject ?? new JsonObject())
                    if (name != "id") doc[name] = value?.DeepClone();
                Refs(doc, scope, $"{scope}:{string.Join('/', seg[..k])}");
                Settle(doc);
                return Ok(doc, "Updated.");
            case "PUT" or "POST":
                if (doc["actions"] is not JsonArray actions) doc["actions"] = actions = new JsonArray();
                actions.Add(new JsonObject { ["action"] = rest, ["atUtc"] = DateTime.UtcNow, ["request"] = body?.DeepClone() });
                doc["lastAction"] = rest;
                DocumentAction(doc, rest, body, scope);
                return Ok(doc, "Done.");
            default: return Fail(405, "Not allowed here.");
        }
    }
});

// The core accounting setup of a company: its system voucher types, chart of accounts and lookups, installed once.
void CoreSetup(int company)
{
    var types = Docs($"{company}:api/vouchers/types");
    if (types.Count > 0) return;
    foreach (var name in new[] { "Journal", "Contra", "Receipt", "Payment", "Sales", "Purchase" })
        types.Add(new JsonObject
        {
            ["id"] = ++lastId, ["typeCode"] = name.ToUpperInvariant()[..3], ["typeName"] = name, ["voucherClass"] = name,
            ["isAutoNumbering"] = true, ["isSystemType"] = true, ["isActive"] = true,
        });
    // The chart of accounts (groups, then ledgers) and the company's starting lookups, from "CoreSetup".
    foreach (var (path, rows) in seeds["CoreSetup"]!.AsObject())
        foreach (var row in rows!.AsArray()) Seed(company, path, row!.AsObject());
}

// Documents (orders, invoices, notes, quotations): what the server fills in on create and on a
// workflow action (post, confirm, cancel, status, mark-converted), so the app reads the party's
// name, the statuses and the balance.
void NewDocument(JsonObject d, int company, string key)
{
    // A voucher gets its number, its type's name and its ledgers' names.
    if ((int?)d["voucherTypeId"] is int typeId)
    {
        var type = Docs($"{company}:api/vouchers/types").FirstOrDefault(t => (int)t["id"]! == typeId);
        d["voucherTypeName"] = (string?)type?["typeName"];
        d["voucherNo"] ??= $"{(string?)type?["typeCode"] ?? "V"}-{d["id"]}";
        // Saved from the voucher form, a voucher goes into the books at once.
        if (key.EndsWith(":api/vouchers")) { d["documentStatus"] ??= "Posted"; d["postingStatus"] ??= "Posted"; d["approvalStatus"] ??= "NotRequired"; }
        foreach (var line in (d["lines"] as JsonArray ?? []).OfType<JsonObject>())
            line["ledgerAccountName"] = (string?)Docs($"{company}:api/accounting/ledgers")
                .FirstOrDefault(l => (int)l["id"]! == (int?)line["ledgerAccountId"])?["accountName"];
    }
    if (d["documentNo"] is null) return;
    // A payment settles the invoices it is allocated to, and lists its allocations.
    if (d["invoiceAllocations"] is JsonArray allocations)
    {
        var allocated = 0m;
        foreach (var a in allocations.OfType<JsonObject>())
        {
            var amount = Amount(a["amount"]);
            allocated += amount;
            var side = (string?)a["invoiceType"] == "PurchaseInvoice" ? "purchase" : "sales";
            if (Docs($"{company}:api/{side}/invoices").FirstOrDefault(x => (int)x["id"]! == (int?)a["invoiceId"]) is { } inv)
            {
                inv["paidAmount"] = Amount(inv["paidAmount"]) + amount;
                Settle(inv);
            }
            Docs($"{key}/{d["id"]}/allocations").Add(new JsonObject
            {
                ["id"] = ++lastId, ["allocationType"] = "Invoice", ["allocationAmount"] = amount,
                ["targetDocumentType"] = a["invoiceType"]?.DeepClone(), ["targetDocumentId"] = a["invoiceId"]?.DeepClone(), ["isActive"] = true,
                ["invoiceNo"] = Docs($"{company}:api/{side}/invoices").FirstOrDefault(x => (int)x["id"]! == (int?)a["invoiceId"])?["documentNo"]?.DeepClone(),
            });
        }
        d["allocatedAmount"] = allocated;
        d["unallocatedAmount"] = Amount(d["amount"]) - allocated;
    }
    d["companyId"] ??= company;
    foreach (var side in new[] { "customer", "vendor" })
        if ((int?)d[side + "Id"] is int id && Docs($"{company}:api/{side}").FirstOrDefault(x => (int)x["id"]! == id) is { } party)
        {
            d[side + "Name"] = PartyName(party);
            d["partyName"] = PartyName(party);
        }
    // A goods receipt raised from a purchase order takes in the order's lines, all accepted.
    if (d["receiptStatus"] is not null && d["lines"] is null && (int?)d["purchaseOrderId"] is int orderId
        && Docs($"{company}:api/purchase/orders").FirstOrDefault(o => (int)o["id"]! == orderId)?["lines"] is JsonArray ordered)
        d["lines"] = new JsonArray(ordered.OfType<JsonObject>().Select(l => (JsonNode)new JsonObject
        {
            ["id"] = ++lastId, ["productId"] = l["productId"]?.DeepClone(),
            ["productName"] = (string?)Docs($"{company}:api/commercialmasters/products").FirstOrDefault(x => (int)x["id"]! == (int?)l["productId"])?["productName"] ?? (string?)l["description"],
            ["receivedQuantity"] = l["quantity"]?.DeepClone(), ["acceptedQuantity"] = l["quantity"]?.DeepClone(), ["rejectedQuantity"] = 0,
        }).ToArray());
    if ((string?)d["quotationType"] == "Purchase") d["status"] ??= "Received";   // a vendor's quotation comes in received
    if (d["quotationType"] is { } kind) d["type"] ??= kind.DeepClone();   // a quotation list asks ?type=Sales|Purchase
    // An invoice raised from an order leaves the order invoiced, no longer waiting to be billed.
    if (key.EndsWith("/invoices") && Docs(key[..^"/invoices".Length] + "/orders")
            .FirstOrDefault(o => (int)o["id"]! == ((int?)d["salesOrderId"] ?? (int?)d["purchaseOrderId"])) is { } order)
    {
        order["documentStatus"] = "Invoiced";
        order["workflowStatus"] = "Invoiced";
    }
    d["documentStatus"] ??= "Draft";
    d["workflowStatus"] ??= "Draft";
    d["approvalStatus"] ??= "NotRequired";
    if (d["grandTotal"] is not null) { d["paidAmount"] ??= 0; d["balanceAmount"] ??= d["grandTotal"]!.DeepClone(); }
}

// What is left to pay on a document (grand total less paid) and, once it is posted, how far it is settled.
static void Settle(JsonObject d)
{
    if (d["balanceAmount"] is null) return;
    var paid = Amount(d["paidAmount"]);
    var balance = Amount(d["grandTotal"]) - paid;
    d["balanceAmount"] = balance;
    if ((string?)d["postingStatus"] == "Posted")
        d["settlementStatus"] = balance <= 0 ? "Paid" : paid > 0 ? "PartiallyPaid" : "Unpaid";
}

// Same state when the document's lines carry CGST/SGST rather than IGST; with no tax on them, when the
// company's and the party's GSTINs (where both have one) start with the same state code.
bool IntraState(int company, JsonObject d)
{
    var lines = (d["lines"] as JsonArray ?? []).OfType<JsonObject>().ToList();
    if (lines.Any(l => Amount(l["igstAmount"]) > 0)) return false;
    if (lines.Any(l => Amount(l["cgstAmount"]) > 0)) return true;
    string? State(JsonObject? o) => (string?)o?["gstin"] is { Length: >= 2 } g ? g[..2] : null;
    var party = d["customerId"] is not null ? ("api/customer", d["customerId"]) : ("api/vendor", d["vendorId"]);
    var ours = State(Docs(Companies).FirstOrDefault(c => (int)c["id"]! == company));
    var theirs = State(Docs($"{company}:{party.Item1}").FirstOrDefault(x => (int)x["id"]! == (int?)party.Item2));
    return ours is null || theirs is null || ours == theirs;
}

// A party is named by its trade name, else its legal name.
static string? PartyName(JsonObject? party) => (string?)(party?["tradeName"] ?? party?["legalName"]);

static decimal Amount(JsonNode? n) =>
    decimal.TryParse(n?.ToJsonString(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var v) ? v : 0m;

void DocumentAction(JsonObject d, string action, JsonNode? body, int company)
{
    StockAction(d, action);
    switch (action)
    {
        case "post":
            d["postingStatus"] = "Posted";
            d["documentStatus"] = "Posted";
            d["workflowStatus"] = "Posted";
            Settle(d);
            break;
        case "confirm" or "cancel":
            d["documentStatus"] = action == "confirm" ? "Confirmed" : "Cancelled";
            d["workflowStatus"] = action == "confirm" ? "Confirmed" : "Cancelled";
            if (action == "cancel") d.Remove("settlementStatus");
            break;
        // The invoice drafted from an order keeps the order's supply type.
        case "convert-to-invoice": d["isIntraState"] ??= IntraState(company, d); break;
        case "status": d["status"] = body?["status"]?.DeepClone(); break;
        case "mark-converted": d["status"] = "Converted"; break;
    }
}

// A stored record by its id; whether any of a record's values holds a text (a search).
JsonObject? Record(int company, string path, JsonNode? id) => Docs($"{company}:{path}").FirstOrDefault(x => (int)x["id"]! == (int?)id);
bool Holds(JsonObject d, string term) => d.Any(kv => kv.Value is JsonValue v && v.ToString().Contains(term, StringComparison.OrdinalIgnoreCase));

// A list, filtered by search/q and by any other query name the documents carry; a page (newest
// first) or the plain array in stored order.
IResult Listing(List<JsonObject> docs, IQueryCollection q, bool paged)
{
    IEnumerable<JsonObject> items = docs;
    var term = $"{q["search"]}{q["q"]}".Trim();
    if (term != "")
        items = items.Where(d => Holds(d, term));
    foreach (var (name, value) in q)
        if (!reserved.Contains(name, StringComparer.OrdinalIgnoreCase) && value.ToString() != "")
            items = items.Where(d => d[name] is not JsonValue v || v.ToString().Equals(value.ToString(), StringComparison.OrdinalIgnoreCase));
    var all = items.ToList();
    if (!paged) return Ok(all);
    all.Reverse();
    var page = Math.Max(1, int.TryParse((string?)q["page"] ?? (string?)q["pageNumber"], out var pg) ? pg : 1);
    var size = Math.Max(1, int.TryParse((string?)q["pageSize"] ?? (string?)q["take"], out var ps) ? ps : 20);
    var pages = (all.Count + size - 1) / size;
    return Ok(new
    {
        data = all.Skip((page - 1) * size).Take(size), currentPage = page, pageSize = size,
        totalCount = all.Count, totalPages = pages, hasPrevious = page > 1, hasNext = page < pages,
    });
}

// One A4 (or ?paper=letter) page in Helvetica: a document's company, kind (from its path) and number, date and
// party, a table of its lines and its totals. Anything else (no lines, no grand total) lists its fields.
static byte[] Pdf(JsonObject doc, string? paper, string? path, string? company)
{
    var (w, h) = paper == "letter" ? (612, 792) : (595, 842);
    var (text, rules, y, r) = (new StringBuilder("BT\n"), new StringBuilder("0.5 w\n"), h - 50, w - 40);
    void Put(double x, string s, int size = 10, bool bold = false, bool right = false) => text.Append(PdfText(x, y, s.Length > 100 ? s[..100] : s, size, bold, right));
    void Rule() => rules.Append($"40 {y + 10} m {r} {y + 10} l S\n");
    string Text(JsonObject o, params string[] names) => Reports.Text(o, names) ?? "";
    string Money(JsonNode? n) => Amount(n).ToString("#,##0.00", System.Globalization.CultureInfo.InvariantCulture);
    var lines = (doc["lines"] ?? doc["lineItems"]) as JsonArray;
    if (lines is null && doc["grandTotal"] is null)
        foreach (var (name, value) in doc.Take(50))
        {
            Put(40, $"{name}: {(value is JsonValue ? value.ToString() : value?.ToJsonString())}");
            y -= 14;
        }
    else
    {
        var words = (path ?? "document").Replace('-', ' ');
        if (words.EndsWith('s')) words = words[..^1];
        var kind = doc["quotationType"] is JsonValue side ? $"{side} {words}" : char.ToUpperInvariant(words[0]) + words[1..];
        if (company is { Length: > 0 }) { Put(40, company, 14, true); y -= 22; }
        Put(40, $"{kind} {Text(doc, "documentNo", "voucherNo", "paymentNo")}", 12, true);
        Put(r, "Date: " + new string(Text(doc, "documentDate", "voucherDate", "paymentDate").Take(10).ToArray()), right: true);
        y -= 16;
        Put(40, $"{(doc["vendorId"] is null ? "Customer" : "Vendor")}: {Text(doc, "customerName", "vendorName", "partyName")}");
        y -= 28;
        (string Head, int Right, Func<JsonObject, string> Cell)[] columns =
        [
            ("Qty", r - 285, l => Amount(l["quantity"]).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture)),
            ("Rate", r - 230, l => Money(l["rate"])), ("Discount", r - 180, l => Money(l["discountAmount"])),
            ("Taxable", r - 125, l => Money(l["taxableAmount"])),
            ("GST %", r - 90, l => Amount(l["taxPercentage"]).ToString("0.##", System.Globalization.CultureInfo.InvariantCulture)),
            ("Tax", r - 45, l => Money(l["totalTaxAmount"])), ("Amount", r, l => Money(l["netAmount"])),
        ];
        Put(40, "#", 9, true);
        Put(56, "Item", 9, true);
        foreach (var c in columns) Put(c.Right, c.Head, 9, true, true);
        Rule();
        y -= 16;
        var rows = (lines ?? []).OfType<JsonObject>().ToList();
        foreach (var (l, i) in rows.Select((l, i) => (l, i)))
        {
            if (y < 230) { Put(56, $"... and {rows.Count - i} more lines", 9); y -= 14; break; }
            Put(40, $"{i + 1}", 9);
            Put(56, new string(Text(l, "productName", "description", "name").Take(34).ToArray()), 9);
            foreach (var c in columns) Put(c.Right, c.Cell(l), 9, right: true);
            y -= 14;
        }
        Rule();
        y -= 10;
        foreach (var (label, field, always) in new[]
        {
            ("Sub total", "subTotal", true), ("Discount", "discountAmount", false), ("Taxable", "taxableAmount", true),
            ("CGST", "totalCgst", false), ("SGST", "totalSgst", false), ("IGST", "totalIgst", false), ("Total tax", "totalTaxAmount", true),
            ("Round off", "roundOff", false), ("Grand total", "grandTotal", true), ("Paid", "paidAmount", false), ("Balance", "balanceAmount", false),
        })
        {
            if (doc[field] is null || !always && Amount(doc[field]) == 0 && field != "balanceAmount") continue;
            Put(r - 170, label, 10, field == "grandTotal");
            Put(r, Money(doc[field]), 10, field == "grandTotal", true);
            y -= 14;
        }
        if (Text(doc, "notes") is { Length: > 0 } notes) { y -= 10; Put(40, "Notes: " + notes, 9); }
    }
    text.Append("ET\n").Append(rules);
    return PdfFile(w, h, [text.ToString()]);
}

// A report shared as PDF ({ title, subtitle, data }): the company, title and subtitle, the data's plain
// figures as a summary (those of an object inside it under its name), then each list of rows in it as a
// table, columns as the app's report view shows them; a table too wide for A4 upright turns the page.
static byte[] ReportPdf(JsonObject doc, string? company)
{
    var data = doc["data"] is JsonArray rowsOnly ? new JsonObject { ["rows"] = rowsOnly.DeepClone() } : doc["data"] as JsonObject ?? [];
    static bool Plain(JsonNode? n) => n is null or JsonValue;
    static string Words(string name) => string.Join(' ', Regex.Split(name, "(?<=[a-z0-9])(?=[A-Z])")) is var s && s.Length > 0 ? char.ToUpperInvariant(s[0]) + s[1..] : s;
    static bool Shown(string name, JsonNode? v) => name != "id" && !(name.EndsWith("Id") && v is JsonValue n && n.GetValueKind() == JsonValueKind.Number);
    static string Cell(string name, JsonNode? v) => v is not JsonValue value ? "" : value.GetValueKind() switch
    {
        JsonValueKind.Number when Regex.IsMatch(name, "(?i)count|qty|quantity|days|pct|percent|rate$") => Amount(v).ToString("0.###", System.Globalization.CultureInfo.InvariantCulture),
        JsonValueKind.Number => Amount(v).ToString("#,##0.00", System.Globalization.CultureInfo.InvariantCulture),
        JsonValueKind.True => "Yes",
        JsonValueKind.False => "No",
        _ => value.ToString() is { Length: 10 or >= 19 } d && Regex.IsMatch(d, @"^\d{4}-\d\d-\d\dT?") ? d[..10] : value.ToString(),
    };
    var tables = data.Where(kv => kv.Value is JsonArray a && a.Count > 0 && a[0] is JsonObject)
        .Select(kv => (Name: kv.Key is "rows" or "data" ? "Details" : Words(kv.Key), Rows: kv.Value!.AsArray().OfType<JsonObject>().ToList()))
        .Select(t => (t.Name, t.Rows, Columns: t.Rows[0].Where(c => Plain(c.Value) && Shown(c.Key, c.Value)).Select(c => c.Key).Take(14).ToList())).ToList();
    var (w, h) = tables.Any(t => t.Columns.Count > 7) ? (842, 595) : (595, 842);
    var pages = new List<string>();
    var (text, rules, y, r) = (new StringBuilder("BT\n"), new StringBuilder("0.5 w\n"), h - 50, w - 40);
    void Put(double x, string s, int size = 10, bool bold = false, bool right = false) => text.Append(PdfText(x, y, s, size, bold, right));
    void Down(int by)
    {
        if ((y -= by) >= 40) return;
        pages.Add(text.Append("ET\n").Append(rules).ToString());
        (text, rules, y) = (new StringBuilder("BT\n"), new StringBuilder("0.5 w\n"), h - 50);
    }
    if (company is { Length: > 0 }) { Put(40, company, 14, true); Down(22); }
    Put(40, Reports.Text(doc, "title") ?? "Report", 12, true);
    Down(16);
    if (Reports.Text(doc, "subtitle", "reportNo") is { } subtitle) { Put(40, subtitle); Down(16); }
    foreach (var (heading, figures) in new[] { ("", data) }.Concat(data.Where(kv => kv.Value is JsonObject).Select(kv => (Words(kv.Key), kv.Value!.AsObject()))))
    {
        var shown = figures.Where(kv => Plain(kv.Value) && Shown(kv.Key, kv.Value) && kv.Key is not ("page" or "pageSize" or "currentPage" or "totalPages")).ToList();
        if (shown.Count == 0) continue;
        Down(8);
        if (heading != "") { Put(40, heading, 10, true); Down(14); }
        foreach (var (name, value) in shown)
        {
            Put(40, Words(name), 9);
            Put(220, Cell(name, value), 9, right: true);
            Down(13);
        }
    }
    foreach (var (name, rows, columns) in tables)
    {
        var size = columns.Count > 10 ? 7 : 8;
        var width = (r - 40.0) / columns.Count;
        var numeric = columns.Select(c => rows.Take(5).Select(x => x[c]).OfType<JsonValue>().FirstOrDefault()?.GetValueKind() == JsonValueKind.Number).ToList();
        string Fit(string s) => s.Length <= width / size * 1.9 ? s : s[..(int)(width / size * 1.9)];
        void Head()
        {
            for (var i = 0; i < columns.Count; i++)
                Put(numeric[i] ? 40 + width * (i + 1) - 4 : 40 + width * i, Fit(Words(columns[i])), size, true, numeric[i]);
            rules.Append(FormattableString.Invariant($"40 {y - 4} m {r} {y - 4} l S\n"));
            Down(size + 8);
        }
        Down(12);
        Put(40, $"{name} ({rows.Count} rows)", 10, true);
        Down(16);
        Head();
        foreach (var row in rows)
        {
            for (var i = 0; i < columns.Count; i++)
                Put(numeric[i] ? 40 + width * (i + 1) - 4 : 40 + width * i, Fit(Cell(columns[i], row[columns[i]])), size, right: numeric[i]);
            Down(size + 5);
            if (y == h - 50 && row != rows[^1]) Head();
        }
    }
    pages.Add(text.Append("ET\n").Append(rules).ToString());
    return PdfFile(w, h, pages);
}

// One line of text at (x, y) in Helvetica (F1) or Helvetica-Bold (F2), or ending at x if right-aligned; a
// character outside plain ASCII shows as "?".
static string PdfText(double x, int y, string s, int size, bool bold, bool right)
{
    // Helvetica's widths (per 1000), near enough to right-align figures.
    var width = s.Sum(c => char.IsDigit(c) ? 556 : c is '.' or ',' or ' ' ? 278 : c == '-' ? 333 : 600) * size / 1000.0;
    var clean = new string(s.Select(c => c is < ' ' or > '~' ? '?' : c).ToArray()).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)");
    return FormattableString.Invariant($"/{(bold ? "F2" : "F1")} {size} Tf 1 0 0 1 {(right ? x - width : x):0.##} {y} Tm ({clean}) Tj\n");
}

// The PDF file of pages of the given size, each drawn by its content stream in Helvetica (F1) and Helvetica-Bold (F2).
static byte[] PdfFile(int w, int h, List<string> pages)
{
    string[] objects =
    [
        "<< /Type /Catalog /Pages 2 0 R >>",
        $"<< /Type /Pages /Kids [{string.Join(' ', pages.Select((_, i) => $"{5 + 2 * i} 0 R"))}] /Count {pages.Count} >>",
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
        "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica-Bold >>",
        .. pages.SelectMany((content, i) => new[]
        {
            $"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {w} {h}] /Resources << /Font << /F1 3 0 R /F2 4 0 R >> >> /Contents {6 + 2 * i} 0 R >>",
            $"<< /Length {content.Length} >>\nstream\n{content}\nendstream",
        }),
    ];
    var pdf = new StringBuilder("%PDF-1.4\n");
    var offsets = new List<int>();
    for (var i = 0; i < objects.Length; i++)
    {
        offsets.Add(pdf.Length);
        pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
    }
    var xref = pdf.Length;
    pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
    foreach (var o in offsets) pdf.Append($"{o:D10} 00000 n \n");
    pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
    return Encoding.ASCII.GetBytes(pdf.ToString());
}

app.Run();

sealed class User
{
    public string Username { get; set; } = "";
    public string Password { get; set; } = "";
    public string FullName { get; set; } = "";
    public string Email { get; set; } = "";
    public string[] Roles { get; set; } = [];
}
